/*
 * Tile server service that owns one tile of the Tiles grid, learns which one from FetchTileId, and
 * uses that tile's bounds to decide which entities it hosts. Startup is asynchronous, so the
 * service only starts stepping once the id is known and the bounds are set. It also gives each
 * server its own entity id range through RandomSize and registers itself with the gizmo debugger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using MelveRel.Math;
using MelveRel.Sync.Debuger;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Frame.Service;
using MelveRel.Sync.State.Tile.Entity;
using UnityEngine;

namespace MelveRel.Sync.State.Tile
{
    public abstract partial class JNSSTileServerService: JNSStateServerService
    {
        protected abstract int[][] Tiles { get; }
        protected abstract int TileSize { get; }
        protected abstract UniTask<int> FetchTileId();
        public abstract TileMasterSlaveEnum MSRole { get;  }

        public int RandomSize { get;  protected set; } = 1;
        public int TID { get; private set; }
        public LVector2 MinContains { get; private set; }
        public LVector2 MaxContains { get; private set; }

        
        public override void Initialize()
        {
            JNTileServerDebuger.Instance.Add(this);
            // OnInit is not awaited, so Initialize returns at once. base.Initialize, which marks
            // the service started, runs only after FetchTileId completes. If the fetch fails, the
            // error is logged and the service never starts.
            OnInit();
        }

        protected virtual async Task OnInit()
        {
            try
            {
                TID = await FetchTileId();
                UpdateContains();
                base.Initialize();
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
                throw;
            }
        }
        
        

        public sealed override JNContexts CreateContexts()
        {
            return CreateTileContexts();
        }

        public sealed override JNRandomSystem CreateRandom()
        {
            var random = base.CreateRandom();
            // Ranges hold 100000000000 ids per RandomSize value. With 1, ids run from 100000000000
            // to 199999999999, and with 2 they start at 200000000000, so servers with different
            // RandomSize values start in different ranges.
            random.SetIdValue(100000000000*(ulong) RandomSize,100000000000*((ulong) RandomSize+1)-1);
            return random;
        }

        protected virtual JNTileContexts CreateTileContexts()
        {
            return new JNTileContexts();
        }

        

        public void UpdateContains()
        {
            // If TID is not in the grid, the bounds stay at default values. This includes a TID of
            // 0, which GetTileIDXY never matches.
            MinContains = default;
            MaxContains = default;
            try
            {
                var (maxContains,minContains)= GetTileContains(TID);
                MinContains = minContains;
                MaxContains = maxContains;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public int GetTileIndex(LVector3 pos)
        {
            return JNSSTileTool.GetTileIndex(Tiles,TileSize, pos);
        }

        public bool IsContains(LVector3 position)
        {
            return IsContains(position, MaxContains, MinContains);
        }

        public  (LVector2, LVector2) GetTileContains(int index)
        {
           return JNSSTileTool.GetTileContains(Tiles,TileSize, index);
        }
        

        public  List<int> GetTileGridIndex(int index)
        {
           return JNSSTileTool.GetTileGridIndex(Tiles, TileSize, index);
        }
        
        public virtual int[] GetLinkTiles()
        {
            return Array.Empty<int>();
        }

        public bool IsMaster => MSRole == TileMasterSlaveEnum.Master;
        public bool IsSlave => MSRole == TileMasterSlaveEnum.Slave;
    }
}
