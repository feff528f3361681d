/*
 * One shot: its position and a signed vertical speed, where negative moves up.
 */
namespace Zenmeren.REPOArcade;

internal sealed class SpaceProjectile
{
    public float X;
    public float Y;
    public float Speed;

    public SpaceProjectile(float x, float y, float speed)
    {
        X = x;
        Y = y;
        Speed = speed;
    }
}
