/*
 * One placed tower: its grid cell, type, fire cooldown and a level starting at 1.
 */
namespace Zenmeren.REPOArcade;

internal sealed class TowerDefenseTower
{
    public int X;
    public int Y;
    public int Type;
    public float Cooldown;
    public int Level = 1;

    public TowerDefenseTower(int x, int y, int type)
    {
        X = x;
        Y = y;
        Type = type;
    }
}
