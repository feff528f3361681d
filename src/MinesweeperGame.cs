/*
 * Plays Minesweeper on three parallel bool grids indexed [x, y]. Mines are placed lazily on the
 * first Reveal and kept out of the 3×3 block around that cell, so the opening click always floods
 * open an empty area. Reveal spreads breadth-first through zero-count cells, counts newly opened
 * safe cells, and declares a win once that count reaches Width*Height-MineCount. Tick advances the
 * clock only after mines exist and before the game ends. The IsMine, IsRevealed and IsFlagged
 * accessors do no range check, so callers must pass in-bounds coordinates.
 */
using System;
using System.Collections.Generic;

namespace Zenmeren.REPOArcade
{
    internal sealed class MinesweeperGame
    {
        private bool[,] _mines;
        private bool[,] _revealed;
        private bool[,] _flagged;
        private bool _placed;
        private int _revealedSafe;
        private float _elapsed;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public int MineCount { get; private set; }
        public int Difficulty { get; private set; }
        public bool IsWon { get; private set; }
        public bool IsLost { get; private set; }
        public float Elapsed { get { return _elapsed; } }

        /// <summary>
        /// Scans the whole grid on every read, so the cost grows with Width*Height.
        /// </summary>
        public int FlagCount
        {
            get
            {
                int count = 0;
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        if (_flagged[x, y])
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
        }

        public MinesweeperGame()
        {
            // Default board is 9×9 with 10 mines at difficulty 0.
            Reset(9, 9, 10, 0);
        }

        /// <summary>
        /// Allocates fresh grids of the new size. Difficulty is only stored here, and the mine
        /// count is capped later during placement.
        /// </summary>
        public void Reset(int width, int height, int mines, int difficulty)
        {
            Width = width;
            Height = height;
            MineCount = mines;
            Difficulty = difficulty;
            _mines = new bool[Width, Height];
            _revealed = new bool[Width, Height];
            _flagged = new bool[Width, Height];
            _placed = false;
            _revealedSafe = 0;
            _elapsed = 0f;
            IsWon = false;
            IsLost = false;
        }

        public void Tick(float delta)
        {
            // The clock starts at the first reveal, when _placed is set, and stops once the game
            // is won or lost.
            if (_placed && !IsWon && !IsLost)
            {
                _elapsed += delta;
            }
        }

        public bool IsMine(int x, int y)
        {
            return _mines[x, y];
        }

        public bool IsRevealed(int x, int y)
        {
            return _revealed[x, y];
        }

        public bool IsFlagged(int x, int y)
        {
            return _flagged[x, y];
        }

        /// <summary>
        /// Counts mines among up to eight neighbours. Edge cells check fewer, so corner (0,0)
        /// examines only three.
        /// </summary>
        public int NeighboringMines(int x, int y)
        {
            int count = 0;
            for (int dy = -1; dy <= 1; dy++)
            {
                for (int dx = -1; dx <= 1; dx++)
                {
                    if (dx == 0 && dy == 0)
                    {
                        continue;
                    }
                    int nx = x + dx;
                    int ny = y + dy;
                    if (InBounds(nx, ny) && _mines[nx, ny])
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        public void ToggleFlag(int x, int y)
        {
            // Revealed cells cannot take a flag, and each call flips the flag state.
            if (!InBounds(x, y) || IsWon || IsLost || _revealed[x, y])
            {
                return;
            }
            _flagged[x, y] = !_flagged[x, y];
        }

        public void Reveal(int x, int y)
        {
            if (!InBounds(x, y) || IsWon || IsLost || _flagged[x, y] || _revealed[x, y])
            {
                return;
            }

            // The clicked cell and its neighbours are excluded from placement, so this first
            // reveal can never hit a mine and always has a neighbour count of zero.
            if (!_placed)
            {
                PlaceMinesAwayFromFirstClick(x, y);
                _placed = true;
            }

            if (_mines[x, y])
            {
                IsLost = true;
                return;
            }

            // Cells are packed as y*Width+x. On a 9-wide board, (4,2) becomes 22, which the modulo
            // and division below turn back into 4 and 2.
            Queue<int> queue = new Queue<int>();
            queue.Enqueue(y * Width + x);
            while (queue.Count > 0)
            {
                int current = queue.Dequeue();
                int cx = current % Width;
                int cy = current / Width;
                // A cell can sit in the queue several times before it is dequeued. This check
                // skips the repeats so _revealedSafe counts each cell once.
                if (_revealed[cx, cy] || _flagged[cx, cy] || _mines[cx, cy])
                {
                    continue;
                }

                _revealed[cx, cy] = true;
                _revealedSafe++;
                // Numbered cells are revealed but stop the spread, so only zero cells enqueue
                // their neighbours.
                if (NeighboringMines(cx, cy) != 0)
                {
                    continue;
                }

                for (int dy = -1; dy <= 1; dy++)
                {
                    for (int dx = -1; dx <= 1; dx++)
                    {
                        if (dx == 0 && dy == 0)
                        {
                            continue;
                        }
                        int nx = cx + dx;
                        int ny = cy + dy;
                        if (InBounds(nx, ny) && !_revealed[nx, ny] && !_flagged[nx, ny] && !_mines[nx, ny])
                        {
                            queue.Enqueue(ny * Width + nx);
                        }
                    }
                }
            }

            // On the default 9×9 board with 10 mines, 71 revealed safe cells win.
            if (_revealedSafe >= Width * Height - MineCount)
            {
                IsWon = true;
            }
        }

        private void PlaceMinesAwayFromFirstClick(int firstX, int firstY)
        {
            List<int> candidates = new List<int>();
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // Keeps every cell more than one step away in x or y. A centre click on a 9×9
                    // board leaves 72 candidates.
                    if (Math.Abs(x - firstX) > 1 || Math.Abs(y - firstY) > 1)
                    {
                        candidates.Add(y * Width + x);
                    }
                }
            }

            // The seed mixes the tick count with a fresh Guid hash, so boards generated in quick
            // succession still differ.
            System.Random rng = new System.Random(
                Environment.TickCount * 397
                ^ Guid.NewGuid().GetHashCode());

            // Shuffling the candidates and then taking a prefix picks a uniformly random set of
            // mine cells.
            for (int i = candidates.Count - 1; i > 0; i--)
            {
                int j = rng.Next(i + 1);
                int temp = candidates[i];
                candidates[i] = candidates[j];
                candidates[j] = temp;
            }

            // Places no more mines than there are candidate cells.
            int mineCount = Math.Min(MineCount, candidates.Count);
            for (int i = 0; i < mineCount; i++)
            {
                int index = candidates[i];
                _mines[index % Width, index / Width] = true;
            }
        }

        private bool InBounds(int x, int y)
        {
            return x >= 0 && y >= 0 && x < Width && y < Height;
        }
    }
}
