/*
 * Pairs two fixed-point values; tile code reads y as the world z coordinate.
 */
namespace MelveRel.Math
{
    public struct LVector2
    {
        public LFloat x;
        public LFloat y;

        public LVector2(LFloat x, LFloat y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString()
        {
            return $"({x}, {y})";
        }
    }
}
