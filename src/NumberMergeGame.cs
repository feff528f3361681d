using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Zenmeren.REPOArcade;

/// <summary>
/// A 4x4 tile-merging board. Cells hold tile values indexed [x, y], with 0 meaning empty.
/// </summary>
internal sealed class NumberMergeGame
{
    public int Score { get; private set; }
    public bool IsGameOver { get; private set; }
    public bool Reached2048 { get; private set; }

    private readonly int[,] _grid = new int[4, 4];
    private readonly System.Random _rng = new System.Random();

    public NumberMergeGame() => Reset();

    public int GetCell(int x, int y) =>
        x < 0 || y < 0 || x >= 4 || y >= 4 ? 0 : _grid[x, y];

    public void Tick(float delta)
    {
    }

    public void Reset()
    {
        Array.Clear(_grid, 0, _grid.Length);
        Score = 0;
        IsGameOver = false;
        Reached2048 = false;
        SpawnTile();
        SpawnTile();
    }

    /// <summary>
    /// Slides every line toward direction, merging equal neighbours once per move. A new tile
    /// appears only if some cell changed, and game over is checked after that spawn.
    /// </summary>
    public void Move(Vector2Int direction)
    {
        if (IsGameOver || direction == Vector2Int.zero) return;

        var changed = false;
        // Offset 0 of each line is the edge the tiles slide toward, so packing to the front of the
        // list moves them that way.
        for (var line = 0; line < 4; line++)
        {
            var values = new int[4];
            for (var offset = 0; offset < 4; offset++)
            {
                GetLineCoordinate(direction, line, offset, out var x, out var y);
                values[offset] = _grid[x, y];
            }

            var packed = new List<int>(4);
            for (var index = 0; index < values.Length; index++)
            {
                if (values[index] != 0)
                    packed.Add(values[index]);
            }

            var merged = new List<int>(4);
            // Pairs are taken from the leading edge, and index++ skips the second tile, so a
            // merged tile cannot merge again in the same move. For example, 2,2,2,2 becomes
            // 4,4,0,0, and 2,2,4 becomes 4,4,0,0, not 8.
            for (var index = 0; index < packed.Count; index++)
            {
                if (index + 1 < packed.Count && packed[index] == packed[index + 1])
                {
                    var value = packed[index] * 2;
                    merged.Add(value);
                    Score += value;
                    // Stays true once set; only Reset clears it.
                    if (value >= 2048) Reached2048 = true;
                    index++;
                }
                else
                {
                    merged.Add(packed[index]);
                }
            }

            while (merged.Count < 4)
                merged.Add(0);

            for (var offset = 0; offset < 4; offset++)
            {
                GetLineCoordinate(direction, line, offset, out var x, out var y);
                if (_grid[x, y] != merged[offset])
                    changed = true;

                _grid[x, y] = merged[offset];
            }
        }

        if (changed)
            SpawnTile();

        if (!HasMoves())
            IsGameOver = true;
    }

    /// <summary>
    /// Maps (line, offset) to a grid cell so one merge routine serves all four directions. Left
    /// packs toward x = 0, right toward x = 3 and up toward y = 0. Any other direction, diagonals
    /// included, takes the last mapping and packs toward y = 3.
    /// </summary>
    private static void GetLineCoordinate(Vector2Int direction, int line, int offset, out int x, out int y)
    {
        if (direction == Vector2Int.left)
        {
            x = offset;
            y = line;
            return;
        }

        if (direction == Vector2Int.right)
        {
            x = 3 - offset;
            y = line;
            return;
        }

        if (direction == Vector2Int.up)
        {
            x = line;
            y = offset;
            return;
        }

        x = line;
        y = 3 - offset;
    }

    private void SpawnTile()
    {
        var free = new List<Vector2Int>();
        for (var y = 0; y < 4; y++)
        for (var x = 0; x < 4; x++)
        {
            if (_grid[x, y] == 0)
                free.Add(new Vector2Int(x, y));
        }

        if (free.Count == 0) return;

        var point = free[_rng.Next(free.Count)];
        _grid[point.x, point.y] = _rng.NextDouble() < 0.9 ? 2 : 4;
    }

    /// <summary>
    /// Checking only the right and lower neighbour covers every adjacent pair exactly once.
    /// </summary>
    private bool HasMoves()
    {
        for (var y = 0; y < 4; y++)
        for (var x = 0; x < 4; x++)
        {
            if (_grid[x, y] == 0) return true;
            if (x < 3 && _grid[x, y] == _grid[x + 1, y]) return true;
            if (y < 3 && _grid[x, y] == _grid[x, y + 1]) return true;
        }

        return false;
    }
}

/// <summary>
/// Maze on a Width x Height board with a solid border. The player must collect TreasuresNeeded
/// treasures and reach the exit before TimeLimit, while monsters chase by shortest path.
/// </summary>
internal sealed class MonsterEscapeGame
{
    private bool[,] _walls;
    private Vector2Int _player;
    private Vector2Int _exit;
    private List<Vector2Int> _treasures;
    private List<Vector2Int> _monsters;
    private float _elapsed;

    public readonly int Width = 25;
    public readonly int Height = 15;
    private readonly System.Random _rng = new System.Random();

    public int Level { get; private set; }
    public int CompletedLevels { get; private set; }
    public int TreasuresCollected { get; private set; }
    public int TreasuresNeeded { get; private set; }
    public bool IsGameOver { get; private set; }
    public float Elapsed => _elapsed;
    /// <summary>
    /// Drops 3 seconds per level from 82 at level 1. Level 16 gives 37, and the limit stays at 36
    /// from level 17 on.
    /// </summary>
    public float TimeLimit => Mathf.Max(36f, 82f - (Level - 1) * 3f);
    public Vector2Int Player => _player;
    public Vector2Int Exit => _exit;
    public List<Vector2Int> Treasures => _treasures;
    public List<Vector2Int> Monsters => _monsters;

    public MonsterEscapeGame() => StartNewRun();

    public void StartNewRun()
    {
        Level = 1;
        CompletedLevels = 0;
        IsGameOver = false;
        GenerateLevel();
    }

    public bool WallAt(int x, int y) =>
        x < 0 || y < 0 || x >= Width || y >= Height || _walls[x, y];

    public void Tick(float delta)
    {
        if (IsGameOver) return;

        _elapsed += Mathf.Max(0f, delta);
        if (_elapsed >= TimeLimit)
            IsGameOver = true;
    }

    public void MovePlayer(Vector2Int direction)
    {
        if (IsGameOver || direction == Vector2Int.zero) return;

        var next = _player + direction;
        if (WallAt(next.x, next.y)) return;

        _player = next;

        if (_treasures.Contains(_player))
        {
            _treasures.Remove(_player);
            TreasuresCollected++;
        }

        // Reaching the exit loads the next level before the monsters move, so they get no turn
        // against a player who has just finished.
        if (_player == _exit && TreasuresCollected >= TreasuresNeeded)
        {
            CompletedLevels++;
            Level++;
            GenerateLevel();
            return;
        }

        // Monsters step once per player move on levels 1-3, twice on 4-6, three times on 7-9 and
        // so on, with no cap.
        var speedAdvantage = 1 + (Level - 1) / 3;
        for (var step = 0; step < speedAdvantage && !IsGameOver; step++)
        {
            for (var index = 0; index < _monsters.Count; index++)
            {
                // Only walls block monsters; they path through each other and through treasures.
                var next2 = NextStepToward(_monsters[index], _player);
                _monsters[index] = next2;
                // A monster already on the player's cell stays put and still counts as a catch, so
                // walking into a monster also ends the game.
                if (next2 == _player)
                {
                    IsGameOver = true;
                    return;
                }
            }
        }
    }

    private void GenerateLevel()
    {
        _walls = new bool[Width, Height];
        _player = new Vector2Int(1, 1);
        _exit = new Vector2Int(Width - 2, Height - 2);
        _elapsed = 0f;
        IsGameOver = false;
        TreasuresCollected = 0;
        // Three treasures on levels 1-3 and one more every three levels, capped at six from level
        // 10.
        TreasuresNeeded = Math.Min(6, 3 + (Level - 1) / 3);
        _treasures = new List<Vector2Int>();
        _monsters = new List<Vector2Int>();

        for (var y = 0; y < Height; y++)
        for (var x = 0; x < Width; x++)
            _walls[x, y] = x == 0 || y == 0 || x == Width - 1 || y == Height - 1;

        List<Vector2Int> reachable = null;
        var found = false;
        // 10% of interior cells become walls at level 1. This rises 0.6 points per level to the
        // 22% cap reached at level 21.
        var density = Mathf.Min(0.10f + (Level - 1) * 0.006f, 0.22f);

        // Up to 18 random layouts are tried. A layout is kept only when the exit is reachable and
        // at least TreasuresNeeded + 8 cells are reachable.
        for (var attempt = 0; attempt < 18; attempt++)
        {
            for (var y = 1; y < Height - 1; y++)
            for (var x = 1; x < Width - 1; x++)
                _walls[x, y] = false;

            for (var y = 1; y < Height - 1; y++)
            for (var x = 1; x < Width - 1; x++)
            {
                if (x == _player.x && y == _player.y) continue;
                if (x == _exit.x && y == _exit.y) continue;
                if (_rng.NextDouble() < density)
                    _walls[x, y] = true;
            }

            reachable = GetReachable(_player);
            found = reachable.Contains(_exit);
            if (found && reachable.Count >= TreasuresNeeded + 8) break;
        }

        // If no layout passed, the whole interior is cleared, so every interior cell is reachable.
        if (!found || reachable == null || reachable.Count < TreasuresNeeded + 8)
        {
            for (var y = 1; y < Height - 1; y++)
            for (var x = 1; x < Width - 1; x++)
                _walls[x, y] = false;

            reachable = GetReachable(_player);
        }

        var candidates = new List<Vector2Int>();
        for (var index = 0; index < reachable.Count; index++)
        {
            var point = reachable[index];
            if (point == _player || point == _exit) continue;
            candidates.Add(point);
        }

        Shuffle(candidates);

        // Treasures and monsters draw from the same shuffled list. Treasures sit at least 3
        // Manhattan steps from the start, ignoring walls.
        for (var index = 0; index < candidates.Count && _treasures.Count < TreasuresNeeded; index++)
        {
            var point = candidates[index];
            if (Manhattan(point, _player) >= 3)
                _treasures.Add(point);
        }

        // One monster on levels 1-4, two on 5-8 and three from level 9.
        var monsterCount = Math.Min(3, 1 + (Level - 1) / 4);
        for (var index = 0; index < candidates.Count && _monsters.Count < monsterCount; index++)
        {
            var point = candidates[index];
            // Monsters start at least 7 Manhattan steps from the player and never on a treasure.
            if (Manhattan(point, _player) >= 7 && point != _exit && !_treasures.Contains(point))
                _monsters.Add(point);
        }

        // Places treasures along row Height - 3 at x = 2, 4, 6 and so on, stopping at the first
        // unusable cell.
        while (_treasures.Count < TreasuresNeeded)
        {
            var fallback = new Vector2Int(Math.Min(Width - 3, 2 + _treasures.Count * 2), Height - 3);
            if (!_walls[fallback.x, fallback.y] && fallback != _player && fallback != _exit && !_treasures.Contains(fallback) && !_monsters.Contains(fallback))
                _treasures.Add(fallback);
            else
                break;
        }

        if (_monsters.Count == 0)
        {
            var fallback = new Vector2Int(Width - 3, 1);
            if (fallback != _player && !_walls[fallback.x, fallback.y] && !_treasures.Contains(fallback))
                _monsters.Add(fallback);
        }
    }

    /// <summary>
    /// Breadth-first flood fill over 4-neighbours. The result includes start and lists cells in
    /// order of distance.
    /// </summary>
    private List<Vector2Int> GetReachable(Vector2Int start)
    {
        var output = new List<Vector2Int>();
        var visited = new bool[Width, Height];
        var queue = new Queue<Vector2Int>();
        queue.Enqueue(start);
        visited[start.x, start.y] = true;

        var directions = new[] { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };
        while (queue.Count > 0)
        {
            var point = queue.Dequeue();
            output.Add(point);

            for (var index = 0; index < directions.Length; index++)
            {
                var next = point + directions[index];
                if (next.x < 0 || next.y < 0 || next.x >= Width || next.y >= Height) continue;
                if (visited[next.x, next.y] || _walls[next.x, next.y]) continue;
                visited[next.x, next.y] = true;
                queue.Enqueue(next);
            }
        }

        return output;
    }

    /// <summary>
    /// Breadth-first search that returns only the first step of a shortest path from start to goal.
    /// It returns start when already there or when goal cannot be reached.
    /// </summary>
    private Vector2Int NextStepToward(Vector2Int start, Vector2Int goal)
    {
        if (start == goal) return start;

        var visited = new bool[Width, Height];
        var previous = new Vector2Int[Width, Height];
        var queue = new Queue<Vector2Int>();
        queue.Enqueue(start);
        visited[start.x, start.y] = true;

        var directions = new[] { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };
        while (queue.Count > 0)
        {
            var point = queue.Dequeue();
            for (var index = 0; index < directions.Length; index++)
            {
                var next = point + directions[index];
                if (next.x < 0 || next.y < 0 || next.x >= Width || next.y >= Height) continue;
                if (visited[next.x, next.y] || _walls[next.x, next.y]) continue;

                visited[next.x, next.y] = true;
                // Each reached cell inherits the first step of the path that reached it, and
                // neighbours of start record themselves as that step. So the value stored at goal
                // is the move a monster makes now.
                previous[next.x, next.y] = point == start ? next : previous[point.x, point.y];

                if (next == goal)
                    return previous[next.x, next.y];

                queue.Enqueue(next);
            }
        }

        return start;
    }

    private void Shuffle(List<Vector2Int> items)
    {
        for (var index = items.Count - 1; index > 0; index--)
        {
            var pick = _rng.Next(index + 1);
            var temp = items[index];
            items[index] = items[pick];
            items[pick] = temp;
        }
    }

    private static int Manhattan(Vector2Int a, Vector2Int b) =>
        Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
}

/// <summary>
/// Falling-block game on a 10x20 grid with y growing downward. Cells hold the piece type 1-7 that
/// locked there, or 0 for empty.
/// </summary>
internal sealed class BlockDropGame
{
    public const int Width = 10;
    public const int Height = 20;

    private readonly int[,] _grid = new int[Width, Height];
    private readonly System.Random _rng = new System.Random();
    private Vector2Int _origin;
    private Vector2Int[] _active = Array.Empty<Vector2Int>();
    private float _fallTimer;
    private float _softDropTimer;
    private int _activeType;

    public int Score { get; private set; }
    public int LinesCleared { get; private set; }
    /// <summary>
    /// Level rises every Width (10) cleared lines, so 0-9 lines is level 1 and 10-19 is level 2.
    /// </summary>
    public int Level => 1 + LinesCleared / Width;
    public bool IsGameOver { get; private set; }
    public int ActiveType => _activeType;
    public IList<Vector2Int> ActiveCells
    {
        get
        {
            var output = new List<Vector2Int>(_active.Length);
            for (var index = 0; index < _active.Length; index++)
                output.Add(_origin + _active[index]);
            return output;
        }
    }

    /// <summary>
    /// Each piece is four offsets inside a 4x4 box anchored at _origin, and rotation maps within
    /// that box.
    /// </summary>
    private static readonly Vector2Int[][] Pieces =
    {
        new[] { new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(2, 1), new Vector2Int(3, 1) },
        new[] { new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(1, 1), new Vector2Int(2, 1) },
        new[] { new Vector2Int(1, 0), new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(2, 1) },
        new[] { new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(0, 1), new Vector2Int(1, 1) },
        new[] { new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(1, 1), new Vector2Int(2, 1) },
        new[] { new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(2, 1) },
        new[] { new Vector2Int(2, 0), new Vector2Int(0, 1), new Vector2Int(1, 1), new Vector2Int(2, 1) },
    };

    public BlockDropGame() => Reset();

    public int GetCell(int x, int y) =>
        x < 0 || y < 0 || x >= Width || y >= Height ? 0 : _grid[x, y];

    public void Reset()
    {
        Array.Clear(_grid, 0, _grid.Length);
        Score = 0;
        LinesCleared = 0;
        IsGameOver = false;
        _fallTimer = 0f;
        _softDropTimer = 0f;
        SpawnPiece();
    }

    public void Tick(float delta)
    {
        if (IsGameOver) return;

        _fallTimer += Mathf.Max(0f, delta);
        // Starts at 0.62 s per row and shortens by 0.045 s per level, reaching the 0.09 s floor at
        // level 13.
        var interval = Mathf.Max(0.09f, 0.62f - (Level - 1) * 0.045f);
        // The loop catches up on several rows after a long frame. LockPiece spawns a new piece,
        // which zeroes _fallTimer, so leftover time is dropped after a lock.
        while (_fallTimer >= interval && !IsGameOver)
        {
            _fallTimer -= interval;
            if (!TryMove(0, 1))
                LockPiece();
        }
    }

    public void MoveHorizontal(int direction)
    {
        if (IsGameOver || direction == 0) return;
        TryMove(direction < 0 ? -1 : 1, 0);
    }

    public void RotatePiece()
    {
        if (IsGameOver) return;

        var shape = new Vector2Int[_active.Length];
        for (var index = 0; index < _active.Length; index++)
        {
            var value = _active[index];
            // Rotates a quarter turn inside the 4x4 box, so (x, y) becomes (3 - y, x). If that
            // collides, a one-cell shift left and then right is tried, and the piece stays
            // unchanged if neither fits.
            shape[index] = new Vector2Int(3 - value.y, value.x);
        }

        if (IsValid(_origin, shape))
        {
            _active = shape;
            return;
        }

        var left = _origin + Vector2Int.left;
        if (IsValid(left, shape))
        {
            _origin = left;
            _active = shape;
            return;
        }

        var right = _origin + Vector2Int.right;
        if (IsValid(right, shape))
        {
            _origin = right;
            _active = shape;
        }
    }

    /// <summary>
    /// Meant to be called every frame while the input is held. It reads Unity's unscaled frame time
    /// itself, moves at most one row per 0.065 s and scores 1 point per row. A blocked move locks
    /// the piece.
    /// </summary>
    public void SoftDrop()
    {
        if (IsGameOver) return;

        _softDropTimer += Time.unscaledDeltaTime;
        if (_softDropTimer < 0.065f)
            return;

        _softDropTimer = 0f;
        if (TryMove(0, 1))
            Score += 1;
        else
            LockPiece();
    }

    public void HardDrop()
    {
        if (IsGameOver) return;
        var dropped = 0;
        while (TryMove(0, 1))
            dropped++;
        Score += dropped * 2;
        LockPiece();
    }

    private bool TryMove(int dx, int dy)
    {
        var next = _origin + new Vector2Int(dx, dy);
        if (!IsValid(next, _active))
            return false;

        _origin = next;
        return true;
    }

    private bool IsValid(Vector2Int origin, Vector2Int[] shape)
    {
        for (var index = 0; index < shape.Length; index++)
        {
            var x = origin.x + shape[index].x;
            var y = origin.y + shape[index].y;
            // Cells above the top row are rejected too, so a moved or rotated piece never sits
            // partly outside the board.
            if (x < 0 || x >= Width || y < 0 || y >= Height)
                return false;

            if (_grid[x, y] != 0)
                return false;
        }

        return true;
    }

    private void LockPiece()
    {
        for (var index = 0; index < _active.Length; index++)
        {
            var x = _origin.x + _active[index].x;
            var y = _origin.y + _active[index].y;
            if (x < 0 || x >= Width || y < 0 || y >= Height)
            {
                IsGameOver = true;
                return;
            }

            _grid[x, y] = _activeType;
        }

        var cleared = 0;
        // Scans bottom-up. After a row clears, everything above shifts down one, and y++ rechecks
        // the same row because new content has moved into it.
        for (var y = Height - 1; y >= 0; y--)
        {
            var filled = true;
            for (var x = 0; x < Width; x++)
            {
                if (_grid[x, y] == 0)
                {
                    filled = false;
                    break;
                }
            }

            if (!filled) continue;

            cleared++;
            for (var yy = y; yy > 0; yy--)
            {
                for (var x = 0; x < Width; x++)
                    _grid[x, yy] = _grid[x, yy - 1];
            }

            for (var x = 0; x < Width; x++)
                _grid[x, 0] = 0;

            y++;
        }

        if (cleared > 0)
        {
            var points = new[] { 0, 100, 300, 500, 800 };
            // Uses the level from before these lines are added. For example, a four-line clear at
            // level 2 scores 800 x 2 = 1600.
            Score += points[Mathf.Clamp(cleared, 0, 4)] * Level;
            LinesCleared += cleared;
        }

        SpawnPiece();
    }

    private void SpawnPiece()
    {
        _activeType = _rng.Next(Pieces.Length) + 1;
        var baseShape = Pieces[_activeType - 1];
        _active = new Vector2Int[baseShape.Length];
        Array.Copy(baseShape, _active, baseShape.Length);
        _origin = new Vector2Int(3, 0);
        _fallTimer = 0f;
        _softDropTimer = 0f;

        // A new piece that overlaps locked cells at the spawn point ends the game.
        if (!IsValid(_origin, _active))
            IsGameOver = true;
    }
}

internal sealed class SpaceProjectile
{
    public float X;
    public float Y;
    public float Speed;

    public SpaceProjectile(float x, float y, float speed)
    {
        X = x;
        Y = y;
        Speed = speed;
    }
}

internal sealed class SpaceTarget
{
    public float X;
    public float Y;
    public float Speed;
    public int Health;
    public bool IsBoss;

    public SpaceTarget(float x, float y, float speed, bool isBoss, int health)
    {
        X = x;
        Y = y;
        Speed = speed;
        IsBoss = isBoss;
        Health = health;
    }
}

/// <summary>
/// Wave shooter with Y growing downward. Shots start at Y 84 and travel up, targets start at Y 6
/// and fall, and a target reaching Y 86 ends the game.
/// </summary>
internal sealed class SpaceDefenderGame
{
    private readonly System.Random _rng = new System.Random();
    private readonly List<SpaceProjectile> _projectiles = new List<SpaceProjectile>();
    private readonly List<SpaceTarget> _targets = new List<SpaceTarget>();
    private float _fireCooldown;
    private float _spawnTimer;
    private int _spawnedThisWave;
    private int _spawnTargetCount;
    public float PlayerX { get; private set; }
    public int Score { get; private set; }
    public int Wave { get; private set; }
    public int EnemiesDefeated { get; private set; }
    public int BossesDefeated { get; private set; }
    public bool IsGameOver { get; private set; }
    public IList<SpaceProjectile> Projectiles => _projectiles;
    public IList<SpaceTarget> Targets => _targets;

    public SpaceDefenderGame() => Reset();

    public void Reset()
    {
        _projectiles.Clear();
        _targets.Clear();
        PlayerX = 50f;
        Score = 0;
        Wave = 1;
        EnemiesDefeated = 0;
        BossesDefeated = 0;
        IsGameOver = false;
        _fireCooldown = 0f;
        _spawnTimer = 0.25f;
        _spawnedThisWave = 0;
        _spawnTargetCount = 4 + Wave;
    }

    public void Tick(float delta, int moveDirection, bool firing)
    {
        if (IsGameOver) return;

        // Clamping the step to 0.05 s keeps a stall from moving things in one jump. At the clamp a
        // bolt covers 4.4 units per tick, less than the 7.4-unit height of a normal target's hit
        // box.
        var dt = Mathf.Clamp(delta, 0f, 0.05f);
        PlayerX = Mathf.Clamp(PlayerX + moveDirection * 55f * dt, 5f, 95f);
        _fireCooldown -= dt;

        if (firing && _fireCooldown <= 0f)
        {
            _projectiles.Add(new SpaceProjectile(PlayerX, 84f, -88f));
            _fireCooldown = 0.2f;
        }

        // Lists are walked backwards so RemoveAt does not skip entries.
        for (var index = _projectiles.Count - 1; index >= 0; index--)
        {
            var projectile = _projectiles[index];
            projectile.Y += projectile.Speed * dt;
            if (projectile.Y < 0f)
                _projectiles.RemoveAt(index);
        }

        for (var index = _targets.Count - 1; index >= 0; index--)
        {
            var target = _targets[index];
            target.Y += target.Speed * dt;

            if (target.Y >= 86f)
            {
                IsGameOver = true;
                // Returning here also skips spawning and wave advance for this tick.
                return;
            }

            for (var hit = _projectiles.Count - 1; hit >= 0; hit--)
            {
                var projectile = _projectiles[hit];
                if (Mathf.Abs(projectile.X - target.X) > (target.IsBoss ? 7f : 4.2f)) continue;
                if (Mathf.Abs(projectile.Y - target.Y) > (target.IsBoss ? 5f : 3.7f)) continue;

                target.Health--;
                _projectiles.RemoveAt(hit);

                if (target.Health <= 0)
                {
                    Score += target.IsBoss ? 100 : 10;
                    EnemiesDefeated++;
                    if (target.IsBoss) BossesDefeated++;
                    _targets.RemoveAt(index);
                }

                // Each target takes at most one hit per tick.
                break;
            }
        }

        _spawnTimer -= dt;
        if (_spawnTimer <= 0f && _spawnedThisWave < _spawnTargetCount)
        {
            // Every fifth wave is a boss wave with a single 5-health boss.
            var boss = Wave % 5 == 0;
            var x = 8f + (float)_rng.NextDouble() * 84f;
            // Fall speed is 8.3 at wave 1, capped at 19.5 from wave 15.
            var speed = 7.5f + Mathf.Min(12f, Wave * 0.8f);
            _targets.Add(new SpaceTarget(x, 6f, speed, boss, boss ? 5 : 1));
            _spawnedThisWave++;
            // The gap between spawns is 0.85 - 0.025 x Wave seconds, floored at 0.35 from wave 20.
            _spawnTimer = boss ? 1.3f : Mathf.Max(0.35f, 0.85f - Wave * 0.025f);
        }

        // The next wave starts only after all of this wave's targets have spawned and are gone.
        // The bonus uses the new wave number, so finishing wave 1 gives 10 points.
        if (_spawnedThisWave >= _spawnTargetCount && _targets.Count == 0)
        {
            Wave++;
            _spawnedThisWave = 0;
            _spawnTargetCount = Wave % 5 == 0 ? 1 : 4 + Wave;
            _spawnTimer = 1f;
            Score += Wave * 5;
        }
    }
}

/// <summary>
/// 16 cards form 8 pairs with values 0-7, shown as letters A-H.
/// </summary>
internal sealed class MemoryMatchGame
{
    private readonly System.Random _rng = new System.Random();
    private readonly int[] _cards = new int[16];
    private readonly bool[] _revealed = new bool[16];
    private readonly bool[] _matched = new bool[16];
    private int _firstCard = -1;
    private float _hideTimer;

    public int PairsMatched { get; private set; }
    public float Elapsed { get; private set; }
    public bool IsWon { get; private set; }

    public MemoryMatchGame() => Reset();

    public void Reset()
    {
        for (var index = 0; index < 8; index++)
        {
            _cards[index] = index;
            _cards[index + 8] = index;
        }

        for (var index = _cards.Length - 1; index > 0; index--)
        {
            var pick = _rng.Next(index + 1);
            var temp = _cards[index];
            _cards[index] = _cards[pick];
            _cards[pick] = temp;
        }

        Array.Clear(_revealed, 0, _revealed.Length);
        Array.Clear(_matched, 0, _matched.Length);
        _firstCard = -1;
        _hideTimer = 0f;
        PairsMatched = 0;
        Elapsed = 0f;
        IsWon = false;
    }

    public bool IsMatched(int index) => index >= 0 && index < 16 && _matched[index];
    public bool IsVisible(int index) => index >= 0 && index < 16 && (_matched[index] || _revealed[index]);
    public string GetCardLabel(int index) => index < 0 || index >= 16 ? "" : ((char)('A' + _cards[index])).ToString();

    public void Tick(float delta)
    {
        if (IsWon) return;

        Elapsed += Mathf.Max(0f, delta);
        if (_hideTimer > 0f)
        {
            _hideTimer -= Mathf.Max(0f, delta);
            if (_hideTimer <= 0f)
            {
                for (var index = 0; index < _revealed.Length; index++)
                {
                    if (!_matched[index])
                        _revealed[index] = false;
                }

                _firstCard = -1;
                _hideTimer = 0f;
            }
        }
    }

    public void Choose(int index)
    {
        // Choices are ignored while a mismatched pair is still showing and on cards already face
        // up.
        if (IsWon || index < 0 || index >= 16 || _hideTimer > 0f || _matched[index] || _revealed[index])
            return;

        _revealed[index] = true;

        if (_firstCard < 0)
        {
            _firstCard = index;
            return;
        }

        if (_cards[index] == _cards[_firstCard])
        {
            _matched[index] = true;
            _matched[_firstCard] = true;
            _revealed[index] = true;
            _revealed[_firstCard] = true;
            PairsMatched++;
            _firstCard = -1;

            if (PairsMatched >= 8)
                IsWon = true;
        }
        else
        {
            // Both mismatched cards stay face up for 0.75 s. Tick then hides every unmatched card
            // and clears _firstCard.
            _hideTimer = 0.75f;
        }
    }
}

internal sealed class TowerDefenseEnemy
{
    public float Progress;
    public int Health;
    public int MaxHealth;
    public bool IsBoss;
    public bool IsArmored;
    public bool IsFast;
    public float SlowTimer;
    public float BaseSpeed;

    public TowerDefenseEnemy(float progress, int health, bool boss, float speed, bool armored = false, bool fast = false)
    {
        Progress = progress;
        Health = health;
        MaxHealth = health;
        IsBoss = boss;
        // Bosses are always armored.
        IsArmored = armored || boss;
        IsFast = fast;
        BaseSpeed = speed;
    }

    /// <summary>
    /// Every hit deals at least 1. Armor takes 1 off unless the tower type is 2, still leaving at
    /// least 1, so 3 becomes 2 and 1 stays 1. Health is not clamped and can drop below zero.
    /// </summary>
    public void TakeDamage(int amount, int towerType)
    {
        var damage = Math.Max(1, amount);
        if (IsArmored && towerType != 2)
            damage = Math.Max(1, damage - 1);

        Health -= damage;
    }
}

internal sealed class TowerDefenseTower
{
    public int X;
    public int Y;
    public int Type;
    public float Cooldown;
    public int Level = 1;

    public TowerDefenseTower(int x, int y, int type)
    {
        X = x;
        Y = y;
        Type = type;
    }
}
