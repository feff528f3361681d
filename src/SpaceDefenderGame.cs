/*
 * Runs a vertical shooter where X runs roughly from 0 to 100 and Y grows downward: the player
 * slides along the bottom and shoots upward while targets drop from the top. Tick does one frame
 * in a fixed order: move the player, fire, move shots, move targets and test hits, spawn, then
 * check whether the wave is over. Wave n releases 4 + n targets, except every fifth wave, which
 * releases one boss with five hit points. The game ends as soon as any target reaches the player's
 * line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade;

internal sealed class SpaceDefenderGame
{
    private readonly System.Random _rng = new System.Random();
    private readonly List<SpaceProjectile> _projectiles = new List<SpaceProjectile>();
    private readonly List<SpaceTarget> _targets = new List<SpaceTarget>();
    private float _fireCooldown;
    private float _spawnTimer;
    private int _spawnedThisWave;
    private int _spawnTargetCount;
    public float PlayerX { get; private set; }
    public int Score { get; private set; }
    public int Wave { get; private set; }
    public int EnemiesDefeated { get; private set; }
    public int BossesDefeated { get; private set; }
    public bool IsGameOver { get; private set; }
    public IList<SpaceProjectile> Projectiles => _projectiles;
    public IList<SpaceTarget> Targets => _targets;

    public SpaceDefenderGame() => Reset();

    public void Reset()
    {
        _projectiles.Clear();
        _targets.Clear();
        PlayerX = 50f;
        Score = 0;
        Wave = 1;
        EnemiesDefeated = 0;
        BossesDefeated = 0;
        IsGameOver = false;
        _fireCooldown = 0f;
        _spawnTimer = 0.25f;
        _spawnedThisWave = 0;
        _spawnTargetCount = 4 + Wave;
    }

    public void Tick(float delta, int moveDirection, bool firing)
    {
        if (IsGameOver) return;

        // Frames are capped at 0.05 s and negative deltas count as zero, so one call never moves
        // anything by more than 0.05 s worth.
        var dt = Mathf.Clamp(delta, 0f, 0.05f);
        // The player moves 55 units per second and stays within X 5 to 95.
        PlayerX = Mathf.Clamp(PlayerX + moveDirection * 55f * dt, 5f, 95f);
        _fireCooldown -= dt;

        if (firing && _fireCooldown <= 0f)
        {
            // Shots start at Y 84 with speed -88, so they rise and are dropped once Y goes below
            // 0.
            _projectiles.Add(new SpaceProjectile(PlayerX, 84f, -88f));
            _fireCooldown = 0.2f;
        }

        for (var index = _projectiles.Count - 1; index >= 0; index--)
        {
            var projectile = _projectiles[index];
            projectile.Y += projectile.Speed * dt;
            if (projectile.Y < 0f)
                _projectiles.RemoveAt(index);
        }

        for (var index = _targets.Count - 1; index >= 0; index--)
        {
            var target = _targets[index];
            target.Y += target.Speed * dt;

            // A single target reaching Y 86 ends the game at once, and the rest of this tick,
            // spawning included, is skipped.
            if (target.Y >= 86f)
            {
                IsGameOver = true;
                return;
            }

            for (var hit = _projectiles.Count - 1; hit >= 0; hit--)
            {
                var projectile = _projectiles[hit];
                // The hit test is a box around the target: within 4.2 across and 3.7 down for a
                // normal target, and within 7 and 5 for a boss.
                if (Mathf.Abs(projectile.X - target.X) > (target.IsBoss ? 7f : 4.2f)) continue;
                if (Mathf.Abs(projectile.Y - target.Y) > (target.IsBoss ? 5f : 3.7f)) continue;

                target.Health--;
                // Each shot is used up by its first hit, and the break below lets a target take at
                // most one hit per tick.
                _projectiles.RemoveAt(hit);

                if (target.Health <= 0)
                {
                    // A boss scores 100 and a normal target 10; EnemiesDefeated counts bosses as
                    // well. The outer loop runs backwards, so removing this target does not shift
                    // the ones still to be visited.
                    Score += target.IsBoss ? 100 : 10;
                    EnemiesDefeated++;
                    if (target.IsBoss) BossesDefeated++;
                    _targets.RemoveAt(index);
                }

                break;
            }
        }

        _spawnTimer -= dt;
        if (_spawnTimer <= 0f && _spawnedThisWave < _spawnTargetCount)
        {
            // Boss waves are those divisible by 5, where the spawn count is 1, so such a wave
            // spawns a single boss.
            var boss = Wave % 5 == 0;
            var x = 8f + (float)_rng.NextDouble() * 84f;
            // Fall speed is 8.3 on wave 1 and grows 0.8 per wave, up to 19.5 from wave 15 on.
            var speed = 7.5f + Mathf.Min(12f, Wave * 0.8f);
            _targets.Add(new SpaceTarget(x, 6f, speed, boss, boss ? 5 : 1));
            _spawnedThisWave++;
            // The gap until the next spawn is 1.3 s after a boss; otherwise it is 0.825 s on wave
            // 1, shrinking to 0.35 s at wave 20.
            _spawnTimer = boss ? 1.3f : Mathf.Max(0.35f, 0.85f - Wave * 0.025f);
        }

        // A wave ends only when all its targets have spawned and none remain; the bonus uses the
        // new wave number, so reaching wave 2 adds 10.
        if (_spawnedThisWave >= _spawnTargetCount && _targets.Count == 0)
        {
            Wave++;
            _spawnedThisWave = 0;
            _spawnTargetCount = Wave % 5 == 0 ? 1 : 4 + Wave;
            _spawnTimer = 1f;
            Score += Wave * 5;
        }
    }
}
