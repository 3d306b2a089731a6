/*
 * Draws editor gizmos for tile server services. Each registered service that has started gets its
 * own tile bounds outlined in red, and every tile returned by its GetLinkTiles is outlined in
 * cyan. Services register themselves through Add from their Initialize and are held in a plain
 * list, which OnDrawGizmos walks each time Unity draws gizmos.
 */
using System.Collections.Generic;
using MelveRel.Runtime.Util;
using MelveRel.Sync.State.Tile;
using UnityEngine;
namespace MelveRel.Sync.Debuger
{
    public class JNTileServerDebuger : SingletonScene<JNTileServerDebuger>
    {
        private List<JNSSTileServerService> _services=new List<JNSSTileServerService>();

        public void Add(JNSSTileServerService service)
        {
            _services.Add(service);
        }

        public void Remove(JNSSTileServerService service)
        {
            _services.Remove(service);
        }
        
        private void OnDrawGizmos()
        {
            _services.ForEach(DebugService);
        }
        
        private void DebugService(JNSSTileServerService service)
        {
            if(!service.IsStart)
                return;
            DrawContains(service.MaxContains,service.MinContains,Color.red);
            
            var tiles=service.GetLinkTiles();
            foreach (var i in tiles)
            {
                var (maxContains,minContains)=service.GetTileContains(i);
                DrawContains(maxContains,minContains,Color.cyan);
            }
        }
        
        /// <summary>
        /// Outlines the axis-aligned rectangle between the two corners on the ground plane at y =
        /// 0, mapping the 2D y coordinate to world z. v1 and v4 are opposite corners, and the four
        /// lines are its edges.
        /// </summary>
        private void DrawContains(MelveRel.Math.LVector2 MaxContains,MelveRel.Math.LVector2 MinContains,Color color)
        {
            var v1 = new Vector3((float) MaxContains.x, 0,(float) MaxContains.y);
            var v2 = new Vector3((float) MinContains.x, 0,(float) MaxContains.y);
            var v3 = new Vector3((float) MaxContains.x, 0,(float) MinContains.y);
            var v4 = new Vector3((float) MinContains.x, 0,(float) MinContains.y);
            Gizmos.color=color;
            Gizmos.DrawLine(v1, v2);
            Gizmos.DrawLine(v3, v4);
            Gizmos.DrawLine(v1, v3);
            Gizmos.DrawLine(v2, v4);
        }
    }

}
