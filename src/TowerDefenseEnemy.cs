/*
 * Holds one enemy's path progress, health, speed and traits; bosses are always armored, and
 * TakeDamage applies the armor rule.
 */
using System;

namespace Zenmeren.REPOArcade;

internal sealed class TowerDefenseEnemy
{
    public float Progress;
    public int Health;
    public int MaxHealth;
    public bool IsBoss;
    public bool IsArmored;
    public bool IsFast;
    public float SlowTimer;
    public float BaseSpeed;

    public TowerDefenseEnemy(float progress, int health, bool boss, float speed, bool armored = false, bool fast = false)
    {
        Progress = progress;
        Health = health;
        MaxHealth = health;
        IsBoss = boss;
        IsArmored = armored || boss;
        IsFast = fast;
        BaseSpeed = speed;
    }

    public void TakeDamage(int amount, int towerType)
    {
        var damage = Math.Max(1, amount);
        // Damage is at least 1; armor takes one off except against tower type 2, never below 1, so
        // a hit of 3 becomes 2 and a hit of 1 stays 1.
        if (IsArmored && towerType != 2)
            damage = Math.Max(1, damage - 1);

        Health -= damage;
    }
}
