/*
 * Static grid helpers over Tiles, a jagged array of tile ids read as Tiles[y][x].
 */
using System;
using System.Collections.Generic;
using MelveRel.Math;

namespace MelveRel.Sync.State.Tile
{
    public partial class JNSSTileTool
    {
        public static bool IsTileIndex(int[][] Tiles,(int,int) xTuple)
        {
            // Width comes from the first row, so every row is expected to be that long.
            return xTuple.Item1 >= 0&& xTuple.Item2 >= 0 && xTuple.Item2< Tiles.Length && xTuple.Item1 <Tiles[0].Length;
        }

        public static (int,int) GetTileIDXY(int[][] Tiles, int index)
        {
            for (var i = 0; i < Tiles.Length; i++)
            {
                for (var j = 0; j < Tiles[i].Length; j++)
                {
                    // Cells holding 0 never match, and the first match in row-major order wins,
                    // returned as (column, row).
                    if (Tiles[i][j] != 0 && Tiles[i][j] == index)
                    {
                        return (j,i);
                    }
                }
            }

            throw new Exception();
        }
        public static List<int> GetTileGridIndex(int[][] Tiles, int TileSize, (int,int) xTuple)
        {
            var list=new List<int>();
            // Collects the 3 by 3 block around the cell, centre included, skipping cells off the
            // grid. On a grid of at least 3 by 3, an interior cell gives 9 ids, an edge cell 6 and
            // a corner cell such as (0, 0) 4. Cells holding 0 are kept.
            for (var i = -1; i <= 1; i++)
            {
                for (var j = -1; j <= 1; j++)
                {
                    var x = xTuple.Item1 + i;
                    var y = xTuple.Item2 + j;
                    if (IsTileIndex(Tiles,(x,y)))
                    {
                        list.Add(Tiles[y][x]);
                    }
                }
            }

            return list;
        }
        
        public static  List<int> GetTileGridIndex(int[][] Tiles, int TileSize,int index)
        {
            return GetTileGridIndex(Tiles,TileSize,GetTileIDXY(Tiles,index));
        }

        public static List<int> GetTileGridIndex(int[][] Tiles, int TileSize, LVector3 pos)
        {
            return GetTileGridIndex(Tiles, TileSize, GetXYIndex(Tiles,TileSize,pos));
        }
        
        public static int GetTileIndex(int[][] Tiles, int TileSize,LVector3 pos)
        {
            var (x,y)=GetXYIndex(Tiles, TileSize, pos);
            return Tiles[y][x];
        }
    }
}
