/*
 * Context for tile entities that only simulates the entities this server hosts. Each update first
 * refreshes every entity's host state and then updates only the hosts. Entities mirrored from
 * elsewhere are created with TileSyncCreate, keep their given id and start as non-hosts.
 */
using System.Collections.Generic;
using MelveRel.Sync.Entity;
using MelveRel.Sync.Frame.Entity;
using UnityEngine;

namespace MelveRel.Sync.State.Tile.Entity
{
    public class JNTileContext<T> : JNContext<T>  where T : JNTileEntity,new(){
        
        private JNSSTileServerService SyncTile =>Sync as JNSSTileServerService;
        
        public override void OnSyncUpdate(int dt)
        {
            foreach (var entity in GetEntities())
            {
                entity.HostUpdate();
                if (entity.IsHost)
                {
                    entity.OnSyncUpdate(dt);
                }
            }
        }

        public override T CreateEntity()
        {
            var entity = NewEntity();
            BindInitialize(entity);
            // Locally created entities are always marked self-created, which keeps them hostable
            // on a slave server.
            entity.IsHost = true;
            entity.IsSelfCreate = true;
            BindComponent(entity);
            BindLifeCycle(entity);
            return entity;
        }

        //同步实体对象
        public T TileSyncCreate(ulong id)
        {
            // A duplicate id is rejected with a log and null, so an existing entry is never
            // overwritten.
            if (Entities.ContainsKey(id))
            {
                Debug.Log("重复Id实体创建");
                return null;
            }
            
            var entity = NewEntity();
            // OnInit is called directly, skipping BindInitialize. IsHost is cleared after it
            // because JNTileEntity.OnInit may set it.
            entity.OnInit(this,id);
            entity.IsHost = false;
            entity.IsSelfCreate = false;
            BindComponent(entity);
            BindLifeCycle(entity);
            return entity;
        }

        public T[] GetHostEntities()
        {
            var list = new List<T>();
            foreach (var entity in GetEntities())
            {
                if (entity.IsHost)
                {
                    list.Add(entity);
                }
            }
            
            return list.ToArray();
        }

        protected override T BindInitialize(T entity)
        {
            entity.IsHost = true;
            return base.BindInitialize(entity);
        }
    }
}
