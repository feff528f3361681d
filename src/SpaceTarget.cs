/*
 * One falling enemy: its position, fall speed, remaining hit points and whether it is a boss.
 */
namespace Zenmeren.REPOArcade;

internal sealed class SpaceTarget
{
    public float X;
    public float Y;
    public float Speed;
    public int Health;
    public bool IsBoss;

    public SpaceTarget(float x, float y, float speed, bool isBoss, int health)
    {
        X = x;
        Y = y;
        Speed = speed;
        IsBoss = isBoss;
        Health = health;
    }
}
