/*
 * Simulates Pong with the player's paddle on the left and an AI paddle on the right, both with
 * centres clamped to 7–53. Each Tick moves the AI at most 24 units per second toward the ball's
 * height and advances the ball. It then bounces the ball off the top and bottom at 1.5 and 58.5
 * and tests the paddle contact zones. A point is scored when the ball passes beyond X 101 or -1,
 * and the first side to reach 7 ends the game. After a point, the ball is re-served from the
 * centre toward the side that conceded.
 */
using UnityEngine;
using Random = System.Random;

namespace Zenmeren.REPOArcade;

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
        // Delta is capped at 0.05 seconds, so even at the top speed of 48 the ball moves 2.4 units
        // per tick, less than the 2.7-unit-wide contact zones, and cannot skip past a paddle.
        var remaining = Mathf.Clamp(delta, 0f, 0.05f);
        var aiSpeed = Mathf.Clamp(BallY - AiY, -24f * remaining, 24f * remaining);
        AiY = Mathf.Clamp(AiY + aiSpeed, 7f, 53f);

        BallX += _ballVelocityX * remaining;
        BallY += _ballVelocityY * remaining;
        if (BallY < 1.5f) { BallY = 1.5f; _ballVelocityY = Mathf.Abs(_ballVelocityY); }
        if (BallY > 58.5f) { BallY = 58.5f; _ballVelocityY = -Mathf.Abs(_ballVelocityY); }

        // A zone is checked only while the ball moves toward that paddle, so a ball that has just
        // bounced cannot trigger the same paddle again.
        if (_ballVelocityX < 0f && BallX <= 6.2f && BallX >= 3.5f && Mathf.Abs(BallY - PlayerY) <= 8f)
            BounceFromPaddle(PlayerY, true);
        else if (_ballVelocityX > 0f && BallX >= 93.8f && BallX <= 96.5f && Mathf.Abs(BallY - AiY) <= 8f)
            BounceFromPaddle(AiY, false);

        if (BallX > 101f)
        {
            PlayerScore++;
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
        // Hit position relative to the paddle centre, scaled by 7 and clamped to ±1. Striking 3.5
        // above centre gives 0.5.
        var offset = Mathf.Clamp((BallY - paddleY) / 7f, -1f, 1f);
        // Moves the ball just outside the contact zone.
        BallX = fromPlayer ? 6.3f : 93.7f;
        // Each hit adds 0.9 to the ball's speed, up to 48.
        var speed = Mathf.Min(48f, Mathf.Sqrt(_ballVelocityX * _ballVelocityX + _ballVelocityY * _ballVelocityY) + 0.9f);
        _ballVelocityX = (fromPlayer ? 1f : -1f) * Mathf.Max(21f, Mathf.Abs(_ballVelocityX) * 0.98f);
        _ballVelocityY = offset * speed * 0.8f;
        // The minimum horizontal speed of 21 before normalizing keeps the angle from going too
        // steep. The rescale then restores the total to speed: at speed 30 with offset 1, vertical
        // 24 and horizontal 26.46 become about 20.1 and 22.2.
        var bounced = new Vector2(_ballVelocityX, _ballVelocityY).normalized * speed;
        _ballVelocityX = bounced.x; _ballVelocityY = bounced.y;
    }

    private void Serve(int horizontalDirection)
    {
        BallX = 50f; BallY = 30f;
        _ballVelocityX = horizontalDirection * 27f;
        // Serves travel 27 units per second horizontally, with a vertical speed between 8 and 14
        // in a random direction.
        _ballVelocityY = (_rng.NextDouble() < 0.5 ? -1f : 1f) * (8f + (float)_rng.NextDouble() * 6f);
    }
}
