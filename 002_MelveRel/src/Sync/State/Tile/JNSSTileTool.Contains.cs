using MelveRel.Math;

namespace MelveRel.Sync.State.Tile
{
    public partial class JNSSTileTool
    {
        /// <summary>
        /// Tiles lie on the XZ plane from the origin: column = floor(x / TileSize), row =
        /// floor(z / TileSize). Returns (column, row).
        /// </summary>
        public static (int, int) GetXYIndex(int[][] Tiles, int TileSize, LVector3 pos)
        {
            var size = TileSize * LFloat.Precision;
            return ((int)FloorDiv(pos.x.rawValue, size), (int)FloorDiv(pos.z.rawValue, size));
        }

        /// <summary>
        /// Bounds of the tile holding index as (max, min), each an LVector2 of (x, z).
        /// </summary>
        public static (LVector2, LVector2) GetTileContains(int[][] Tiles, int TileSize, int index)
        {
            var (x, y) = GetTileIDXY(Tiles, index);
            var min = new LVector2(x * TileSize, y * TileSize);
            var max = new LVector2((x + 1) * TileSize, (y + 1) * TileSize);
            return (max, min);
        }

        private static long FloorDiv(long value, long divisor)
        {
            var quotient = value / divisor;
            return value % divisor != 0 && value < 0 ? quotient - 1 : quotient;
        }
    }
}
