/*
 * Closed, filled outline used only for its extent: the dash methods return a new empty list, and
 * the box covers every vertex.
 */
namespace BelreLio.Shapes
{
    public class ShapePolygon : ShapeBase
    {
        public ShapePolygon(
            bool dotSizeAsLineWidth,
            bool adjustDashSize,
            bool allLayers,
            string layer,
            int layId,
            double lineWidth,
            List<PointD> points) : base(
                dotSizeAsLineWidth,
                adjustDashSize,
                allLayers,
                layer,
                layId,
                lineWidth,
                points)
        {
            Filled = true;
            ShapeName = "Polygon";
        }
        /// <summary>
        /// Starts from a zero-size box at (0,0) and merges the box of each edge, including the
        /// closing edge from the last vertex back to the first; with no points, the zero box is
        /// returned.
        /// </summary>
        public override ShapeBoundingBox BoundingBox()
        {
            ShapeBoundingBox bb = new ShapeBoundingBox();
            if (Points.Count > 0)
            {
                for (int i = 1; i < Points.Count; i++)
                {
                    ShapeBoundingBox sbb = new ShapeBoundingBox(Points[i - 1], Points[i]);
                    bb.Merge(sbb);
                }
                // For a single vertex, this closing box, which spans that point with itself, is
                // the only one merged.
                int j = Points.Count - 1;
                ShapeBoundingBox closingBox = new ShapeBoundingBox(Points[0], Points[j]);
                bb.Merge(closingBox);
            }
            return bb;
        }
        public override List<ShapeBase> Dash(double dash, double gap) => [ ];
        public override List<ShapeBase> DashDot(double dash, double gap, double dot) => [ ];
    }
}
