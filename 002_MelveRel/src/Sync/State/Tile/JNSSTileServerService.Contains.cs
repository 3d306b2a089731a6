using MelveRel.Math;

namespace MelveRel.Sync.State.Tile
{
    public abstract partial class JNSSTileServerService
    {
        /// <summary>
        /// min &lt;= position &lt; max on x and on z (the bounds' y).
        /// </summary>
        public bool IsContains(LVector3 position, LVector2 max, LVector2 min)
        {
            return min.x <= position.x && position.x < max.x && min.y <= position.z && position.z < max.y;
        }
    }
}
