/*
 * Runs a snake game on a 28 by 16 grid, moving the snake after fixed amounts of time rather than
 * once per frame. Reset lays a three-cell body heading right from the centre and places food.
 * RequestDirection only changes the heading, and Tick turns elapsed time into calls to Advance.
 * Advance moves the head, checks walls and the body, and grows the snake on food. PlaceFood picks
 * a random free cell, and the game ends on a wall, on the body, or when the board is full.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = System.Random;

namespace Zenmeren.REPOArcade;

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
    /// <summary>
    /// The body starts with three cells, so the score is the number of food items eaten.
    /// </summary>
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
        // At score 0 a step takes 0.16 s; each point takes off 0.0025 s, reaching the 0.065 s
        // floor at score 38.
        var interval = Mathf.Max(0.065f, 0.16f - Score * 0.0025f);
        var guard = 0;
        // At most five steps run in one call; any time beyond that stays in the accumulator for
        // later calls.
        while (_tickAccumulator >= interval && !IsGameOver && guard++ < 5)
        {
            _tickAccumulator -= interval;
            Advance();
            // This is recomputed inside the loop because eating during a step raises the score and
            // shortens the next interval.
            interval = Mathf.Max(0.065f, 0.16f - Score * 0.0025f);
        }
    }

    private void Advance()
    {
        var next = Body[0] + _direction;
        var grows = next == Food;
        if (next.x < 0 || next.y < 0 || next.x >= Width || next.y >= Height) { IsGameOver = true; return; }

        // When the snake does not grow, its tail cell moves away in this same step, so it is left
        // out of the collision check; when it grows, the tail stays and counts.
        var limit = grows ? Body.Count : Body.Count - 1;
        for (var i = 0; i < limit; i++) if (Body[i] == next) { IsGameOver = true; return; }
        if (!grows) Body.RemoveAt(Body.Count - 1);
        Body.Insert(0, next);
        if (grows)
        {
            // A snake that fills all 448 cells leaves nowhere for food, so the game ends here.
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
        // With no free cell, the food goes off the board at (-1, -1) and the game ends.
        if (free.Count == 0) { Food = new Vector2Int(-1, -1); IsGameOver = true; return; }
        Food = free[_rng.Next(free.Count)];
    }
}
