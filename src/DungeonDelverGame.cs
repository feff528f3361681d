/*
 * Turn-based dungeon crawl on a 17-by-11 grid. Each floor gets border walls, random inner walls
 * and a carved corridor from the start at (1,1) along row 1 to column 15 and down to the exit at
 * (15,9), so the exit can always be reached; relics and monsters go on cells reachable from the
 * start. Every move or attack that acts is followed by the monsters' turn, in which each steps
 * along a shortest path toward the player and strikes when adjacent. Three relics and the exit
 * clear a floor; while cleared, gold buys potions or hearts, and NextFloor builds a harder floor.
 * Health reaching zero ends the run, and StartRun begins a new one.
 */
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
    /// <summary>
    /// Both arrays are replaced by fresh ones on each floor.
    /// </summary>
    private bool[,] _walls = new bool[Width, Height];
    private bool[,] _treasure = new bool[Width, Height];
    /// <summary>
    /// List order is the order in which monsters act in MonsterTurn.
    /// </summary>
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

    /// <summary>
    /// Cells off the grid count as walls, so movement and pathing need no extra bounds check.
    /// </summary>
    public bool IsWall(int x, int y) => x < 0 || y < 0 || x >= Width || y >= Height || _walls[x, y];
    public bool IsTreasure(int x, int y) => x >= 0 && y >= 0 && x < Width && y < Height && _treasure[x, y];
    public bool IsMonster(int x, int y)
    {
        for (var i = 0; i < _monsters.Count; i++) if (_monsters[i].x == x && _monsters[i].y == y) return true;
        return false;
    }

    public void MovePlayer(Vector2Int direction)
    {
        // Nothing happens once the floor is cleared until NextFloor runs.
        if (IsGameOver || FloorCleared || direction == Vector2Int.zero) return;
        var target = Player + direction;
        // Walking into a wall costs no turn: monsters do not move.
        if (IsWall(target.x, target.y)) { Message = "A solid wall blocks the way."; return; }

        var monsterIndex = MonsterIndexAt(target);
        // Walking into a monster kills it and takes its cell; on floor 2 it gives 8 gold and 25
        // points.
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

        // Reaching the exit with fewer than three relics only changes the message; the player
        // stays on it.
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

        // After the floor is cleared MonsterTurn returns at once, so monsters do not act on that
        // move.
        MonsterTurn();
    }

    public void Attack()
    {
        if (IsGameOver || FloorCleared) return;
        // Among monsters at Manhattan distance 1 or less, the first one found at the smallest
        // distance is killed.
        var bestIndex = -1;
        var bestDistance = int.MaxValue;
        for (var i = 0; i < _monsters.Count; i++)
        {
            var distance = Math.Abs(_monsters[i].x - Player.x) + Math.Abs(_monsters[i].y - Player.y);
            if (distance <= 1 && distance < bestDistance) { bestIndex = i; bestDistance = distance; }
        }

        // A swing with nothing in reach costs no turn.
        if (bestIndex < 0) { Message = "No monster is close enough to attack. Move to explore."; return; }
        _monsters.RemoveAt(bestIndex);
        Gold += 4 + Floor * 2;
        Score += 25;
        Message = "Monster defeated! +" + (4 + Floor * 2) + " gold.";
        MonsterTurn();
    }

    public bool BuyPotion()
    {
        // Purchases work only while the floor is cleared; they return false and change nothing
        // otherwise, e.g. at full health or with under 10 gold. A potion heals 2 up to the
        // maximum.
        if (IsGameOver || !FloorCleared || Gold < 10 || Health >= MaxHealth) return false;
        Gold -= 10;
        Health = Math.Min(MaxHealth, Health + 2);
        Message = "Potion used. Health restored.";
        return true;
    }

    public bool BuyHeart()
    {
        // A heart costs 25, raises the maximum by one up to 9, and heals 1.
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
        // Going down heals 1, up to the maximum.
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

    private void MonsterTurn()
    {
        // Monsters act in list order, and the turn stops as soon as the player dies.
        for (var i = 0; i < _monsters.Count; i++)
        {
            if (IsGameOver || FloorCleared) return;
            var monster = _monsters[i];
            var manhattan = Math.Abs(monster.x - Player.x) + Math.Abs(monster.y - Player.y);
            // An adjacent monster strikes instead of moving.
            if (manhattan <= 1) { DamagePlayer(); continue; }

            var next = NextStepToward(monster, Player);
            // A monster does not step onto another monster's cell; with no route, the step is its
            // own cell, so it stays put.
            if (next == Player) DamagePlayer();
            else if (!IsMonster(next.x, next.y)) _monsters[i] = next;
            if (_monsters[i] == Player) DamagePlayer();
        }
    }

    private void DamagePlayer()
    {
        Health--;
        Message = "A monster strikes you! Health " + Health + "/" + MaxHealth + ". Press SPACE to attack nearby monsters.";
        // Health is clamped at zero, and the final message replaces the hit message.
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
            // Wall chance is 0.15 on floor 1 and rises by 0.012 per floor, reaching its cap of
            // 0.27 on floor 11.
            var density = Math.Min(0.27, 0.15 + (Floor - 1) * 0.012);
            _walls[x, y] = border || _rng.NextDouble() < density;
        }

        // Carving row 1 and column 15 after the random walls makes the path (1,1) to (15,1) to
        // (15,9) open on every floor.
        for (var x = 1; x <= Exit.x; x++) _walls[x, 1] = false;
        for (var y = 1; y <= Exit.y; y++) _walls[Exit.x, y] = false;
        _walls[Player.x, Player.y] = false;
        _walls[Exit.x, Exit.y] = false;

        var reachable = GetReachable(Player);
        Shuffle(reachable);
        var relicCandidates = new List<Vector2Int>();
        for (var i = 0; i < reachable.Count; i++)
        {
            var p = reachable[i];
            if (p == Player || p == Exit) continue;
            // Relic candidates are reachable cells at least 3 steps from the start.
            if (Math.Abs(p.x - Player.x) + Math.Abs(p.y - Player.y) >= 3) relicCandidates.Add(p);
        }
        Shuffle(relicCandidates);

        for (var i = 0; i < relicCandidates.Count && TreasuresPlaced() < TreasureGoal; i++)
        {
            var p = relicCandidates[i];
            // Candidates already exclude the start and exit, so the second test passes for each
            // one and the first three shuffled candidates get relics.
            if (!IsOnGuaranteedPath(p) || p != Player && p != Exit) _treasure[p.x, p.y] = true;
        }

        // The row-one corridor is always carved above, so this fallback targets that path.
        var placed = TreasuresPlaced();
        // If fewer than three relics were placed, the rest go on the carved row at x 3, 6 and 9.
        if (placed < TreasureGoal)
        {
            for (var x = 3; x <= 9 && placed < TreasureGoal; x += 3)
                if (!_treasure[x, 1] && new Vector2Int(x, 1) != Player && new Vector2Int(x, 1) != Exit) { _treasure[x, 1] = true; placed++; }
        }

        // One monster on floors 1-2, two on 3-4, and so on, capped at five from floor 9.
        var desiredMonsters = Math.Min(5, 1 + (Floor - 1) / 2);
        // Each pass adds at most one monster: the first candidate without relic or monster at
        // least 5 steps from the start. A pass that finds none still counts.
        for (var placedMonsters = 0; placedMonsters < desiredMonsters && relicCandidates.Count > 0; placedMonsters++)
        {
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

    /// <summary>
    /// True for cells on the carved row 1 or the exit's column.
    /// </summary>
    private bool IsOnGuaranteedPath(Vector2Int p) => p.y == 1 || p.x == Exit.x;
    private int TreasuresPlaced()
    {
        var n = 0;
        for (var x = 0; x < Width; x++) for (var y = 0; y < Height; y++) if (_treasure[x, y]) n++;
        return n;
    }

    /// <summary>
    /// Breadth-first search through non-wall cells in four directions; the list starts with start
    /// and is in search order.
    /// </summary>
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
    /// Breadth-first search from start, where parentX records the first step taken on the route to
    /// each cell, so finding the goal yields the first move of a shortest path, with ties broken by
    /// the order in directions. It returns start when the goal is unreachable or equal to start.
    /// Other monsters do not block the search.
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
                visited[n.x, n.y] = true; parentX[n.x, n.y] = current == start ? n : parentX[current.x, current.y];
                if (n == goal) return parentX[n.x, n.y];
                queue.Enqueue(n);
            }
        }
        return start;
    }

    /// <summary>
    /// Fisher-Yates shuffle in place, using the game's shared random source.
    /// </summary>
    private void Shuffle(List<Vector2Int> items)
    {
        for (var i = items.Count - 1; i > 0; i--)
        {
            var j = _rng.Next(i + 1);
            (items[i], items[j]) = (items[j], items[i]);
        }
    }
}
