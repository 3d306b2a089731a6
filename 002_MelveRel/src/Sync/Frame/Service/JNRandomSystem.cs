/*
 * Builds seeded float and int generators from RandomUtil and hands out entity ids from a counter.
 */
using System;
using MelveRel.Math;
using MelveRel.Runtime.Util;
using MelveRel.Sync.System;

namespace MelveRel.Sync.Frame.Service
{
    public class JNRandomSystem:SLogicSystem
    {
        private Func<LFloat,LFloat,LFloat> nRandomFloat;
        private Func<int,int,int> nRandomInt;

        private ulong _id;
        private ulong _idMin;
        private ulong _idMax=ulong.MaxValue;
        
        public JNRandomSystem(int seed)
        {
            nRandomFloat = RandomUtil.SyncRandomFloat(seed, 10);
            nRandomInt = RandomUtil.SyncRandomInt(seed, 10);
        }

        public LFloat Float()
        {
            return Float(0,1);
        }

        public LFloat Float(LFloat min, LFloat max)
        {
            return nRandomFloat(min, max);
        }

        public int Int(int max,int min)
        {
            return nRandomInt(max, min);
        }

        public ulong NextId()
        {
            // Pre-increment makes the first id 1 by default, leaving 0 free as the no-id value
            // that JNEntity.OnInit checks for.
            return ++_id;
        }
        
        public void SetIdValue(ulong min, ulong max)
        {
            // Only ever raises the counter. After SetIdValue(100000000000, 199999999999) on a
            // fresh system, NextId returns 100000000001.
            if (_id < min)
            {
                _id = min;
            }
            _idMin = min;
            _idMax = max;
        }
    }
}
