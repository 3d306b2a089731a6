/*
 * Client-side tile map lookups. Tiles is a grid of tile ids indexed [row][column]. Together with
 * TileSize it is handed to JNSSTileTool to turn a position into a tile id or into its
 * neighbourhood of up to 3 by 3 ids. TileShow keeps each tile id at most once.
 */
using System.Collections.Generic;
using MelveRel.Math;

namespace MelveRel.Sync.State.Tile
{
    public abstract class JNSSTileClientService : JNSStateClientService
    {
        protected abstract int[][] Tiles { get; }
        protected abstract int TileSize { get; }

        protected List<int> TileShow = new List<int>();

        public int GetTileIndex(LVector3 pos)
        {
            return JNSSTileTool.GetTileIndex(Tiles,TileSize, pos);
        }


        public List<int> GetTileGridIndex(LVector3 pos)
        {
            return JNSSTileTool.GetTileGridIndex(Tiles,TileSize, pos);
        }

        public void AddTileShow(int index)
        {
            if (TileShow.Contains(index) == false)
            {
                TileShow.Add(index);
            }
        }

        public void RemoveTileShow(int index)
        {
            if (TileShow.Contains(index))
            {
                TileShow.Remove(index);
            }
        }
    }
}
