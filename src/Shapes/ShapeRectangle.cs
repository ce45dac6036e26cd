/*
 * Represents an unfilled axis-aligned rectangle given by two opposite corners. For dashing, it is
 * broken into four ShapeLine edges that carry over its width, layer, colour, lock and other
 * properties. The dash or dash-dot pieces of those edges are collected into a list that is
 * computed on the first call and returned unchanged afterwards.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapeRectangle : ShapeBase
    {
        public ShapeRectangle(bool dotSizeAsLineWidth, bool adjustDashSize, bool allLayers, string layer, int layId, double lineWidth, List<PointD> points) : 
            base (dotSizeAsLineWidth, adjustDashSize, allLayers, layer, layId, lineWidth, points)
        {
            ShapeName = "Rectangle";
            Filled = false;
        }

        /// <summary>
        /// Walks the outline as Points[0], (Points[0].X, Points[1].Y), Points[1], (Points[1].X,
        /// Points[0].Y) and back to Points[0]. For example, corners (0,0) and (10,5) give edges
        /// (0,0)-(0,5), (0,5)-(10,5), (10,5)-(10,0) and (10,0)-(0,0). NextPoint is set to the first
        /// edge's end point and to the start point of each of the other edges.
        /// </summary>
        private List<ShapeBase> GetShapes()
        {
            List<ShapeBase> shapes = [];
            PointD point3 = new PointD(Points[0].X, Points[1].Y);
            PointD point4 = new PointD(Points[1].X, Points[0].Y);

            List<PointD> linePoints = [new PointD(Points[0]), new PointD(point3)];
            shapes.Add(new ShapeLine(DotSizeAsLineWidth, AdjustDashSize, AllLayers, Layer, LayId, LineWidth, linePoints) { DefaultLineWidth = DefaultLineWidth, NextPoint = linePoints[1], Sheet = Sheet, Color = Color, NetId = NetId, BusId = BusId, Locked = Locked });
            linePoints.Clear();

            linePoints = [new PointD(point3), new PointD(Points[1])];
            shapes.Add(new ShapeLine(DotSizeAsLineWidth, AdjustDashSize, AllLayers, Layer, LayId, LineWidth, linePoints) { DefaultLineWidth = DefaultLineWidth, NextPoint = linePoints[0], Sheet = Sheet, Color = Color, NetId = NetId, BusId = BusId, Locked = Locked });
            linePoints.Clear();

            linePoints = [new PointD(Points[1]), new PointD(point4)];
            shapes.Add(new ShapeLine(DotSizeAsLineWidth, AdjustDashSize, AllLayers, Layer, LayId, LineWidth, linePoints) { DefaultLineWidth = DefaultLineWidth, NextPoint = linePoints[0], Sheet = Sheet, Color = Color, NetId = NetId, BusId = BusId, Locked = Locked });
            linePoints.Clear();

            linePoints = [new PointD(point4), new PointD(Points[0])];
            shapes.Add(new ShapeLine(DotSizeAsLineWidth, AdjustDashSize, AllLayers, Layer, LayId, LineWidth, linePoints) { DefaultLineWidth = DefaultLineWidth, NextPoint = linePoints[0], Sheet = Sheet, Color = Color, NetId = NetId, BusId = BusId, Locked = Locked });

            return shapes;
        }

        /// <summary>
        /// The pieces are cached on the first call. A later call with different dash or gap values
        /// returns the first result, and so does DashDot, which uses its own list.
        /// </summary>
        public override List<ShapeBase> Dash(double dash, double gap)
        {
            // wykonaj tyko raz (cache shape)
            if (dashShapes.Count == 0) 
            {
                foreach (ShapeBase shape in GetShapes())
                {
                    dashShapes.AddRange(shape.Dash(dash, gap));
                }
            }

            return dashShapes;
        }

        public override List<ShapeBase> DashDot(double dash, double gap, double dot)
        {
            // wykonaj tyko raz (cache shape)
            if (dashDotShapes.Count == 0)
            {
                foreach (ShapeBase shape in GetShapes())
                {
                    dashDotShapes.AddRange(shape.DashDot(dash, gap, dot));
                }
            }

            return dashDotShapes;
        }

        /// <summary>
        /// The box is built from the two stored corners, which can be given in either order.
        /// </summary>
        public override ShapeBoundingBox BoundingBox() 
        {
            return new ShapeBoundingBox(Points[0], Points[1]);
        }
    }
}
