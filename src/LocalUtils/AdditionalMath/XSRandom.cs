/*
 * Xorshift128+ generator whose two-word state is seeded by running a 64-bit mix twice on the seed.
 * Randl advances the state and returns a raw 64-bit value; Randf and Randd keep its top 24 or 53
 * bits and scale them into [0, 1).
 */
using System;

namespace LocalUtils.AdditionalMath
{
    public class XSRandom
    {
        protected const double NORM_53 = 1.0 / (1L << 53);
        protected const double NORM_24 = 1.0 / (1L << 24);
        long[] s = new long[2];
	
        public XSRandom(long seed)
        {
            // A zero seed is swapped for Int64.MaxValue because the mix maps 0 to 0, and a zero
            // state would never change.
            s[0] = MurmurHash3(seed == 0 ? Int64.MaxValue : seed);
            s[1] = MurmurHash3(s[0]);
        }

        private static long MurmurHash3(long y)
        {
            unchecked
            {
                ulong x = (ulong)y;
                x ^= x >> 33;
                x *= 0xff51afd7ed558ccdL;
                x ^= x >> 33;
                x *= 0xc4ceb9fe1a85ec53L;
                x ^= x >> 33;
                return (long)x;
            }
        }

        public long Randl()
        {
            unchecked
            {
                long s0 = s[0];
                long s1 = s[1];
                s[0] = s1;
                s0 ^= s0 << 23;
                s[1] = s0 ^ s1 ^ (long)((ulong)s0 >> 17) ^ (long)((ulong)s1 >> 26);
                return s[1] + s1;
            }
        }

        public float Randf()
        {
            unchecked
            {
                // The top 24 bits times 2^-24 peak at (2^24 - 1) / 2^24, so 1.0 is never returned
                // and the float holds the value exactly.
                return (float)(((ulong)Randl() >> 40) * NORM_24);
            }
        }

        public double Randd()
        {
            unchecked
            {
                return ((ulong)Randl() >> 11) * NORM_53;
            }
        }
    }
}
