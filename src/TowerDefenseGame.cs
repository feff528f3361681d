/*
 * Runs a grid tower-defense round in which enemies walk a fixed list of cells, towers on other
 * cells shoot them, and money, lives and score are tallied. StartRun resets all state and calls
 * BeginWave, and after that Tick must be called each frame because it drives everything. Each Tick
 * spawns the wave's enemies on a timer and advances them by fractional path progress. Each ready
 * tower then hits the furthest-along enemy in range, and dead enemies are removed and paid for.
 * Once a wave has spawned and been cleared, a countdown pays a bonus and starts the next wave, or
 * ends the run as won after WaveLimit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmeren.REPOArcade
{
    internal sealed class TowerDefenseGame
    {
        public const int GridWidth = 10;
        public const int GridHeight = 7;
        /// <summary>
        /// Cells in walk order, so an enemy's Progress indexes this list: 0 is the entry cell and
        /// Count - 1 (14) is the exit where it leaks.
        /// </summary>
        private readonly List<Vector2> _path = new List<Vector2> { new Vector2(0, 2), new Vector2(1, 2), new Vector2(2, 2), new Vector2(3, 2), new Vector2(3, 1), new Vector2(4, 1), new Vector2(5, 1), new Vector2(6, 1), new Vector2(6, 2), new Vector2(6, 3), new Vector2(7, 3), new Vector2(8, 3), new Vector2(8, 4), new Vector2(8, 5), new Vector2(9, 5) };
        private readonly List<TowerDefenseEnemy> _enemies = new List<TowerDefenseEnemy>();
        private readonly List<TowerDefenseTower> _towers = new List<TowerDefenseTower>();
        private float _spawnTimer;
        /// <summary>
        /// A negative value means no between-wave countdown is running, and Tick tests for &gt;= 0
        /// to detect the pause.
        /// </summary>
        private float _betweenWaveTimer = -1f;
        private int _spawnedThisWave;
        private int _waveEnemyCount;
        public int Wave { get; private set; }
        public int WaveLimit { get; private set; }
        public int HighestWave { get; private set; }
        public int Lives { get; private set; }
        public int Money { get; private set; }
        public int Score { get; private set; }
        public int EnemiesDefeated { get; private set; }
        public int BossesDefeated { get; private set; }
        public int Leaks { get; private set; }
        public bool IsGameOver { get; private set; }
        public bool IsWon { get; private set; }
        public IList<TowerDefenseEnemy> Enemies { get { return _enemies; } }
        public IList<TowerDefenseTower> Towers { get { return _towers; } }
        public TowerDefenseGame() { StartRun(12); }

        public void StartRun(int waveLimit)
        {
            // Wave limits are clamped to 1..15, so StartRun(0) plays one wave and StartRun(20)
            // plays 15.
            WaveLimit = Mathf.Clamp(waveLimit, 1, 15); Wave = 1; HighestWave = 1; Lives = 15; Money = 150; Score = 0; EnemiesDefeated = 0; BossesDefeated = 0; Leaks = 0; IsGameOver = false; IsWon = false; _enemies.Clear(); _towers.Clear(); BeginWave();
        }

        private void BeginWave()
        {
            // Wave n spawns 6 + n enemies, and the first appears 0.25 s after the wave begins.
            _spawnedThisWave = 0; _waveEnemyCount = 6 + Wave; _spawnTimer = 0.25f; _betweenWaveTimer = -1f; HighestWave = Math.Max(HighestWave, Wave);
        }

        public bool IsPathCell(int x, int y)
        {
            for (int i = 0; i < _path.Count; i++) if ((int)_path[i].x == x && (int)_path[i].y == y) return true;
            return false;
        }

        public TowerDefenseTower GetTowerAt(int x, int y)
        {
            for (int i = 0; i < _towers.Count; i++) if (_towers[i].X == x && _towers[i].Y == y) return _towers[i];
            return null;
        }

        public bool TryPlaceTower(int x, int y, int type)
        {
            // Off-grid cells, types outside 0..3, path cells and occupied cells are rejected
            // before money is checked or spent.
            if (IsGameOver || x < 0 || x >= GridWidth || y < 0 || y >= GridHeight || type < 0 || type > 3 || IsPathCell(x, y) || GetTowerAt(x, y) != null) return false;
            int cost = TowerCost(type); if (Money < cost) return false; Money -= cost; _towers.Add(new TowerDefenseTower(x, y, type)); return true;
        }

        public bool TryUpgradeTower(int x, int y)
        {
            // A level-2 tower costs 35 + 2 * 25 = 85 to upgrade, and level 5 is the cap.
            if (IsGameOver) return false; TowerDefenseTower tower = GetTowerAt(x, y); if (tower == null || tower.Level >= 5) return false; int cost = 35 + tower.Level * 25; if (Money < cost) return false; Money -= cost; tower.Level++; return true;
        }

        public Vector2 GetEnemyGridPosition(float progress)
        {
            // Progress 3.4 moves 40% from (3,2) toward (3,1), giving (3, 1.6). Progress at or past
            // the last index returns the exit cell, and negative progress returns the first cell.
            if (_path.Count == 0) return Vector2.zero; int i = Mathf.Clamp(Mathf.FloorToInt(progress), 0, _path.Count - 1); if (i >= _path.Count - 1) return _path[_path.Count - 1]; return Vector2.Lerp(_path[i], _path[i + 1], Mathf.Clamp01(progress - i));
        }

        private static int TowerCost(int type) { switch (type) { case 1: return 55; case 2: return 80; case 3: return 65; default: return 35; } }
        public static string TowerName(int type) { switch (type) { case 1: return "Splash"; case 2: return "Sniper"; case 3: return "Slow"; default: return "Rapid"; } }
        public static string TowerShortName(int type) { switch (type) { case 1: return "S"; case 2: return "N"; case 3: return "L"; default: return "R"; } }
        /// <summary>
        /// Base range by type is Rapid 2.2, Splash 2, Sniper 4.8 and Slow 3, plus 0.35 per level
        /// above 1, so a level-3 Sniper reaches 5.5.
        /// </summary>
        private float TowerRange(TowerDefenseTower tower) { return (tower.Type == 2 ? 4.8f : (tower.Type == 3 ? 3f : (tower.Type == 1 ? 2f : 2.2f))) + (tower.Level - 1) * 0.35f; }
        /// <summary>
        /// A level-5 Rapid computes 0.30 / 1.88 ≈ 0.16, which is then raised to the 0.18 floor.
        /// </summary>
        private float TowerCooldown(TowerDefenseTower tower) { float baseTime = tower.Type == 0 ? 0.30f : (tower.Type == 1 ? 0.90f : (tower.Type == 2 ? 1.35f : 0.70f)); return Mathf.Max(0.18f, baseTime / (1f + (tower.Level - 1) * 0.22f)); }
        /// <summary>
        /// A Sniper gains 2 damage per level and other types gain 1, so a level-3 Sniper deals 8
        /// and a level-3 Rapid deals 3.
        /// </summary>
        private int TowerDamage(TowerDefenseTower tower) { return (tower.Type == 2 ? 4 : (tower.Type == 1 ? 2 : 1)) + (tower.Level - 1) * (tower.Type == 2 ? 2 : 1); }

        public void Tick(float delta)
        {
            // Delta is capped at 0.05 s so that a long frame moves enemies and timers by at most
            // that step.
            if (IsGameOver) return; float dt = Mathf.Clamp(delta, 0f, 0.05f);
            // While the countdown runs, nothing else updates. When it expires after the final
            // wave, the run is won with a larger payout. Otherwise wave n pays 18 + 4n money and
            // 8n score, and the next wave begins.
            if (_betweenWaveTimer >= 0f) { _betweenWaveTimer -= dt; if (_betweenWaveTimer <= 0f) { if (Wave >= WaveLimit) { IsWon = true; IsGameOver = true; HighestWave = Math.Max(HighestWave, Wave); Money += 25 + Wave * 5; Score += 100 + Wave * 25; return; } Money += 18 + Wave * 4; Score += Wave * 8; Wave++; BeginWave(); } return; }
            // On waves that are multiples of 5, the last spawn is a boss. Other spawns use
            // (spawned + Wave) % 6, where slot 1 is fast and slot 4 is armored, so in wave 3 spawn
            // 1 is armored and spawn 4 is fast. The interval shrinks by 0.028 s per wave.
            if (_spawnedThisWave < _waveEnemyCount) { _spawnTimer -= dt; if (_spawnTimer <= 0f) { bool boss = Wave % 5 == 0 && _spawnedThisWave == _waveEnemyCount - 1; int specialSlot = (_spawnedThisWave + Wave) % 6; bool fast = !boss && specialSlot == 1; bool armored = !boss && specialSlot == 4; int health = boss ? 22 + Wave * 4 : (armored ? 5 + Wave * 2 : (fast ? 2 + Wave / 2 : 3 + Wave)); float speed = boss ? 0.38f : (armored ? 0.43f + Wave * 0.012f : (fast ? 1.05f + Wave * 0.03f : 0.66f + Wave * 0.025f)); _enemies.Add(new TowerDefenseEnemy(0f, health, boss, speed, armored, fast)); _spawnedThisWave++; _spawnTimer = Mathf.Max(0.27f, 0.78f - Wave * 0.028f); } }
            // The loop runs backward so that RemoveAt does not skip an enemy. Slowed enemies move
            // at 48% speed, and reaching the last index costs a life.
            for (int i = _enemies.Count - 1; i >= 0; i--) { TowerDefenseEnemy enemy = _enemies[i]; enemy.SlowTimer = Mathf.Max(0f, enemy.SlowTimer - dt); float speed = enemy.BaseSpeed * (enemy.SlowTimer > 0f ? 0.48f : 1f); enemy.Progress += speed * dt; if (enemy.Progress >= _path.Count - 1) { _enemies.RemoveAt(i); Lives--; Leaks++; if (Lives <= 0) { Lives = 0; IsGameOver = true; IsWon = false; } } }
            // Returning here stops towers firing in a tick where leaks ended the run.
            if (IsGameOver) return;
            for (int i = 0; i < _towers.Count; i++)
            {
                // Cooldown keeps falling while the tower is idle, so it fires as soon as a target
                // enters range.
                TowerDefenseTower tower = _towers[i]; tower.Cooldown -= dt; if (tower.Cooldown > 0f) continue;
                TowerDefenseEnemy target = null; float best = -1f; Vector2 origin = new Vector2(tower.X, tower.Y);
                // Picks the in-range enemy with the highest Progress, which is the one nearest the
                // exit. Enemies already at zero health are skipped.
                for (int j = 0; j < _enemies.Count; j++) { TowerDefenseEnemy enemy = _enemies[j]; if (enemy.Health <= 0) continue; Vector2 enemyPos = GetEnemyGridPosition(enemy.Progress); if (Vector2.Distance(origin, enemyPos) <= TowerRange(tower) && enemy.Progress > best) { target = enemy; best = enemy.Progress; } }
                // Cooldown resets only when a shot is fired, and a level-5 Rapid deals 2 extra
                // damage to fast enemies.
                if (target == null) continue; tower.Cooldown = TowerCooldown(tower); int damage = TowerDamage(tower); if (tower.Type == 0 && tower.Level >= 5 && target.IsFast) damage += 2; target.TakeDamage(damage, tower.Type);
                // Splash measures distance along the path rather than on the grid: a level-1
                // Splash hits enemies within 0.48 progress of the target for max(1, 2 / 2) = 1
                // damage.
                if (tower.Type == 1) { float splashRadius = 0.48f + (tower.Level - 1) * 0.10f; if (tower.Level >= 5) splashRadius += 0.18f; for (int j = 0; j < _enemies.Count; j++) { TowerDefenseEnemy other = _enemies[j]; if (other == target) continue; if (Mathf.Abs(other.Progress - target.Progress) <= splashRadius) other.TakeDamage(Math.Max(1, TowerDamage(tower) / 2), tower.Type); } }
                // Slow can extend but never shorten an existing slow, lasting 1.15 s at level 1
                // and 2.8 s at level 5.
                if (tower.Type == 3) { float slowDuration = 1.15f + (tower.Level - 1) * 0.25f + (tower.Level >= 5 ? 0.65f : 0f); target.SlowTimer = Mathf.Max(target.SlowTimer, slowDuration); }
            }
            for (int i = _enemies.Count - 1; i >= 0; i--)
            {
                // Runs after all towers fire so that each kill is paid once. Bosses give 34 money
                // and 75 score, armored 10 and 18, fast 5 and 14, and others 6 and 12.
                TowerDefenseEnemy enemy = _enemies[i]; if (enemy.Health > 0) continue; _enemies.RemoveAt(i); EnemiesDefeated++; int reward = enemy.IsBoss ? 34 : (enemy.IsArmored ? 10 : (enemy.IsFast ? 5 : 6)); Money += reward; Score += enemy.IsBoss ? 75 : (enemy.IsArmored ? 18 : (enemy.IsFast ? 14 : 12)); if (enemy.IsBoss) BossesDefeated++;
            }
            // The pause starts only when the whole wave has spawned, no enemies remain and no
            // countdown is already running.
            HighestWave = Math.Max(HighestWave, Wave); if (_spawnedThisWave >= _waveEnemyCount && _enemies.Count == 0 && _betweenWaveTimer < 0f) _betweenWaveTimer = 1.35f;
        }
    }
}
