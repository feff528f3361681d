/*
 * One falling coin or obstacle in a lane; Resolved marks it as already judged against the player.
 */
namespace Zenmeren.REPOArcade
{
    internal sealed class TurboRunObject
    {
        public int Lane;
        public float Y;
        public bool IsCoin;
        public bool Resolved;

        public TurboRunObject(int lane, float y, bool isCoin)
        {
            Lane = lane;
            Y = y;
            IsCoin = isCoin;
        }
    }
}
