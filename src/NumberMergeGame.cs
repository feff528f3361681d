/*
 * Runs a 4x4 sliding-tile merge game. Move reads each of the four lines in the chosen direction,
 * slides and merges its tiles, then writes the line back. It spawns a new tile only if some cell
 * changed, then ends the game when HasMoves finds no empty cell or equal neighbour. Reset clears
 * the board and places two starting tiles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade;

internal sealed class NumberMergeGame
{
    public int Score { get; private set; }
    public bool IsGameOver { get; private set; }
    public bool Reached2048 { get; private set; }

    private readonly int[,] _grid = new int[4, 4];
    private readonly System.Random _rng = new System.Random();

    public NumberMergeGame() => Reset();

    /// <summary>
    /// Coordinates outside the board read as 0, the same as an empty cell.
    /// </summary>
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

    public void Move(Vector2Int direction)
    {
        if (IsGameOver || direction == Vector2Int.zero) return;

        var changed = false;
        for (var line = 0; line < 4; line++)
        {
            var values = new int[4];
            for (var offset = 0; offset < 4; offset++)
            {
                // Offset 0 is the edge that tiles slide toward. For example, for right it maps to
                // x = 3.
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
            for (var index = 0; index < packed.Count; index++)
            {
                if (index + 1 < packed.Count && packed[index] == packed[index + 1])
                {
                    var value = packed[index] * 2;
                    merged.Add(value);
                    Score += value;
                    if (value >= 2048) Reached2048 = true;
                    // Skipping the partner lets each tile merge at most once per move. For
                    // example, [2,2,2] becomes [4,2], and [2,2,2,2] becomes [4,4].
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
                // A move that shifts and merges nothing leaves changed false, so no tile spawns.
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

        // Any direction other than left, right or up, including diagonals, uses this mapping, with
        // offset 0 at y = 3.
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

        // When the board is full, nothing is placed.
        if (free.Count == 0) return;

        var point = free[_rng.Next(free.Count)];
        // The new tile is 2 with probability 0.9, otherwise 4.
        _grid[point.x, point.y] = _rng.NextDouble() < 0.9 ? 2 : 4;
    }

    private bool HasMoves()
    {
        for (var y = 0; y < 4; y++)
        for (var x = 0; x < 4; x++)
        {
            if (_grid[x, y] == 0) return true;
            // Checking only the right and lower neighbours still covers every adjacent pair once.
            if (x < 3 && _grid[x, y] == _grid[x + 1, y]) return true;
            if (y < 3 && _grid[x, y] == _grid[x, y + 1]) return true;
        }

        return false;
    }
}
