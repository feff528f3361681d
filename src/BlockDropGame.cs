/*
 * Falling-block puzzle on a 10-by-20 grid, with row 0 at the top and y growing downward. The
 * falling piece is four offsets inside a 4-by-4 box added to an origin; Tick pulls it down at a
 * pace set by the level, and the move, rotate and drop methods act on it between ticks. Whenever
 * it cannot move down it locks into the grid, full rows are removed and scored, and a new random
 * piece spawns at the top. The game ends when a new piece overlaps filled cells, and Reset
 * restarts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade;

internal sealed class BlockDropGame
{
    public const int Width = 10;
    public const int Height = 20;

    /// <summary>
    /// Zero marks an empty cell; any other value is the 1-based type of the piece that locked
    /// there.
    /// </summary>
    private readonly int[,] _grid = new int[Width, Height];
    private readonly System.Random _rng = new System.Random();
    /// <summary>
    /// _active holds the offsets within the box, and ActiveCells adds _origin to get grid cells.
    /// </summary>
    private Vector2Int _origin;
    private Vector2Int[] _active = Array.Empty<Vector2Int>();
    private float _fallTimer;
    private float _softDropTimer;
    /// <summary>
    /// One-based so that zero stays free to mean an empty grid cell.
    /// </summary>
    private int _activeType;

    public int Score { get; private set; }
    public int LinesCleared { get; private set; }
    /// <summary>
    /// Level rises every 10 cleared lines, so 0-9 lines is level 1 and 10-19 is level 2.
    /// </summary>
    public int Level => 1 + LinesCleared / 10;
    public bool IsGameOver { get; private set; }
    public int ActiveType => _activeType;
    /// <summary>
    /// Builds a new list on each read, so callers may change it without touching the piece.
    /// </summary>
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
    /// Seven four-cell shapes inside a 4-by-4 box; index plus one is the type stored in the grid.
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

    /// <summary>
    /// Outside the grid reads as empty instead of throwing.
    /// </summary>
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
        // Fall interval is 0.62 s at level 1, 0.045 s shorter per level, and stops at 0.09 s:
        // level 12 gives 0.125 s, and from level 13 it is 0.09 s.
        var interval = Mathf.Max(0.09f, 0.62f - (Level - 1) * 0.045f);
        // A long delta runs several steps: 1.3 s at level 1 moves two rows and keeps 0.06 s for
        // the next tick.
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
            // Maps (x, y) to (3 - y, x) in the box: the flat piece on row 1, (0,1) to (3,1),
            // becomes the column (2,0) to (2,3).
            shape[index] = new Vector2Int(3 - value.y, value.x);
        }

        if (IsValid(_origin, shape))
        {
            _active = shape;
            return;
        }

        // If the turned shape does not fit, it tries one column left, then one right; if all three
        // fail, the rotation is dropped.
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

    public void SoftDrop()
    {
        if (IsGameOver) return;

        // Timed by the frame clock, not a parameter, so it expects one call per frame while the
        // key is held: at 60 fps the timer passes 0.065 s on every fourth call, moving one row for
        // 1 point.
        _softDropTimer += Time.unscaledDeltaTime;
        if (_softDropTimer < 0.065f)
            return;

        // Set to zero rather than reduced, so time over 0.065 s is discarded.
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
        // Two points per row fallen, e.g. 15 rows gives 30, then the piece locks at once.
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

    /// <summary>
    /// A placement is valid only when every cell is inside the grid and empty.
    /// </summary>
    private bool IsValid(Vector2Int origin, Vector2Int[] shape)
    {
        for (var index = 0; index < shape.Length; index++)
        {
            var x = origin.x + shape[index].x;
            var y = origin.y + shape[index].y;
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
            // A cell outside the grid ends the game without writing the rest of the piece.
            if (x < 0 || x >= Width || y < 0 || y >= Height)
            {
                IsGameOver = true;
                return;
            }

            _grid[x, y] = _activeType;
        }

        var cleared = 0;
        // Scans from the bottom; after a full row is removed, y++ makes the loop test the same row
        // again, which now holds the row from above. With rows 18 and 19 full, row 19 is removed
        // twice.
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

            // Nothing lies above row 0 to shift in, so it is emptied.
            for (var x = 0; x < Width; x++)
                _grid[x, 0] = 0;

            y++;
        }

        if (cleared > 0)
        {
            // Points for 1-4 rows at once times the level read before LinesCleared grows: two rows
            // at level 3 score 900.
            var points = new[] { 0, 100, 300, 500, 800 };
            Score += points[Mathf.Clamp(cleared, 0, 4)] * Level;
            LinesCleared += cleared;
        }

        SpawnPiece();
    }

    private void SpawnPiece()
    {
        // Uniform type from 1 to 7.
        _activeType = _rng.Next(Pieces.Length) + 1;
        var baseShape = Pieces[_activeType - 1];
        _active = new Vector2Int[baseShape.Length];
        // The piece gets its own copy of the shape.
        Array.Copy(baseShape, _active, baseShape.Length);
        _origin = new Vector2Int(3, 0);
        _fallTimer = 0f;
        _softDropTimer = 0f;

        // A spawn that overlaps the stack ends the game, with the piece left active.
        if (!IsValid(_origin, _active))
            IsGameOver = true;
    }
}
