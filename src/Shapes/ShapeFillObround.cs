/*
 * Filled slot outline that takes part only in bounding-box queries: it is built with zero line
 * width and no dash options, and both dash methods return a new empty list, so it is never broken
 * into pieces.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapeFillObround : ShapeBase
    {
        public ShapeFillObround(
            bool allLayers,
            string layer,
            int layId,
            List<PointD> points) : base(
                false,
                false,
                allLayers,
                layer,
                layId,
                0.0,
                points)
        {
            ShapeName = "FillObround";
            Filled = true;
        }
        public override ShapeBoundingBox BoundingBox() => new ShapeBoundingBox(Points[0], Points[1]);
        public override List<ShapeBase> Dash(double dash, double gap) => [ ];
        public override List<ShapeBase> DashDot(double dash, double gap, double dot) => [ ];
    }
}
