/*
 * Axis-aligned box in a Y-up frame, where Top holds the larger Y and Bottom the smaller. Both the
 * edge-based and the point-based constructors normalise their input so that Left ≤ Right and
 * Bottom ≤ Top, and Merge grows one box to cover another.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapeBoundingBox
    {
        public double Left { get; private set; }
        public double Right { get; private set; }
        public double Top { get; private set; }
        public double Bottom { get; private set; }
        public PointD LeftTop => new PointD(Left, Top);
        public PointD RightBottom => new PointD(Right, Bottom);
        /// <summary>
        /// Swaps reversed edges, e.g. left 5 and right 2 become left 2 and right 5, so any two
        /// opposite corners can be passed in either order.
        /// </summary>
        private void CheckCoords()
        {
            if (Left > Right)
            {
                double temp = Left;
                Left = Right;
                Right = temp;
            }
            if (Bottom > Top)
            {
                double temp = Top;
                Top = Bottom;
                Bottom = temp;
            }
        }
        public ShapeBoundingBox()
        {
            Left = 0.0;
            Top = 0.0;
            Right = 0.0;
            Bottom = 0.0;
        }
        public ShapeBoundingBox(double left, double right, double top, double bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            CheckCoords();
        }
        public ShapeBoundingBox(PointD leftTop, PointD rightBottom)
        {
            Left = leftTop.X;
            Top = leftTop.Y;
            Right = rightBottom.X;
            Bottom = rightBottom.Y;
            CheckCoords();
        }
        /// <summary>
        /// Only ever widens this box, edge by edge, and assumes both boxes are already normalised.
        /// </summary>
        public void Merge(ShapeBoundingBox other)
        {
            if (other.Left < Left)
                Left = other.Left;
            if (other.Right > Right)
                Right = other.Right;
            if (other.Top > Top)
                Top = other.Top;
            if (other.Bottom < Bottom)
                Bottom = other.Bottom;
        }
        public PointD Centre() => new PointD(0.5 * (Left + Right), 0.5 * (Top + Bottom));
    }
}
