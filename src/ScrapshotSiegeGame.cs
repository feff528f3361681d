/*
 * Runs a 2D artillery campaign of twenty levels. BuildLevel lays out towers of blocks topped with
 * targets, the player picks a projectile type and fires it with Launch, and Tick advances
 * projectiles, falling blocks and targets with simple box physics. Each Tick moves every
 * projectile in substeps and applies hits, shock pulses and explosions, then settles blocks and
 * targets, and finally checks for a clear or for running out of ammo. Score and the per-level
 * counters are shared state that BuildLevel resets, while _levelScore lets RetryLevel take back
 * what the abandoned level earned. Callers must call AdvanceLevel after a clear; nothing here
 * moves to the next level on its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade;

internal sealed class ScrapshotSiegeGame
{
    /// <summary>
    /// Last level number; clearing this level sets IsWon and ends the game.
    /// </summary>
    public const int CampaignLevels = 20;
    /// <summary>
    /// Projectiles more than 3 units past this right edge are dropped.
    /// </summary>
    public const float WorldWidth = 100f;
    public const float WorldHeight = 56f;
    /// <summary>
    /// Downward acceleration shared by projectiles, falling blocks and falling targets.
    /// </summary>
    public const float Gravity = 21f;
    /// <summary>
    /// Pull length that gives full launch speed; longer pulls are clamped in
    /// LaunchVelocityFromPull.
    /// </summary>
    public const float MaxPullDistance = 11.5f;
    /// <summary>
    /// Hard cap on launch speed, applied to pull-derived velocities and again inside Launch.
    /// </summary>
    public const float MaxLaunchSpeed = 39f;

    private readonly List<ScrapshotBlock> _blocks = [];
    private readonly List<ScrapshotTarget> _targets = [];
    private readonly List<ScrapshotProjectile> _projectiles = [];
    /// <summary>
    /// Shots left per projectile type, indexed by the type value; BuildLevel refills it to 4, 1, 1,
    /// 1 every level.
    /// </summary>
    private readonly int[] _ammo = new int[4];
    /// <summary>
    /// Points earned since the current level was built, including destruction points and the clear
    /// bonus; RetryLevel subtracts it from Score.
    /// </summary>
    private int _levelScore;

    public ScrapshotSiegeGame()
    {
        StartCampaign();
    }

    /// <summary>
    /// Spawn point for every launched projectile, well left of the first tower centre at x 64.5.
    /// </summary>
    public readonly Vector2 LauncherPosition = new(15.5f, 8.2f);
    /// <summary>
    /// Horizontal acceleration added to projectiles in each substep; set per level by WindForLevel.
    /// </summary>
    public float Wind { get; private set; }
    public int Level { get; private set; }
    public int Score { get; private set; }
    /// <summary>
    /// Counts launches in the current level only, because BuildLevel resets it.
    /// </summary>
    public int ShotsFired { get; private set; }
    public int SelectedProjectile { get; private set; }
    /// <summary>
    /// Zero until the level is cleared, then 1 to 3 depending on the ammo left.
    /// </summary>
    public int LevelStars { get; private set; }
    public int TargetsDestroyedThisLevel { get; private set; }
    public int TotalTargetsDestroyed { get; private set; }
    public bool IsLevelCleared { get; private set; }
    public bool IsGameOver { get; private set; }
    public bool IsWon { get; private set; }
    public IList<ScrapshotBlock> Blocks => _blocks;
    public IList<ScrapshotTarget> Targets => _targets;
    public IList<ScrapshotProjectile> Projectiles => _projectiles;
    /// <summary>
    /// Total shots left across all four types; zero with no projectile in flight ends the level as
    /// a loss.
    /// </summary>
    public int AmmoRemaining => _ammo[0] + _ammo[1] + _ammo[2] + _ammo[3];
    public int RemainingTargets
    {
        get
        {
            var remaining = 0;
            for (var i = 0; i < _targets.Count; i++)
                if (!_targets[i].Destroyed) remaining++;

            return remaining;
        }
    }
    /// <summary>
    /// While true, Launch and SelectProjectile refuse input, so only one shot and its split
    /// children are in flight at a time.
    /// </summary>
    public bool HasActiveProjectile => _projectiles.Count > 0;

    /// <summary>
    /// Resets the campaign-wide totals and rebuilds level 1; BuildLevel clears the per-level state.
    /// </summary>
    public void StartCampaign()
    {
        Level = 1;
        Score = 0;
        ShotsFired = 0;
        SelectedProjectile = 0;
        LevelStars = 0;
        TargetsDestroyedThisLevel = 0;
        TotalTargetsDestroyed = 0;
        _levelScore = 0;
        IsWon = false;
        IsGameOver = false;
        BuildLevel();
    }

    /// <summary>
    /// Returns false unless the current level is cleared and the game is not over; on the final
    /// level CompleteLevel sets IsGameOver, so Level never passes CampaignLevels.
    /// </summary>
    public bool AdvanceLevel()
    {
        if (!IsLevelCleared || IsGameOver || Level >= CampaignLevels)
            return false;

        Level++;
        BuildLevel();
        return true;
    }

    /// <summary>
    /// After a win this restarts the whole campaign; otherwise it rebuilds the same level and
    /// removes the points that level earned, including its clear bonus if it was cleared, never
    /// letting Score drop below zero.
    /// </summary>
    public void RetryLevel()
    {
        if (IsWon)
        {
            StartCampaign();
            return;
        }

        Score = Math.Max(0, Score - _levelScore);
        _levelScore = 0;
        BuildLevel();
    }

    /// <summary>
    /// Out-of-range types report zero ammo instead of throwing.
    /// </summary>
    public int AmmoFor(int type)
        => type >= 0 && type < _ammo.Length ? _ammo[type] : 0;

    /// <summary>
    /// Silently ignores types that are out of range or out of ammo, and any change while a shot is
    /// flying or after the level has ended.
    /// </summary>
    public void SelectProjectile(int type)
    {
        if (type >= 0 && type < _ammo.Length && _ammo[type] > 0 && !HasActiveProjectile && !IsGameOver && !IsLevelCleared)
            SelectedProjectile = type;
    }

    /// <summary>
    /// Maps a drag vector to a launch velocity on an ease-out curve: a 5.75 pull is half of
    /// MaxPullDistance, eased to 1 - 0.5^1.71 ≈ 0.694, giving a speed of about 27.1 in the pull
    /// direction. Pulls of 0.001 or less give zero, which Launch then rejects as too weak.
    /// </summary>
    public static Vector2 LaunchVelocityFromPull(Vector2 pullWorld)
    {
        var magnitude = pullWorld.magnitude;
        if (magnitude <= 0.001f) return Vector2.zero;
        var normalized = Mathf.Clamp01(magnitude / MaxPullDistance);
        var eased = 1f - Mathf.Pow(1f - normalized, 1.71f);
        return pullWorld.normalized * (MaxLaunchSpeed * eased);
    }

    /// <summary>
    /// Returns false and uses no ammo when no shot can be fired: an empty slot, a shot already
    /// flying, the level over, or a velocity that does not head right (x at most 0.5) or is slower
    /// than 2. The selected slot is not changed here, so after its last shot Launch keeps failing
    /// until SelectProjectile picks a stocked type.
    /// </summary>
    public bool Launch(Vector2 velocity)
    {
        if (SelectedProjectile < 0 || SelectedProjectile >= _ammo.Length || _ammo[SelectedProjectile] <= 0 ||
            HasActiveProjectile || IsGameOver || IsLevelCleared)
            return false;

        if (velocity.x <= 0.5f || velocity.magnitude < 2f) return false;

        // Velocities that do not come from a pull are capped here as well.
        if (velocity.magnitude > MaxLaunchSpeed)
            velocity = velocity.normalized * MaxLaunchSpeed;

        _ammo[SelectedProjectile]--;
        ShotsFired++;
        _projectiles.Add(new ScrapshotProjectile(LauncherPosition, velocity, SelectedProjectile, false));
        return true;
    }

    /// <summary>
    /// Cycles through ten base winds by level and scales them up slowly: level 12 uses index 1,
    /// -0.85, times 1 + 11 × 0.018 = 1.198, which gives about -1.02. Level must be at least 1, or
    /// the modulo yields a negative index.
    /// </summary>
    private static float WindForLevel(int level)
    {
        var winds = new[] { 0f, -0.85f, 0.7f, 1.2f, -1.1f, 0.45f, -1.35f, 0.95f, 0f, 1.45f };
        var cycle = 1f + Mathf.Min(0.35f, Mathf.Max(0, level - 1) * 0.018f);
        return winds[(level - 1) % winds.Length] * cycle;
    }

    /// <summary>
    /// Builds the level from Level alone, so every retry gets the same layout. The tower count
    /// grows from 2 (levels 1 to 7) to 3 (8 to 14) to 4 (15 onward), with towers spaced 9.2 apart
    /// starting at x 64.5.
    /// </summary>
    private void BuildLevel()
    {
        _blocks.Clear();
        _targets.Clear();
        _projectiles.Clear();
        _ammo[0] = 4;
        _ammo[1] = 1;
        _ammo[2] = 1;
        _ammo[3] = 1;
        SelectedProjectile = 0;
        ShotsFired = 0;
        LevelStars = 0;
        TargetsDestroyedThisLevel = 0;
        _levelScore = 0;
        Wind = WindForLevel(Level);
        IsLevelCleared = false;
        IsGameOver = false;
        IsWon = false;

        var towers = Mathf.Clamp(2 + (Level - 1) / 7, 2, 4);
        // Pattern cycles from 0 to 4 and drives row counts, roofs and the bridge.
        var pattern = (Level - 1) % 5;
        for (var t = 0; t < towers; t++)
        {
            var center = 64.5f + t * 9.2f;
            // Gives 1 to 3 rows. Level 1 is fixed to a single block followed by a two-block tower,
            // and from level 16 on the last tower gains a row, up to 4.
            var rows = 1 + (Level + t + pattern) % 3;
            if (Level == 1) rows = t == 0 ? 1 : 2;
            if (Level >= 16 && t == towers - 1) rows = Math.Min(4, rows + 1);

            for (var row = 0; row < rows; row++)
            {
                var material = MaterialFor(Level, t, row, pattern);
                var size = material == 3 ? new Vector2(5.7f, 3.3f) : material == 2 ? new Vector2(4.1f, 3f) : new Vector2(5f, 3.4f);
                // Row bottoms sit 3.72 apart starting on the ground, so each block's bottom is at
                // row × 3.72 whatever its height.
                var y = size.y * 0.5f + row * 3.72f;
                _blocks.Add(new ScrapshotBlock(new Vector2(center, y), size, material));
            }

            // Top of the stack, assuming the tallest 3.4 block on the top row; used to place the
            // roof and the target.
            var cap = 3.4f + (rows - 1) * 3.72f;
            var hasRoofTransition = pattern is 1 or 3 || (Level % 4 == 0);
            if (hasRoofTransition)
            {
                var roofMaterial = Level >= 13 && t % 2 == 1 ? 3 : Level >= 7 ? 1 : 0;
                // Centred 0.82 above cap, the 1.7-tall roof rests roughly on the stack top, and
                // cap then moves up by its height.
                _blocks.Add(new ScrapshotBlock(new Vector2(center, cap + 0.82f), new Vector2(6.3f, 1.7f), roofMaterial));
                cap += 1.7f;
            }

            // On every fifth level the last tower holds a boss target, placed slightly higher.
            var bossLevel = Level % 5 == 0 && t == towers - 1;
            _targets.Add(new ScrapshotTarget(new Vector2(center, cap + (bossLevel ? 2f : 1.45f)), bossLevel, Level));
        }

        // The bridge is centred at x 69.1, midway between the first two tower centres, at height
        // 6.6, 7.8 or 9.0 depending on Level mod 3.
        if (towers >= 2 && pattern is 1 or 4)
        {
            var bridgeY = 6.6f + (Level % 3) * 1.2f;
            var material = Level >= 14 ? 3 : (Level >= 6 ? 1 : 0);
            _blocks.Add(new ScrapshotBlock(new Vector2(69.1f, bridgeY), new Vector2(7.7f, 1.5f), material));
        }
    }

    /// <summary>
    /// Picks a material from a small hash of level and position, testing for 3, then 1, then 2. For
    /// example, level 8, tower 0, row 1, pattern 2 gives hash 12, which fails the level-15 rule but
    /// divides by 4, so the result is 1. Below level 7 only materials 0 and 2 appear, and 3 appears
    /// only from level 15.
    /// </summary>
    private static int MaterialFor(int level, int tower, int row, int pattern)
    {
        var hash = level + tower * 3 + row * 2 + pattern;
        if (level >= 15 && hash % 5 == 0) return 3;
        if (level >= 7 && hash % 4 == 0) return 1;
        if (hash % 6 == 0) return 2;
        return 0;
    }

    /// <summary>
    /// Advances one frame in this order: projectiles, block and target settling, falling-block
    /// hits, then the clear or game-over check. Does nothing once the level is cleared or the game
    /// is over.
    /// </summary>
    public void Tick(float delta)
    {
        if (IsGameOver || IsLevelCleared) return;

        // Unity can spend more than 50 ms in one pause/resume or window-switch frame. Running a
        // complete catch-up simulation there makes the whole game stutter. We cap the simulated
        // time and keep the display responsive instead.
        var dt = Mathf.Clamp(delta, 0f, 0.05f);
        // A zero or negative delta leaves the world unchanged.
        if (dt <= 0f) return;

        // Iterates backwards so RemoveAt keeps earlier indices valid; split children appended to
        // the end are not moved until the next Tick.
        for (var p = _projectiles.Count - 1; p >= 0; p--)
        {
            var projectile = _projectiles[p];
            projectile.Age += dt;

            // A splitter divides once, 0.38 s after launch, into two extra projectiles turned 0.34
            // rad each way, and the parent keeps flying.
            if (projectile.Type == ScrapshotProjectile.Splitter && !projectile.HasSplit && projectile.Age >= 0.38f)
            {
                projectile.HasSplit = true;
                _projectiles.Add(new ScrapshotProjectile(projectile.Position, Rotate(projectile.Velocity, 0.34f), ScrapshotProjectile.Splitter, true));
                _projectiles.Add(new ScrapshotProjectile(projectile.Position, Rotate(projectile.Velocity, -0.34f), ScrapshotProjectile.Splitter, true));
            }

            var removed = false;
            // Substeps keep each move near 0.42 units so fast shots don't skip past thin blocks. A
            // speed of 30 at dt 0.05 covers 1.5 units, giving 4 substeps of 0.0125 s; there are
            // never more than 6.
            var steps = Mathf.Clamp(Mathf.CeilToInt((projectile.Velocity.magnitude * dt) / 0.42f), 1, 6);
            var stepDt = dt / steps;
            for (var step = 0; step < steps && !removed; step++)
            {
                // Velocity is updated before position, so this step's gravity and wind already
                // affect the move.
                projectile.Velocity += new Vector2(Wind * stepDt, -Gravity * stepDt);
                projectile.Position += projectile.Velocity * stepDt;

                // Targets are tested before blocks, so a shot touching both hits the target; the
                // first hit ends the projectile.
                for (var i = 0; i < _targets.Count; i++)
                {
                    var target = _targets[i];
                    if (target.Destroyed || !CircleHitsBox(projectile.Position, ProjectileRadius(projectile.Type), target.Position, target.Size))
                        continue;

                    DamageTarget(target, ProjectileDamage(projectile.Type));
                    // The shock pulse and explosion come after the direct damage, so a struck
                    // target that survives can be damaged again in the same hit.
                    if (projectile.Type == ScrapshotProjectile.Shock) ShockPulse(projectile.Position);
                    if (projectile.Type == ScrapshotProjectile.Boom) Explode(projectile.Position, projectile.Type);
                    removed = true;
                    break;
                }

                if (!removed)
                {
                    for (var b = 0; b < _blocks.Count; b++)
                    {
                        var block = _blocks[b];
                        if (block.Destroyed || !CircleHitsBox(projectile.Position, ProjectileRadius(projectile.Type), block.Position, block.Size))
                            continue;

                        // Pushes right when the projectile has almost stopped, rather than along a
                        // near-zero velocity.
                        var direction = projectile.Velocity.sqrMagnitude < 0.01f ? Vector2.right : projectile.Velocity.normalized;
                        DamageBlock(block, ProjectileDamage(projectile.Type) * MaterialDamageMultiplier(block.Material, projectile.Type));
                        block.WasHit = true;
                        // Kicks the block along the shot with a small upward push; WasHit lets
                        // IsBlockSupported release it while it is moving fast.
                        block.Velocity += direction * ProjectileForce(projectile.Type) + Vector2.up * 2f;
                        if (projectile.Type == ScrapshotProjectile.Shock) ShockPulse(projectile.Position);
                        if (projectile.Type == ScrapshotProjectile.Boom) Explode(projectile.Position, projectile.Type);
                        removed = true;
                        break;
                    }
                }
            }

            // Projectiles are dropped on a hit, 3 units past either side or below the floor, or
            // after 5.5 s; there is no ceiling limit.
            if (removed || projectile.Position.x > WorldWidth + 3f || projectile.Position.x < -3f ||
                projectile.Position.y < -3f || projectile.Age > 5.5f)
            {
                _projectiles.RemoveAt(p);
            }
        }

        SimulateBlocks(dt);
        SimulateTargets(dt);
        ResolveFallingBlockHits();

        // The clear check comes first, so destroying the last target with the final shot counts as
        // a clear, not a loss.
        if (RemainingTargets == 0)
        {
            CompleteLevel();
            return;
        }

        // The loss waits until no projectile is in flight, so the last shot can still finish the
        // level on a later tick.
        if (AmmoRemaining <= 0 && _projectiles.Count == 0)
            IsGameOver = true;
    }

    /// <summary>
    /// Drops unsupported blocks under gravity with a floor bounce, then lifts each block onto any
    /// block it has sunk into from above. Blocks are handled in list order and see the positions
    /// that earlier blocks already reached in this pass.
    /// </summary>
    private void SimulateBlocks(float dt)
    {
        for (var i = 0; i < _blocks.Count; i++)
        {
            var block = _blocks[i];
            if (block.Destroyed) continue;

            if (!IsBlockSupported(block))
            {
                block.Velocity += new Vector2(0f, -Gravity * dt);
                block.Position += block.Velocity * dt;
                var bottom = block.Position.y - block.Size.y * 0.5f;
                if (bottom < 0f)
                {
                    block.Position = new Vector2(block.Position.x, block.Size.y * 0.5f);
                    // Landing damage is (|vy| - 5) × 0.11 but counts only above 0.2, so |vy| must
                    // exceed about 6.82; a landing at speed 10 deals 0.55.
                    if (Mathf.Abs(block.Velocity.y) > 6.5f)
                    {
                        var damage = (Mathf.Abs(block.Velocity.y) - 5f) * 0.11f;
                        if (damage > 0.2f) DamageBlock(block, damage);
                    }

                    // Keeps 12% of a fast landing speed as rebound and 60% of the sideways speed.
                    // A rebound under 1.1, such as the 0.96 from vy -8, is zeroed and the sideways
                    // speed is cut further to 35%.
                    block.Velocity = new Vector2(block.Velocity.x * 0.6f, Mathf.Abs(block.Velocity.y) > 2f ? -block.Velocity.y * 0.12f : 0f);
                    if (Mathf.Abs(block.Velocity.y) < 1.1f) block.Velocity = new Vector2(block.Velocity.x * 0.35f, 0f);
                }
            }

            // Runs for every live block, supported or not. If a block's centre is above another's
            // and its bottom lies inside the other's height, it is lifted onto the other's top and
            // its fall is stopped.
            for (var j = 0; j < _blocks.Count; j++)
            {
                if (i == j) continue;
                var other = _blocks[j];
                if (other.Destroyed) continue;

                var xOverlap = (block.Size.x + other.Size.x) * 0.5f - Mathf.Abs(block.Position.x - other.Position.x);
                if (xOverlap <= 0f) continue;

                var blockBottom = block.Position.y - block.Size.y * 0.5f;
                var otherTop = other.Position.y + other.Size.y * 0.5f;
                if (block.Position.y - other.Position.y <= 0f || blockBottom >= otherTop || blockBottom <= other.Position.y - other.Size.y * 0.5f)
                    continue;

                var impact = Mathf.Abs(block.Velocity.y);
                block.Position = new Vector2(block.Position.x, otherTop + block.Size.y * 0.5f);
                block.Velocity = new Vector2(block.Velocity.x * 0.72f, 0f);
                // Hard landings damage the block underneath: an impact of 12 deals min(1.4, 0.5) =
                // 0.5, and an impact of 8.5 or less deals nothing.
                if (impact > 8.5f) DamageBlock(other, Mathf.Min(1.4f, (impact - 7f) * 0.1f));
            }
        }
    }

    /// <summary>
    /// Besides the floor case, a block is supported by any other live block that overlaps it by
    /// more than 0.25 horizontally and whose top is within 0.58 of its bottom. A hit block moving
    /// faster than sqrt 0.35 is always unsupported, so it can fly off.
    /// </summary>
    private bool IsBlockSupported(ScrapshotBlock block)
    {
        // A block on the floor that is still moving keeps being simulated, so its speed is damped
        // by the floor instead of staying fast while it sits still.
        if (block.Position.y - block.Size.y * 0.5f <= 0.12f && block.Velocity.sqrMagnitude <= 0.35f) return true;
        if (block.WasHit && block.Velocity.sqrMagnitude > 0.35f) return false;

        var bottom = block.Position.y - block.Size.y * 0.5f;
        for (var i = 0; i < _blocks.Count; i++)
        {
            var other = _blocks[i];
            if (ReferenceEquals(other, block) || other.Destroyed) continue;
            var xOverlap = Mathf.Min(block.Position.x + block.Size.x * 0.5f, other.Position.x + other.Size.x * 0.5f) -
                           Mathf.Max(block.Position.x - block.Size.x * 0.5f, other.Position.x - other.Size.x * 0.5f);
            if (xOverlap <= 0.25f) continue;

            var surface = other.Position.y + other.Size.y * 0.5f;
            if (Mathf.Abs(bottom - surface) <= 0.58f) return true;
        }

        return false;
    }

    /// <summary>
    /// Only unsupported targets fall. On the floor they stop dead with no bounce or damage, keeping
    /// 35% of their sideways speed.
    /// </summary>
    private void SimulateTargets(float dt)
    {
        for (var i = 0; i < _targets.Count; i++)
        {
            var target = _targets[i];
            if (target.Destroyed || IsTargetSupported(target)) continue;

            target.Velocity += new Vector2(0f, -Gravity * dt);
            target.Position += target.Velocity * dt;
            if (target.Position.y - target.Size.y * 0.5f < 0f)
            {
                target.Position = new Vector2(target.Position.x, target.Size.y * 0.5f);
                target.Velocity = new Vector2(target.Velocity.x * 0.35f, 0f);
            }
        }
    }

    /// <summary>
    /// Looser than IsBlockSupported: it needs only 0.1 horizontal overlap and a 0.65 vertical gap,
    /// with no speed or hit checks, so a target stays put while any block lies close beneath it.
    /// </summary>
    private bool IsTargetSupported(ScrapshotTarget target)
    {
        if (target.Position.y - target.Size.y * 0.5f <= 0.12f) return true;
        var bottom = target.Position.y - target.Size.y * 0.5f;
        for (var i = 0; i < _blocks.Count; i++)
        {
            var block = _blocks[i];
            if (block.Destroyed) continue;
            var xOverlap = Mathf.Min(target.Position.x + target.Size.x * 0.5f, block.Position.x + block.Size.x * 0.5f) -
                           Mathf.Max(target.Position.x - target.Size.x * 0.5f, block.Position.x - block.Size.x * 0.5f);
            if (xOverlap <= 0.1f) continue;
            if (Mathf.Abs(bottom - (block.Position.y + block.Size.y * 0.5f)) <= 0.65f) return true;
        }

        return false;
    }

    /// <summary>
    /// Any block moving at speed 5 or more damages each live target it overlaps, by 2 for material
    /// 3 and 1 otherwise, again on every tick that the overlap and speed last.
    /// </summary>
    private void ResolveFallingBlockHits()
    {
        for (var b = 0; b < _blocks.Count; b++)
        {
            var block = _blocks[b];
            if (block.Destroyed || block.Velocity.sqrMagnitude < 25f) continue;
            for (var t = 0; t < _targets.Count; t++)
            {
                var target = _targets[t];
                if (!target.Destroyed && BoxesOverlap(block.Position, block.Size, target.Position, target.Size))
                    DamageTarget(target, block.Material == 3 ? 2 : 1);
            }
        }
    }

    /// <summary>
    /// Runs once per level. Stars come from unused ammo: at least 4 gives 3 stars, 2 or 3 gives 2,
    /// and anything less gives 1. Level 10 with 3 stars scores 50 + 120 + 105 = 275.
    /// </summary>
    private void CompleteLevel()
    {
        if (IsLevelCleared) return;
        IsLevelCleared = true;
        LevelStars = AmmoRemaining >= 4 ? 3 : AmmoRemaining >= 2 ? 2 : 1;
        var bonus = 50 + Level * 12 + LevelStars * 35;
        Score += bonus;
        _levelScore += bonus;
        if (Level >= CampaignLevels)
        {
            IsWon = true;
            IsGameOver = true;
        }
    }

    /// <summary>
    /// Every hit removes at least 0.1 health; the counters and score change only on the hit that
    /// takes health to zero or below.
    /// </summary>
    private void DamageTarget(ScrapshotTarget target, float damage)
    {
        if (target.Destroyed) return;
        target.Health -= Mathf.Max(0.1f, damage);
        if (target.Health > 0f) return;

        target.Destroyed = true;
        TargetsDestroyedThisLevel++;
        TotalTargetsDestroyed++;
        AddScore(target.IsBoss ? 180 : 100);
    }

    /// <summary>
    /// Zero or negative damage is ignored, unlike DamageTarget's minimum of 0.1.
    /// </summary>
    private void DamageBlock(ScrapshotBlock block, float damage)
    {
        if (block.Destroyed || damage <= 0f) return;
        block.Health -= damage;
        if (block.Health > 0f) return;
        block.Destroyed = true;
        AddScore(block.Material == 3 ? 24 : (block.Material == 1 ? 20 : 15));
    }

    /// <summary>
    /// Scales direct-hit damage by block material and projectile type, with the default arm
    /// covering any other type. A default projectile on material 0 deals 1.35 × 1.35 ≈ 1.82.
    /// </summary>
    private static float MaterialDamageMultiplier(int material, int projectileType)
    {
        if (projectileType == ScrapshotProjectile.Shock)
            return material == 3 ? 1.45f : material == 2 ? 1.85f : 0.55f;
        if (projectileType == ScrapshotProjectile.Boom)
            return material == 3 ? 1.25f : material == 1 ? 1.4f : 1f;
        if (projectileType == ScrapshotProjectile.Splitter)
            return material == 2 ? 1.45f : 0.82f;
        return material == 3 ? 0.72f : material == 0 ? 1.35f : (material == 1 ? 0.82f : 1.1f);
    }

    /// <summary>
    /// Damages and pushes everything within 8.5 of the centre, measured to the nearest point of
    /// each box and falling off linearly with distance. Targets take 0.35 to 1.5. Blocks take 0.25
    /// to 1.0, scaled by 1.65 for material 2, 1.25 for 3 and 0.42 otherwise, and are pushed away
    /// from the centre by up to 3.3.
    /// </summary>
    private void ShockPulse(Vector2 center)
    {
        for (var i = 0; i < _targets.Count; i++)
        {
            var target = _targets[i];
            if (target.Destroyed) continue;
            var closest = new Vector2(
                Mathf.Clamp(center.x, target.Position.x - target.Size.x * 0.5f, target.Position.x + target.Size.x * 0.5f),
                Mathf.Clamp(center.y, target.Position.y - target.Size.y * 0.5f, target.Position.y + target.Size.y * 0.5f));
            var distance = Vector2.Distance(center, closest);
            if (distance > 8.5f) continue;
            DamageTarget(target, 0.35f + 1.15f * (1f - distance / 8.5f));
        }

        for (var i = 0; i < _blocks.Count; i++)
        {
            var block = _blocks[i];
            if (block.Destroyed) continue;
            var closest = new Vector2(
                Mathf.Clamp(center.x, block.Position.x - block.Size.x * 0.5f, block.Position.x + block.Size.x * 0.5f),
                Mathf.Clamp(center.y, block.Position.y - block.Size.y * 0.5f, block.Position.y + block.Size.y * 0.5f));
            var fromShock = block.Position - center;
            var distance = Vector2.Distance(center, closest);
            if (distance > 8.5f) continue;
            var proximity = 1f - distance / 8.5f;
            var materialFactor = block.Material == 2 ? 1.65f : (block.Material == 3 ? 1.25f : 0.42f);
            DamageBlock(block, (0.25f + proximity * 0.75f) * materialFactor);
            block.WasHit = true;
            block.Velocity += (fromShock.sqrMagnitude > 0.01f ? fromShock.normalized : Vector2.up) * (3.3f * proximity);
        }
    }

    /// <summary>
    /// Blocks measure distance to their nearest edge, but targets measure it to their centre, so a
    /// target partly inside the blast may be out of range. A Boom blast reaches 10.5 and deals 2.55
    /// × (0.45 + proximity) to blocks, from about 1.15 at the edge to 3.70 at the centre.
    /// </summary>
    private void Explode(Vector2 center, int type)
    {
        var sphere = type == ScrapshotProjectile.Boom ? 10.5f : 7.5f;
        var baseDamage = type == ScrapshotProjectile.Boom ? 2.55f : 1.2f;
        var force = type == ScrapshotProjectile.Boom ? 18f : 10f;
        for (var i = 0; i < _blocks.Count; i++)
        {
            var block = _blocks[i];
            if (block.Destroyed) continue;
            var closest = new Vector2(
                Mathf.Clamp(center.x, block.Position.x - block.Size.x * 0.5f, block.Position.x + block.Size.x * 0.5f),
                Mathf.Clamp(center.y, block.Position.y - block.Size.y * 0.5f, block.Position.y + block.Size.y * 0.5f));
            var direction = block.Position - center;
            var distance = Vector2.Distance(center, closest);
            if (distance > sphere) continue;
            var proximity = 1f - distance / sphere;
            DamageBlock(block, baseDamage * (0.45f + proximity));
            block.WasHit = true;
            // Pushes outward by force × proximity plus an extra 18% upward, and straight up when
            // the block centre coincides with the blast.
            block.Velocity += (direction.sqrMagnitude > 0.01f ? direction.normalized : Vector2.up) * (force * proximity) + Vector2.up * (force * 0.18f * proximity);
        }

        for (var i = 0; i < _targets.Count; i++)
        {
            var target = _targets[i];
            if (target.Destroyed) continue;
            var distance = Vector2.Distance(center, target.Position);
            if (distance <= sphere)
                DamageTarget(target, baseDamage * (0.55f + 0.65f * (1f - distance / sphere)));
        }
    }

    /// <summary>
    /// Keeps Score and _levelScore in step, so RetryLevel can take back exactly what this level
    /// added.
    /// </summary>
    private void AddScore(int points)
    {
        Score += points;
        _levelScore += points;
    }

    /// <summary>
    /// Clamps the circle centre into the box to find the nearest point; a centre inside the box
    /// gives distance zero and always hits.
    /// </summary>
    private static bool CircleHitsBox(Vector2 circle, float radius, Vector2 box, Vector2 size)
    {
        var closest = new Vector2(
            Mathf.Clamp(circle.x, box.x - size.x * 0.5f, box.x + size.x * 0.5f),
            Mathf.Clamp(circle.y, box.y - size.y * 0.5f, box.y + size.y * 0.5f));
        return (circle - closest).sqrMagnitude <= radius * radius;
    }

    /// <summary>
    /// Uses strict comparisons, so boxes that only touch at an edge do not overlap.
    /// </summary>
    private static bool BoxesOverlap(Vector2 a, Vector2 aSize, Vector2 b, Vector2 bSize)
        => Mathf.Abs(a.x - b.x) < (aSize.x + bSize.x) * 0.5f && Mathf.Abs(a.y - b.y) < (aSize.y + bSize.y) * 0.5f;

    /// <summary>
    /// Collision radius per type; the default arm covers any other type.
    /// </summary>
    private static float ProjectileRadius(int type) => type switch
    {
        ScrapshotProjectile.Boom => 1.2f,
        ScrapshotProjectile.Splitter => 0.7f,
        ScrapshotProjectile.Shock => 0.95f,
        _ => 0.82f
    };

    private static float ProjectileDamage(int type) => type switch
    {
        ScrapshotProjectile.Shock => 1f,
        ScrapshotProjectile.Boom => 2.55f,
        ScrapshotProjectile.Splitter => 0.86f,
        _ => 1.35f
    };

    private static float ProjectileForce(int type) => type switch
    {
        ScrapshotProjectile.Shock => 8f,
        ScrapshotProjectile.Boom => 14f,
        ScrapshotProjectile.Splitter => 6.5f,
        _ => 7.8f
    };

    /// <summary>
    /// Rotates counterclockwise by an angle in radians.
    /// </summary>
    private static Vector2 Rotate(Vector2 vector, float angle)
    {
        var sin = Mathf.Sin(angle);
        var cos = Mathf.Cos(angle);
        return new Vector2(vector.x * cos - vector.y * sin, vector.x * sin + vector.y * cos);
    }

    /// <summary>
    /// Display helpers; each default arm covers every value not listed.
    /// </summary>
    public static string ProjectileName(int type) => type switch
    {
        ScrapshotProjectile.Shock => "Shock Orb",
        ScrapshotProjectile.Boom => "Boom Canister",
        ScrapshotProjectile.Splitter => "Splitter",
        _ => "Scrap Ball"
    };

    public static string MaterialGlyph(int material) => material switch
    {
        1 => "S",
        2 => "G",
        3 => "M",
        _ => "W"
    };

    public static Color ProjectileColor(int type) => type switch
    {
        ScrapshotProjectile.Shock => new Color(0.20f, 0.88f, 1f, 1f),
        ScrapshotProjectile.Boom => new Color(1f, 0.36f, 0.16f, 1f),
        ScrapshotProjectile.Splitter => new Color(0.72f, 0.50f, 1f, 1f),
        _ => new Color(0.97f, 0.82f, 0.34f, 1f)
    };
}
