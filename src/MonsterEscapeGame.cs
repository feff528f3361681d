/*
 * Runs a grid chase. The player steps from (1,1) toward an exit in the opposite corner and must
 * collect the required treasures before the exit counts. Monsters follow shortest paths after
 * every player move. Each level regenerates random interior walls, retrying up to 18 times for a
 * layout with a reachable exit and enough open tiles, and otherwise falls back to an empty
 * interior. Rising Level shortens the time limit and adds treasures, monsters, wall density and
 * extra monster steps per move. Tick ends the run when time runs out, and the Treasures and
 * Monsters lists are replaced on each level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade;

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
    /// Limit is 82 seconds at level 1 and drops 3 per level, so level 5 gives 70. From level 17 on
    /// it stays at the floor of 36.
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

    /// <summary>
    /// Anything outside the grid counts as a wall, so moves and queries can never leave it.
    /// </summary>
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

        // Treasure is collected by stepping onto its tile.
        if (_treasures.Contains(_player))
        {
            _treasures.Remove(_player);
            TreasuresCollected++;
        }

        // The exit does nothing until enough treasure is held. Standing on it early just lets the
        // monsters move.
        if (_player == _exit && TreasuresCollected >= TreasuresNeeded)
        {
            CompletedLevels++;
            Level++;
            GenerateLevel();
            return;
        }

        // Integer division gives levels 1–3 one monster step per move, levels 4–6 two, and level 7
        // three. Each step moves every monster one tile along a shortest path.
        var speedAdvantage = 1 + (Level - 1) / 3;
        for (var step = 0; step < speedAdvantage && !IsGameOver; step++)
        {
            for (var index = 0; index < _monsters.Count; index++)
            {
                var monsterStep = NextStepToward(_monsters[index], _player);
                _monsters[index] = monsterStep;
                // If the player walked onto a monster, NextStepToward returns the monster's own
                // tile, which equals the player's, so that also ends the run.
                if (monsterStep == _player)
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
        // Three treasures at level 1, one more every three levels, capped at six from level 10.
        TreasuresNeeded = Math.Min(6, 3 + (Level - 1) / 3);
        _treasures = new List<Vector2Int>();
        _monsters = new List<Vector2Int>();

        for (var y = 0; y < Height; y++)
        for (var x = 0; x < Width; x++)
            _walls[x, y] = x == 0 || y == 0 || x == Width - 1 || y == Height - 1;

        List<Vector2Int> reachable = null;
        var found = false;
        // Wall density starts at 10% and rises by 0.6% per level until it reaches 22% at level 21.
        var density = Mathf.Min(0.10f + (Level - 1) * 0.006f, 0.22f);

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
            // A layout is accepted only if the exit is reachable and at least TreasuresNeeded+8
            // tiles are open, which leaves room for treasures and monsters.
            if (found && reachable.Count >= TreasuresNeeded + 8) break;
        }

        // Clearing the interior leaves only the border walls, so every interior tile becomes
        // reachable.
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

        // Treasures and then monsters draw from the same shuffled list. Treasures need a Manhattan
        // distance of at least 3 from the start, and monsters need at least 7 and a tile free of
        // treasure.
        for (var index = 0; index < candidates.Count && _treasures.Count < TreasuresNeeded; index++)
        {
            var point = candidates[index];
            if (Manhattan(point, _player) >= 3)
                _treasures.Add(point);
        }

        // One monster for levels 1–4, two for levels 5–8, and three from level 9 on.
        var monsterCount = Math.Min(3, 1 + (Level - 1) / 4);
        for (var index = 0; index < candidates.Count && _monsters.Count < monsterCount; index++)
        {
            var point = candidates[index];
            if (Manhattan(point, _player) >= 7 && point != _exit && !_treasures.Contains(point))
                _monsters.Add(point);
        }

        // Fills any shortfall along row Height-3 at x = 2, 4, 6 and so on, up to Width-3, and
        // stops at the first unusable spot.
        while (_treasures.Count < TreasuresNeeded)
        {
            var fallback = new Vector2Int(Math.Min(Width - 3, 2 + _treasures.Count * 2), Height - 3);
            if (!_walls[fallback.x, fallback.y] && fallback != _player && fallback != _exit && !_treasures.Contains(fallback) && !_monsters.Contains(fallback))
                _treasures.Add(fallback);
            else
                break;
        }

        // The backup monster goes at the top-right interior corner.
        if (_monsters.Count == 0)
        {
            var fallback = new Vector2Int(Width - 3, 1);
            if (fallback != _player && !_walls[fallback.x, fallback.y] && !_treasures.Contains(fallback))
                _monsters.Add(fallback);
        }
    }

    /// <summary>
    /// Breadth-first flood over four neighbours, returning the start and every reachable tile in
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
                // Stores each tile's first step out of start instead of its parent. Neighbours of
                // start record themselves and later tiles inherit, so from (5,5) to (5,8) the tile
                // (5,6) records itself, (5,7) copies it, and the goal returns (5,6).
                previous[next.x, next.y] = point == start ? next : previous[point.x, point.y];

                if (next == goal)
                    return previous[next.x, next.y];

                queue.Enqueue(next);
            }
        }

        // If the goal cannot be reached, the monster stays where it is.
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
