/*
 * A point or a vector in millimetres. It is a class, so a NextPoint that is not set stays null.
 */
namespace BelreLio.Shapes
{
    public sealed class PointD
    {
        /// <summary>
        /// Tolerance in millimetres for comparing lengths and widths; finer than the finest written
        /// precision (0.001 mm).
        /// </summary>
        public const double Precision = 0.0001;
        public double X { get; set; }
        public double Y { get; set; }
        public PointD()
        {
        }
        public PointD(double x, double y)
        {
            X = x;
            Y = y;
        }
        public PointD(PointD other) : this(other.X, other.Y)
        {
        }
        public double Length => Math.Sqrt(X * X + Y * Y);
        /// <summary>
        /// Makes this vector a unit vector in place.
        /// </summary>
        public void Normalize()
        {
            double l = Length;
            X /= l;
            Y /= l;
        }
        public double Distance(PointD other) => (this - other).Length;
        public static PointD operator -(PointD a, PointD b) => new PointD(a.X - b.X, a.Y - b.Y);
        public static PointD operator +(PointD a, PointD b) => new PointD(a.X + b.X, a.Y + b.Y);
        public static PointD operator *(double k, PointD a) => new PointD(k * a.X, k * a.Y);
    }
}
