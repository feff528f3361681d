/*
 * Runs a 30-second whack-a-mole round over nine holes with one target up at a time. AdvanceTarget
 * picks the hole, whether the target is a decoy or golden, and how long it stays up; every hit,
 * miss and time-out calls it again. Tick counts down both the round and the target's time, and Hit
 * scores a press against the current hole.
 */
using System;
using Random = System.Random;

namespace Zenmeren.REPOArcade;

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
        // Negative deltas are ignored for both the round clock and the target timer.
        TimeRemaining = Math.Max(0f, TimeRemaining - Math.Max(0f, delta));
        // When time runs out, the target is set to -1 so no hole is current.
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
            // Hitting a decoy costs 8 points, never going below 0, and counts as a miss.
            if (TargetIsDecoy) { Score = Math.Max(0, Score - 8); Combo = 0; Misses++; }
            else
            {
                SuccessfulHits++;
                Combo++;
                Score += TargetIsGolden ? 10 : 5;
                // Every fifth hit in a row adds 5 more, so a golden fifth hit scores 15.
                if (Combo > 0 && Combo % 5 == 0) Score += 5;
            }
        }
        else { Misses++; Combo = 0; Score = Math.Max(0, Score - 1); }
        // Any press in range, right or wrong, moves the target on at once and restarts its timer.
        AdvanceTarget();
    }

    private void AdvanceTarget()
    {
        // Any of the nine holes, the current one included, can come up next.
        CurrentTarget = _rng.Next(0, 9);
        TargetIsDecoy = _rng.NextDouble() < 0.14;
        // About 14% of targets are decoys, and 0.86 × 0.16, about 13.8%, are golden.
        TargetIsGolden = !TargetIsDecoy && _rng.NextDouble() < 0.16;
        // A target stays up 0.82 s at score 0 and 0.0032 s less per point, down to 0.32 s from
        // score 157 on.
        _targetTimer = Math.Max(0.32f, 0.82f - Score * 0.0032f);
    }
}
