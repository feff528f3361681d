/*
 * Pairs a rectangle with an integer kind; both are public, mutable fields.
 */
using UnityEngine;

namespace Zenmeren.REPOArcade;

internal sealed class ScrapPuttObstacle
{
    public Rect Bounds;
    public int Type;

    public ScrapPuttObstacle(Rect bounds, int type)
    {
        Bounds = bounds;
        Type = type;
    }
}
