using System;
using MelveRel.Math;

namespace MelveRel.Runtime.Util
{
    public static class RandomUtil
    {
        /// <summary>
        /// Draws in [min, max) from a generator seeded with seed, after n warm-up draws.
        /// </summary>
        public static Func<LFloat, LFloat, LFloat> SyncRandomFloat(int seed, int n)
        {
            var next = SyncRandom(seed, n);
            return (min, max) => new LFloat(true, min.rawValue + Range(next(), max.rawValue - min.rawValue));
        }

        /// <summary>
        /// Draws in [min, max) from a generator seeded with seed, after n warm-up draws.
        /// </summary>
        public static Func<int, int, int> SyncRandomInt(int seed, int n)
        {
            var next = SyncRandom(seed, n);
            return (max, min) => (int)(min + Range(next(), (long)max - min));
        }

        private static long Range(uint value, long span)
        {
            return span > 0 ? (long)(value % (ulong)span) : 0;
        }

        /// <summary>
        /// 64-bit linear congruential generator: integer arithmetic only, so the sequence is the
        /// same on every machine.
        /// </summary>
        private static Func<uint> SyncRandom(int seed, int n)
        {
            var state = (ulong)(uint)seed;
            var lockObj = new object();
            uint Next()
            {
                lock (lockObj)
                {
                    state = state * 6364136223846793005UL + 1442695040888963407UL;
                    return (uint)(state >> 32);
                }
            }
            for (var i = 0; i < n; i++)
            {
                Next();
            }
            return Next;
        }
    }
}
