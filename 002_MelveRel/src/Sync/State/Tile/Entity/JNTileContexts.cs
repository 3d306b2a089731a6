/*
 * Default context group of the tile server service, adding nothing to JNContexts.
 */
using MelveRel.Sync.Entity;

namespace MelveRel.Sync.State.Tile.Entity
{
    public class JNTileContexts : JNContexts
    {
    }
}
