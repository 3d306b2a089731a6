/*
 * Fixed-point position on three axes; the tile code reads only x and z.
 */
namespace MelveRel.Math
{
    public struct LVector3
    {
        public LFloat x;
        public LFloat y;
        public LFloat z;

        public LVector3(LFloat x, LFloat y, LFloat z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public override string ToString()
        {
            // Each axis prints through LFloat's format, so raw (1000, 0, 2500) reads (1, 0, 2.5).
            return $"({x}, {y}, {z})";
        }
    }
}
