using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace Zenmeren.REPOArcade;

internal sealed class DungeonDelverGame
{
    public const int Width = 17;
    public const int Height = 11;

    private readonly Random _rng = new();
    private bool[,] _walls = new bool[Width, Height];
    private bool[,] _treasure = new bool[Width, Height];
    private readonly List<Vector2Int> _monsters = new();

    public int Floor { get; private set; }
    public int FloorsCleared { get; private set; }
    public int Health { get; private set; }
    public int MaxHealth { get; private set; }
    public int Gold { get; private set; }
    public int Score { get; private set; }
    public int TreasuresCollected { get; private set; }
    public int TreasureGoal => 3;
    public bool IsGameOver { get; private set; }
    public bool FloorCleared { get; private set; }
    public Vector2Int Player { get; private set; }
    public Vector2Int Exit { get; private set; }
    public string Message { get; private set; }

    public DungeonDelverGame()
    {
        StartRun();
    }

    public void StartRun()
    {
        Floor = 1;
        FloorsCleared = 0;
        MaxHealth = 5;
        Health = MaxHealth;
        Gold = 0;
        Score = 0;
        TreasuresCollected = 0;
        IsGameOver = false;
        FloorCleared = false;
        GenerateFloor();
        Message = "Find three relics ($), fight monsters (M), then reach the exit (>).";
    }

    public bool IsWall(int x, int y) => x < 0 || y < 0 || x >= Width || y >= Height || _walls[x, y];
    public bool IsTreasure(int x, int y) => x >= 0 && y >= 0 && x < Width && y < Height && _treasure[x, y];
    public bool IsMonster(int x, int y)
    {
        for (var i = 0; i < _monsters.Count; i++) if (_monsters[i].x == x && _monsters[i].y == y) return true;
        return false;
    }

    public void MovePlayer(Vector2Int direction)
    {
        if (IsGameOver || FloorCleared || direction == Vector2Int.zero) return;
        var target = Player + direction;
        if (IsWall(target.x, target.y)) { Message = "A solid wall blocks the way."; return; }

        // Moving into a monster kills it and the player still takes that cell in the same turn.
        var monsterIndex = MonsterIndexAt(target);
        if (monsterIndex >= 0)
        {
            _monsters.RemoveAt(monsterIndex);
            Gold += 4 + Floor * 2;
            Score += 25;
            Message = "You defeated a monster and looted " + (4 + Floor * 2) + " gold.";
        }

        Player = target;

        if (_treasure[Player.x, Player.y])
        {
            _treasure[Player.x, Player.y] = false;
            TreasuresCollected++;
            Gold += 5 + Floor;
            Score += 15;
            Message = "Relic recovered! " + TreasuresCollected + "/" + TreasureGoal + " relics; gold +" + (5 + Floor) + ".";
        }

        // Reaching the exit without all relics only shows a message. The player stays on the exit
        // and the monsters still act.
        if (Player == Exit)
        {
            if (TreasuresCollected >= TreasureGoal)
            {
                FloorCleared = true;
                FloorsCleared++;
                Gold += 10 + Floor * 2;
                Score += 50 + Floor * 25;
                Message = "FLOOR CLEARED! Bonus gold collected. Buy a potion or upgrade, then descend.";
            }
            else
            {
                Message = "The exit is sealed. Recover all three relics first.";
            }
        }

        // Monsters get a turn after every accepted move, including the one that cleared the floor.
        // MonsterTurn returns at once in that case.
        MonsterTurn();
    }

    public void Attack()
    {
        if (IsGameOver || FloorCleared) return;
        var bestIndex = -1;
        var bestDistance = int.MaxValue;
        for (var i = 0; i < _monsters.Count; i++)
        {
            var distance = Math.Abs(_monsters[i].x - Player.x) + Math.Abs(_monsters[i].y - Player.y);
            // Only orthogonally adjacent monsters (distance 1) can be attacked.
            if (distance <= 1 && distance < bestDistance) { bestIndex = i; bestDistance = distance; }
        }

        if (bestIndex < 0) { Message = "No monster is close enough to attack. Move to explore."; return; }
        _monsters.RemoveAt(bestIndex);
        Gold += 4 + Floor * 2;
        Score += 25;
        Message = "Monster defeated! +" + (4 + Floor * 2) + " gold.";
        MonsterTurn();
    }

    public bool BuyPotion()
    {
        // Shop purchases are only allowed between floors, while FloorCleared is set. A potion
        // heals 2, capped at MaxHealth.
        if (IsGameOver || !FloorCleared || Gold < 10 || Health >= MaxHealth) return false;
        Gold -= 10;
        Health = Math.Min(MaxHealth, Health + 2);
        Message = "Potion used. Health restored.";
        return true;
    }

    public bool BuyHeart()
    {
        // Max health can be raised at most to 9.
        if (IsGameOver || !FloorCleared || Gold < 25 || MaxHealth >= 9) return false;
        Gold -= 25;
        MaxHealth++;
        Health = Math.Min(MaxHealth, Health + 1);
        Message = "Max health increased. You feel sturdier.";
        return true;
    }

    public void NextFloor()
    {
        if (!FloorCleared || IsGameOver) return;
        Floor++;
        // Descending heals 1, capped at MaxHealth.
        Health = Math.Min(MaxHealth, Health + 1);
        FloorCleared = false;
        GenerateFloor();
        Message = "Floor " + Floor + ": retrieve three relics and find the exit. Monsters grow stronger in number.";
    }

    private int MonsterIndexAt(Vector2Int point)
    {
        for (var i = 0; i < _monsters.Count; i++) if (_monsters[i] == point) return i;
        return -1;
    }

    /// <summary>
    /// Monsters act in list order against the current player position. Once the player dies or the
    /// floor is cleared, the remaining monsters do not act.
    /// </summary>
    private void MonsterTurn()
    {
        for (var i = 0; i < _monsters.Count; i++)
        {
            if (IsGameOver || FloorCleared) return;
            var monster = _monsters[i];
            var manhattan = Math.Abs(monster.x - Player.x) + Math.Abs(monster.y - Player.y);
            // A monster already next to the player strikes instead of moving.
            if (manhattan <= 1) { DamagePlayer(); continue; }

            var next = NextStepToward(monster, Player);
            if (next == Player) DamagePlayer();
            else if (!IsMonster(next.x, next.y)) _monsters[i] = next;
            if (_monsters[i] == Player) DamagePlayer();
        }
    }

    private void DamagePlayer()
    {
        Health--;
        Message = "A monster strikes you! Health " + Health + "/" + MaxHealth + ". Press SPACE to attack nearby monsters.";
        // Health is clamped to 0 so the display never shows a negative value.
        if (Health <= 0) { Health = 0; IsGameOver = true; Message = "You fell in the dungeon. Score " + Score + "; deepest floor " + Floor + "."; }
    }

    private void GenerateFloor()
    {
        _walls = new bool[Width, Height];
        _treasure = new bool[Width, Height];
        _monsters.Clear();
        Player = new Vector2Int(1, 1);
        Exit = new Vector2Int(Width - 2, Height - 2);
        TreasuresCollected = 0;
        FloorCleared = false;

        for (var x = 0; x < Width; x++)
        for (var y = 0; y < Height; y++)
        {
            var border = x == 0 || y == 0 || x == Width - 1 || y == Height - 1;
            // Wall chance grows 0.012 per floor from 0.15 and caps at 0.27, e.g. floor 1 is 0.15
            // and floor 11 onward is 0.27. The border is always wall, so IsWall and the searches
            // never step off the grid.
            var density = Math.Min(0.27, 0.15 + (Floor - 1) * 0.012);
            _walls[x, y] = border || _rng.NextDouble() < density;
        }

        // Carving row 1 and the exit column keeps an L-shaped corridor from the start to the exit,
        // so the exit is always reachable whatever the random walls are.
        for (var x = 1; x <= Exit.x; x++) _walls[x, 1] = false;
        for (var y = 1; y <= Exit.y; y++) _walls[Exit.x, y] = false;
        _walls[Player.x, Player.y] = false;
        _walls[Exit.x, Exit.y] = false;

        // Relics and monsters are drawn only from cells reachable from the start, so none lands in
        // a sealed pocket.
        var reachable = GetReachable(Player);
        Shuffle(reachable);
        var relicCandidates = new List<Vector2Int>();
        for (var i = 0; i < reachable.Count; i++)
        {
            var p = reachable[i];
            if (p == Player || p == Exit) continue;
            // Relic cells must be at least 3 steps (Manhattan) from the start.
            if (Math.Abs(p.x - Player.x) + Math.Abs(p.y - Player.y) >= 3) relicCandidates.Add(p);
        }
        Shuffle(relicCandidates);

        for (var i = 0; i < relicCandidates.Count && TreasuresPlaced() < TreasureGoal; i++)
        {
            var p = relicCandidates[i];
            if (!IsOnGuaranteedPath(p) || p != Player && p != Exit) _treasure[p.x, p.y] = true;
        }

        // The row-one corridor is always carved above, so this fallback targets that path.
        var placed = TreasuresPlaced();
        if (placed < TreasureGoal)
        {
            for (var x = 3; x <= 9 && placed < TreasureGoal; x += 3)
                if (!_treasure[x, 1] && new Vector2Int(x, 1) != Player && new Vector2Int(x, 1) != Exit) { _treasure[x, 1] = true; placed++; }
        }

        // One monster on floors 1-2, then one more every two floors, capped at 5 from floor 9
        // onward. Fewer are placed if there are not enough candidates at least 5 steps from the
        // start.
        var desiredMonsters = Math.Min(5, 1 + (Floor - 1) / 2);
        for (var placedMonsters = 0; placedMonsters < desiredMonsters && relicCandidates.Count > 0; placedMonsters++)
        {
            // Each pass adds at most one monster, the first free candidate in shuffled order.
            // Cells already holding a relic or a monster are skipped.
            foreach (var candidate in relicCandidates)
            {
                if (_treasure[candidate.x, candidate.y] || candidate == Exit || candidate == Player || IsMonster(candidate.x, candidate.y)) continue;
                if (Math.Abs(candidate.x - Player.x) + Math.Abs(candidate.y - Player.y) >= 5)
                {
                    _monsters.Add(candidate);
                    break;
                }
            }
        }
    }

    private bool IsOnGuaranteedPath(Vector2Int p) => p.y == 1 || p.x == Exit.x;
    private int TreasuresPlaced()
    {
        var n = 0;
        for (var x = 0; x < Width; x++) for (var y = 0; y < Height; y++) if (_treasure[x, y]) n++;
        return n;
    }

    private List<Vector2Int> GetReachable(Vector2Int start)
    {
        var result = new List<Vector2Int>();
        var visited = new bool[Width, Height];
        var queue = new Queue<Vector2Int>();
        queue.Enqueue(start); visited[start.x, start.y] = true;
        var directions = new[] { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            result.Add(current);
            for (var i = 0; i < directions.Length; i++)
            {
                var n = current + directions[i];
                if (n.x < 0 || n.y < 0 || n.x >= Width || n.y >= Height || visited[n.x, n.y] || _walls[n.x, n.y]) continue;
                visited[n.x, n.y] = true; queue.Enqueue(n);
            }
        }
        return result;
    }

    /// <summary>
    /// Breadth-first search that carries the first step taken from the start, so the result is one
    /// cell along a shortest path. Returns the start itself when the goal cannot be reached, which
    /// leaves the monster in place.
    /// </summary>
    private Vector2Int NextStepToward(Vector2Int start, Vector2Int goal)
    {
        var visited = new bool[Width, Height];
        var parentX = new Vector2Int[Width, Height];
        var queue = new Queue<Vector2Int>(); queue.Enqueue(start); visited[start.x, start.y] = true;
        var directions = new[] { Vector2Int.up, Vector2Int.down, Vector2Int.left, Vector2Int.right };
        while (queue.Count > 0)
        {
            var current = queue.Dequeue();
            for (var i = 0; i < directions.Length; i++)
            {
                var n = current + directions[i];
                if (n.x < 0 || n.y < 0 || n.x >= Width || n.y >= Height || visited[n.x, n.y] || _walls[n.x, n.y]) continue;
                // A neighbour of the start is its own first step. Deeper cells inherit the first
                // step of the cell they were reached from.
                visited[n.x, n.y] = true; parentX[n.x, n.y] = current == start ? n : parentX[current.x, current.y];
                if (n == goal) return parentX[n.x, n.y];
                queue.Enqueue(n);
            }
        }
        return start;
    }

    private void Shuffle(List<Vector2Int> items)
    {
        for (var i = items.Count - 1; i > 0; i--)
        {
            var j = _rng.Next(i + 1);
            (items[i], items[j]) = (items[j], items[i]);
        }
    }
}

internal sealed class WhackAMoleGame
{
    private readonly Random _rng = new();
    private float _targetTimer;

    public bool IsGameOver { get; private set; }
    public int Score { get; private set; }
    public int Combo { get; private set; }
    public int Misses { get; private set; }
    public int SuccessfulHits { get; private set; }
    public float TimeRemaining { get; private set; }
    public int CurrentTarget { get; private set; }
    public bool TargetIsGolden { get; private set; }
    public bool TargetIsDecoy { get; private set; }

    public WhackAMoleGame() { Reset(); }

    public void Reset()
    {
        IsGameOver = false;
        Score = 0;
        Combo = 0;
        Misses = 0;
        SuccessfulHits = 0;
        TimeRemaining = 30f;
        CurrentTarget = -1;
        TargetIsGolden = false;
        TargetIsDecoy = false;
        _targetTimer = 0f;
        AdvanceTarget();
    }

    public void Tick(float delta)
    {
        if (IsGameOver) return;
        TimeRemaining = Math.Max(0f, TimeRemaining - Math.Max(0f, delta));
        // Time running out ends the game and clears the target, so nothing stays highlighted.
        if (TimeRemaining <= 0f) { IsGameOver = true; CurrentTarget = -1; return; }
        _targetTimer -= Math.Max(0f, delta);
        // A target that times out counts as a miss and resets the combo, except a decoy, which
        // the player is right to leave alone.
        if (_targetTimer <= 0f) { if (!TargetIsDecoy) { Misses++; Combo = 0; } AdvanceTarget(); }
    }

    public void Hit(int index)
    {
        if (IsGameOver || index < 0 || index >= 9) return;
        if (index == CurrentTarget)
        {
            // Hitting a decoy costs 8 points (never below 0) and breaks the combo.
            if (TargetIsDecoy) { Score = Math.Max(0, Score - 8); Combo = 0; Misses++; }
            else
            {
                SuccessfulHits++;
                Combo++;
                Score += TargetIsGolden ? 10 : 5;
                // Every fifth hit in a row earns a 5-point bonus.
                if (Combo > 0 && Combo % 5 == 0) Score += 5;
            }
        }
        else { Misses++; Combo = 0; Score = Math.Max(0, Score - 1); }
        AdvanceTarget();
    }

    private void AdvanceTarget()
    {
        CurrentTarget = _rng.Next(0, 9);
        TargetIsDecoy = _rng.NextDouble() < 0.14;
        TargetIsGolden = !TargetIsDecoy && _rng.NextDouble() < 0.16;
        // The target window shrinks by 0.0032 s per point, from 0.82 s down to the 0.32 s floor,
        // which is reached at a score of 157.
        _targetTimer = Math.Max(0.32f, 0.82f - Score * 0.0032f);
    }
}

internal sealed class SnakeGame
{
    private readonly Random _rng = new();
    private float _tickAccumulator;
    private Vector2Int _direction;

    public readonly int Width = 28;
    public readonly int Height = 16;
    public List<Vector2Int> Body { get; private set; }
    public Vector2Int Food { get; private set; }
    public bool IsGameOver { get; private set; }
    public int Score => Math.Max(0, Body.Count - 3);

    public SnakeGame() { Reset(); }

    public void Reset()
    {
        Body = new List<Vector2Int>();
        var y = Height / 2; var x = Width / 2;
        Body.Add(new Vector2Int(x, y)); Body.Add(new Vector2Int(x - 1, y)); Body.Add(new Vector2Int(x - 2, y));
        _direction = Vector2Int.right; _tickAccumulator = 0f; IsGameOver = false; PlaceFood();
    }

    public void RequestDirection(Vector2Int direction)
    {
        if (direction == Vector2Int.zero) return;
        // A turn into the neck (the cell next to the head) is ignored, even after another turn
        // earlier in the same step. Only the last request before a step counts.
        if (Body[0] + direction == Body[1]) return;
        _direction = direction;
    }

    public void Tick(float delta)
    {
        if (IsGameOver) return;
        _tickAccumulator += delta;
        // The step interval drops 0.0025 s per point from 0.16 s to a 0.065 s floor, which is
        // reached at score 38.
        var interval = Mathf.Max(0.065f, 0.16f - Score * 0.0025f);
        var guard = 0;
        // At most five steps run per frame, so one long frame cannot make the snake jump far
        // ahead.
        while (_tickAccumulator >= interval && !IsGameOver && guard++ < 5)
        {
            _tickAccumulator -= interval;
            Advance();
            interval = Mathf.Max(0.065f, 0.16f - Score * 0.0025f);
        }
    }

    private void Advance()
    {
        var next = Body[0] + _direction;
        var grows = next == Food;
        if (next.x < 0 || next.y < 0 || next.x >= Width || next.y >= Height) { IsGameOver = true; return; }

        // When the snake is not growing, the tail cell is vacated this step, so moving into it is
        // allowed.
        var limit = grows ? Body.Count : Body.Count - 1;
        for (var i = 0; i < limit; i++) if (Body[i] == next) { IsGameOver = true; return; }
        if (!grows) Body.RemoveAt(Body.Count - 1);
        Body.Insert(0, next);
        if (grows)
        {
            // Filling the whole grid ends the game before food placement is attempted.
            if (Body.Count >= Width * Height) { IsGameOver = true; return; }
            PlaceFood();
        }
    }

    private void PlaceFood()
    {
        var free = new List<Vector2Int>();
        for (var y = 0; y < Height; y++)
        for (var x = 0; x < Width; x++)
        {
            var p = new Vector2Int(x, y);
            if (!Body.Contains(p)) free.Add(p);
        }
        if (free.Count == 0) { Food = new Vector2Int(-1, -1); IsGameOver = true; return; }
        Food = free[_rng.Next(free.Count)];
    }
}

internal sealed class BrickBreakerGame
{
    private readonly bool[,] _bricks = new bool[Columns, Rows];
    private readonly Random _rng = new();
    private const int Columns = 14;
    private const int Rows = 5;
    private float _ballVelocityX, _ballVelocityY;

    public int BrickColumns => Columns;
    public int BrickRows => Rows;
    public int Score { get; private set; }
    public int Lives { get; private set; }
    public bool IsGameOver { get; private set; }
    public bool IsWon { get; private set; }
    public float PaddleCenterX { get; private set; }
    public float BallX { get; private set; }
    public float BallY { get; private set; }

    public BrickBreakerGame() { Reset(); }

    public bool IsBrickAlive(int col, int row) => col >= 0 && row >= 0 && col < Columns && row < Rows && _bricks[col, row];

    public void Reset()
    {
        Score = 0;
        Lives = 3;
        IsGameOver = false;
        IsWon = false;
        PaddleCenterX = 50f;
        for (var r = 0; r < Rows; r++) for (var c = 0; c < Columns; c++) _bricks[c, r] = true;
        ResetBall();
    }

    public void MovePaddle(int direction, float delta)
    {
        if (IsGameOver) return;
        PaddleCenterX = Mathf.Clamp(PaddleCenterX + direction * 52f * Mathf.Max(0f, delta), 9f, 91f);
    }

    public void Tick(float delta)
    {
        if (IsGameOver) return;
        var remaining = Mathf.Clamp(delta, 0f, 0.05f);
        // The frame time is capped at 0.05 s and split into substeps of at most 0.008 s, e.g. 0.05
        // s gives 7 substeps. This keeps the ball from passing through bricks or the paddle.
        var steps = Mathf.Max(1, Mathf.CeilToInt(remaining / 0.008f));
        var stepDelta = remaining / steps;
        for (var i = 0; i < steps && !IsGameOver; i++) StepBall(stepDelta);
    }

    private void StepBall(float delta)
    {
        var previousX = BallX;
        var previousY = BallY;
        BallX += _ballVelocityX * delta;
        BallY += _ballVelocityY * delta;
        if (BallX < 1.2f) { BallX = 1.2f; _ballVelocityX = Mathf.Abs(_ballVelocityX); }
        if (BallX > 98.8f) { BallX = 98.8f; _ballVelocityX = -Mathf.Abs(_ballVelocityX); }
        if (BallY < 1.2f) { BallY = 1.2f; _ballVelocityY = Mathf.Abs(_ballVelocityY); }

        // The paddle only catches a ball moving downward that was above its top edge on the
        // previous substep, so a ball already below it is not pulled back up.
        if (_ballVelocityY > 0f && previousY <= 54.2f && BallY >= 52.6f && BallY <= 56.5f && Mathf.Abs(BallX - PaddleCenterX) <= 9.2f)
        {
            BallY = 52.5f;
            // The bounce angle comes from where the ball meets the paddle. The centre sends it
            // straight up and the edges give up to 35 sideways. Upward speed is at least 24.
            var offset = Mathf.Clamp((BallX - PaddleCenterX) / 8f, -1f, 1f);
            _ballVelocityX = offset * 35f;
            _ballVelocityY = -Mathf.Max(24f, Mathf.Abs(_ballVelocityY));
        }

        var hitBrick = false;
        for (var r = 0; r < Rows && !hitBrick; r++)
        for (var c = 0; c < Columns; c++)
        {
            if (!_bricks[c, r]) continue;
            var left = 2.5f + c * 6.9f;
            var right = left + 6.2f;
            var top = 5f + r * 4.1f;
            var bottom = top + 3.25f;
            if (BallX + 1f < left || BallX - 1f > right || BallY + 1f < top || BallY - 1f > bottom) continue;

            _bricks[c, r] = false;
            // Higher rows are worth more: row 0 gives 20 and row 4 gives 12.
            Score += 10 + (Rows - r) * 2;
            // The bounce axis is picked from the last movement. Mostly vertical motion flips Y,
            // otherwise X flips.
            if (Mathf.Abs(previousY - BallY) >= Mathf.Abs(previousX - BallX) * 0.55f) _ballVelocityY = -_ballVelocityY;
            else _ballVelocityX = -_ballVelocityX;
            // Each brick hit adds 0.25 to the speed, capped at 58, while the direction is kept.
            var speed = Mathf.Min(58f, Mathf.Sqrt(_ballVelocityX * _ballVelocityX + _ballVelocityY * _ballVelocityY) + 0.25f);
            var velocity = new Vector2(_ballVelocityX, _ballVelocityY).normalized * speed;
            _ballVelocityX = velocity.x; _ballVelocityY = velocity.y;
            // Only one brick breaks per substep.
            hitBrick = true;
            break;
        }

        // The bottom has no wall. Passing y 60 costs a life and re-serves from the centre.
        if (BallY > 60f)
        {
            Lives--;
            if (Lives <= 0) IsGameOver = true;
            else { PaddleCenterX = 50f; ResetBall(); }
            return;
        }

        var remainingBricks = false;
        for (var r = 0; r < Rows && !remainingBricks; r++)
        for (var c = 0; c < Columns; c++)
            if (_bricks[c, r]) { remainingBricks = true; break; }
        if (!remainingBricks) { IsWon = true; IsGameOver = true; }
    }

    private void ResetBall()
    {
        BallX = 50f; BallY = 48f;
        // A serve goes upward with a random sideways speed between 13 and 18 in either direction.
        _ballVelocityX = (_rng.NextDouble() < 0.5 ? -1f : 1f) * (13f + (float)_rng.NextDouble() * 5f);
        _ballVelocityY = -30f;
    }
}

internal sealed class PongGame
{
    private readonly Random _rng = new();
    private float _ballVelocityX, _ballVelocityY;

    public int PlayerScore { get; private set; }
    public int AiScore { get; private set; }
    public float PlayerY { get; private set; }
    public float AiY { get; private set; }
    public float BallX { get; private set; }
    public float BallY { get; private set; }
    public bool IsGameOver { get; private set; }
    public bool PlayerWon => IsGameOver && PlayerScore > AiScore;

    public PongGame() { Reset(); }

    public void Reset()
    {
        PlayerScore = 0;
        AiScore = 0;
        PlayerY = 30f;
        AiY = 30f;
        IsGameOver = false;
        Serve(_rng.Next(0, 2) == 0 ? -1 : 1);
    }

    public void MovePlayer(int direction, float delta)
    {
        if (IsGameOver) return;
        PlayerY = Mathf.Clamp(PlayerY + direction * 35f * Mathf.Max(0f, delta), 7f, 53f);
    }

    public void Tick(float delta)
    {
        if (IsGameOver) return;
        var remaining = Mathf.Clamp(delta, 0f, 0.05f);
        // The computer paddle follows the ball at most 24 units per second, so fast vertical shots
        // can beat it.
        var aiSpeed = Mathf.Clamp(BallY - AiY, -24f * remaining, 24f * remaining);
        AiY = Mathf.Clamp(AiY + aiSpeed, 7f, 53f);

        BallX += _ballVelocityX * remaining;
        BallY += _ballVelocityY * remaining;
        if (BallY < 1.5f) { BallY = 1.5f; _ballVelocityY = Mathf.Abs(_ballVelocityY); }
        if (BallY > 58.5f) { BallY = 58.5f; _ballVelocityY = -Mathf.Abs(_ballVelocityY); }

        // Each paddle only reflects a ball moving toward it, so the ball cannot bounce twice off
        // the same paddle.
        if (_ballVelocityX < 0f && BallX <= 6.2f && BallX >= 3.5f && Mathf.Abs(BallY - PlayerY) <= 8f)
            BounceFromPaddle(PlayerY, true);
        else if (_ballVelocityX > 0f && BallX >= 93.8f && BallX <= 96.5f && Mathf.Abs(BallY - AiY) <= 8f)
            BounceFromPaddle(AiY, false);

        if (BallX > 101f)
        {
            PlayerScore++;
            // The first side to reach 7 ends the match.
            if (PlayerScore >= 7) IsGameOver = true; else Serve(1);
        }
        else if (BallX < -1f)
        {
            AiScore++;
            if (AiScore >= 7) IsGameOver = true; else Serve(-1);
        }
    }

    private void BounceFromPaddle(float paddleY, bool fromPlayer)
    {
        var offset = Mathf.Clamp((BallY - paddleY) / 7f, -1f, 1f);
        // The ball is pushed just outside the paddle band, so the next tick does not hit it again.
        BallX = fromPlayer ? 6.3f : 93.7f;
        // Each return adds 0.9 to the speed, capped at 48. Horizontal speed stays at least 21 so
        // rallies always progress.
        var speed = Mathf.Min(48f, Mathf.Sqrt(_ballVelocityX * _ballVelocityX + _ballVelocityY * _ballVelocityY) + 0.9f);
        _ballVelocityX = (fromPlayer ? 1f : -1f) * Mathf.Max(21f, Mathf.Abs(_ballVelocityX) * 0.98f);
        _ballVelocityY = offset * speed * 0.8f;
        var nv = new Vector2(_ballVelocityX, _ballVelocityY).normalized * speed;
        _ballVelocityX = nv.x; _ballVelocityY = nv.y;
    }

    private void Serve(int horizontalDirection)
    {
        BallX = 50f; BallY = 30f;
        _ballVelocityX = horizontalDirection * 27f;
        // Serves leave at horizontal speed 27 with a random vertical speed between 8 and 14 in
        // either direction.
        _ballVelocityY = (_rng.NextDouble() < 0.5 ? -1f : 1f) * (8f + (float)_rng.NextDouble() * 6f);
    }
}
