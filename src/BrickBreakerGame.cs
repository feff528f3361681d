/*
 * Brick-breaker game in a playfield 100 units wide with y growing downward: bricks near the top,
 * the paddle near y 54 and loss below 60. Tick splits elapsed time into small sub-steps; each one
 * moves the ball, bounces it off the side and top walls, the paddle and at most one brick, and
 * checks for a lost ball and a win. MovePaddle is separate from Tick and only moves the paddle.
 * Three lives; clearing every brick sets both IsWon and IsGameOver.
 */
using UnityEngine;
using Random = System.Random;

namespace Zenmeren.REPOArcade;

internal sealed class BrickBreakerGame
{
    /// <summary>
    /// True while a brick stands; row 0 is the top row.
    /// </summary>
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
        // The paddle moves 52 units a second and its centre is kept between 9 and 91: half a
        // second at direction 1 moves it 26.
        PaddleCenterX = Mathf.Clamp(PaddleCenterX + direction * 52f * Mathf.Max(0f, delta), 9f, 91f);
    }

    public void Tick(float delta)
    {
        if (IsGameOver) return;
        // Time is capped at 0.05 s and split into sub-steps of at most 0.008 s: a 60 fps frame
        // (0.0167 s) runs three, 0.05 s runs seven, and zero runs one step of zero.
        var remaining = Mathf.Clamp(delta, 0f, 0.05f);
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

        // The paddle catches only a ball moving down that was at or above 54.2 the step before,
        // lies in the band 52.6 to 56.5 and is within 9.2 of the centre.
        if (_ballVelocityY > 0f && previousY <= 54.2f && BallY >= 52.6f && BallY <= 56.5f && Mathf.Abs(BallX - PaddleCenterX) <= 9.2f)
        {
            BallY = 52.5f;
            // Where the ball lands sets its angle: 4 right of centre gives offset 0.5 and x speed
            // 17.5; upward speed is at least 24.
            var offset = Mathf.Clamp((BallX - PaddleCenterX) / 8f, -1f, 1f);
            _ballVelocityX = offset * 35f;
            _ballVelocityY = -Mathf.Max(24f, Mathf.Abs(_ballVelocityY));
        }

        var hitBrick = false;
        // Only the first standing brick the ball overlaps, in row then column order, is hit in a
        // step.
        for (var r = 0; r < Rows && !hitBrick; r++)
        for (var c = 0; c < Columns; c++)
        {
            if (!_bricks[c, r]) continue;
            // Bricks are 6.2 wide on a 6.9 pitch from x 2.5 and 3.25 tall on a 4.1 pitch from y 5;
            // the ball counts as a 2-by-2 box.
            var left = 2.5f + c * 6.9f;
            var right = left + 6.2f;
            var top = 5f + r * 4.1f;
            var bottom = top + 3.25f;
            if (BallX + 1f < left || BallX - 1f > right || BallY + 1f < top || BallY - 1f > bottom) continue;

            _bricks[c, r] = false;
            // Higher rows pay more: row 0 scores 20 and row 4 scores 12.
            Score += 10 + (Rows - r) * 2;
            // Mostly vertical motion, with vertical travel at least 0.55 times horizontal, flips y
            // speed; otherwise x speed flips.
            if (Mathf.Abs(previousY - BallY) >= Mathf.Abs(previousX - BallX) * 0.55f) _ballVelocityY = -_ballVelocityY;
            else _ballVelocityX = -_ballVelocityX;
            // Each hit adds 0.25 to the speed, up to 58, keeping direction.
            var speed = Mathf.Min(58f, Mathf.Sqrt(_ballVelocityX * _ballVelocityX + _ballVelocityY * _ballVelocityY) + 0.25f);
            var velocity = new Vector2(_ballVelocityX, _ballVelocityY).normalized * speed;
            _ballVelocityX = velocity.x; _ballVelocityY = velocity.y;
            hitBrick = true;
            break;
        }

        if (BallY > 60f)
        {
            Lives--;
            if (Lives <= 0) IsGameOver = true;
            else { PaddleCenterX = 50f; ResetBall(); }
            // Return skips the win check for this step.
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
        // The ball starts heading up at 30 with a random horizontal speed of 13 to 18 in either
        // direction.
        _ballVelocityX = (_rng.NextDouble() < 0.5 ? -1f : 1f) * (13f + (float)_rng.NextDouble() * 5f);
        _ballVelocityY = -30f;
    }
}
