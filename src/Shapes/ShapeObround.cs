/*
 * Outline of a slot given by two opposite corners, or of a circle when width and height match.
 * Dash and DashDot rebuild the outline as arcs and straight lines, chained so that each piece
 * starts where the previous one ended. Each piece is dashed with its own pattern, and the results
 * are concatenated into the cache. The NextPoint given to each line steers where a single dash
 * sits when that line is too short for a full period.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapeObround : ShapeBase
    {
        /// <summary>
        /// Size and centre are fixed at construction from Points[0] and Points[1]; later edits to
        /// Points do not change them.
        /// </summary>
        private readonly double obrWidth;
        private readonly double obrHeight;
        private readonly PointD obrCenter;
        public ShapeObround(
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
            ShapeName = "Obround";
            Filled = false;
            // Taking absolute differences gives the size regardless of corner order; e.g. corners
            // (0,0) and (10,4) give width 10, height 4 and centre (5,2).
            PointD diagonal = Points[1] - Points[0];
            PointD cornerSum = Points[1] + Points[0];
            obrWidth = Math.Abs(diagonal.X);
            obrHeight = Math.Abs(diagonal.Y);
            obrCenter = 0.5 * cornerSum;
        }
        /// <summary>
        /// Builds fresh pieces on each call, and every piece copies this shape's width, dash
        /// options and display settings.
        /// </summary>
        private List<ShapeBase> GetShapes()
        {
            List<ShapeBase> shapes = [];
            // Sides equal within Precision: one ShapeArc whose three points are the rightmost
            // point, the leftmost point and the rightmost point again, at radius half the width.
            if (Math.Abs(obrWidth - obrHeight) <= PointD.Precision)
            {
                double r = 0.5 * obrWidth;
                double x1 = r * Math.Cos(0.0);
                double y1 = r * Math.Sin(0.0);
                double x2 = r * Math.Cos(Math.PI);
                double y2 = r * Math.Sin(Math.PI);
                // Three entries are created first so that the indexed assignments below have slots
                // to fill.
                List<PointD> arcPoints = [ new PointD() { }, new PointD() { }, new PointD() { } ];
                arcPoints[0] = new PointD(obrCenter.X + x1, obrCenter.Y + y1);
                arcPoints[1] = new PointD(obrCenter.X + x2, obrCenter.Y + y2);
                arcPoints[2] = new PointD(obrCenter.X + x1, obrCenter.Y + y1);
                shapes.Add(new ShapeArc(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    arcPoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = arcPoints[1],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
            }
            else if (obrWidth > obrHeight)
            {
                // Wider than tall: l is the end-cap radius, half the height, and the straight
                // edges run between x = centre ± (width/2 − l). With width 10, height 4 and centre
                // (5,2), l is 2, the top edge runs (2,4)–(8,4), the right cap passes through
                // (10,2), the bottom edge runs (8,0)–(2,0), and the left cap passes through (0,2).
                double l = 0.5 * obrHeight;
                List<PointD> linePoints = [ new PointD() { }, new PointD() { } ];
                linePoints[0] = new PointD(obrCenter.X - 0.5 * obrWidth + l, obrCenter.Y + l);
                linePoints[1] = new PointD(obrCenter.X + 0.5 * obrWidth - l, obrCenter.Y + l);
                // NextPoint is this edge's own first point, so if the edge is shorter than one
                // period, DoDash places its single dash from linePoints[1] back toward
                // linePoints[0].
                shapes.Add(new ShapeLine(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    linePoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = linePoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
                // Clearing is harmless: the line above copied these points into its own list.
                linePoints.Clear();
                List<PointD> arcPoints = [ new PointD(), new PointD(), new PointD() ];
                // Right cap runs from the top edge's end, through the rightmost point, to the
                // bottom edge's start.
                arcPoints[0] = new PointD(obrCenter.X + 0.5 * obrWidth - l, obrCenter.Y + l);
                arcPoints[1] = new PointD(obrCenter.X + 0.5 * obrWidth, obrCenter.Y);
                arcPoints[2] = new PointD(obrCenter.X + 0.5 * obrWidth - l, obrCenter.Y - l);
                shapes.Add(new ShapeArc(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    arcPoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = arcPoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
                arcPoints.Clear();
                linePoints = [ new PointD(), new PointD() ];
                // Bottom edge runs right to left, continuing from the cap's end; again, NextPoint
                // is its own start.
                linePoints[0] = new PointD(obrCenter.X + 0.5 * obrWidth - l, obrCenter.Y - l);
                linePoints[1] = new PointD(obrCenter.X - 0.5 * obrWidth + l, obrCenter.Y - l);
                shapes.Add(new ShapeLine(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    linePoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = linePoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
                linePoints.Clear();
                arcPoints = [ new PointD(), new PointD(), new PointD() ];
                // Left cap closes the loop back at the top edge's start.
                arcPoints[0] = new PointD(obrCenter.X - 0.5 * obrWidth + l, obrCenter.Y - l);
                arcPoints[1] = new PointD(obrCenter.X - 0.5 * obrWidth, obrCenter.Y);
                arcPoints[2] = new PointD(obrCenter.X - 0.5 * obrWidth + l, obrCenter.Y + l);
                shapes.Add(new ShapeArc(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    arcPoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = arcPoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
            }
            else
            {
                // Taller than wide: the same chain rotated, with l as half the width: left edge
                // upward, top cap, right edge downward, bottom cap.
                double l = 0.5 * obrWidth;
                List<PointD> linePoints = [ new PointD() { }, new PointD() { } ];
                linePoints[0] = new PointD(obrCenter.X - l, obrCenter.Y - 0.5 * obrHeight + l);
                linePoints[1] = new PointD(obrCenter.X - l, obrCenter.Y + 0.5 * obrHeight - l);
                // NextPoint is the edge's own start, as for every other edge, so a short left
                // edge gets its single dash from linePoints[1] back toward linePoints[0].
                shapes.Add(new ShapeLine(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    linePoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = linePoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
                linePoints.Clear();
                List<PointD> arcPoints = [ new PointD(), new PointD(), new PointD() ];
                // Top cap runs from the left edge's upper end, through the topmost point, to the
                // right edge's upper end.
                arcPoints[0] = new PointD(obrCenter.X - l, obrCenter.Y + 0.5 * obrHeight - l);
                arcPoints[1] = new PointD(obrCenter.X, obrCenter.Y + 0.5 * obrHeight);
                arcPoints[2] = new PointD(obrCenter.X + l, obrCenter.Y + 0.5 * obrHeight - l);
                shapes.Add(new ShapeArc(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    arcPoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = arcPoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
                arcPoints.Clear();
                linePoints = [ new PointD(), new PointD() ];
                // Right edge runs downward at x = centre + l, starting at the top cap's end.
                linePoints[0] = new PointD(obrCenter.X + l, obrCenter.Y + 0.5 * obrHeight - l);
                linePoints[1] = new PointD(obrCenter.X + l, obrCenter.Y - 0.5 * obrHeight + l);
                shapes.Add(new ShapeLine(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    linePoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = linePoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
                linePoints.Clear();
                arcPoints = [ new PointD(), new PointD(), new PointD() ];
                // Bottom cap runs from the right edge's lower end to the left edge's lower end,
                // closing the loop.
                arcPoints[0] = new PointD(obrCenter.X + l, obrCenter.Y - 0.5 * obrHeight + l);
                arcPoints[1] = new PointD(obrCenter.X, obrCenter.Y - 0.5 * obrHeight);
                arcPoints[2] = new PointD(obrCenter.X - l, obrCenter.Y - 0.5 * obrHeight + l);
                shapes.Add(new ShapeArc(
                    DotSizeAsLineWidth,
                    AdjustDashSize,
                    AllLayers,
                    Layer,
                    LayId,
                    LineWidth,
                    arcPoints)
                {
                    DefaultLineWidth = DefaultLineWidth,
                    NextPoint = arcPoints[0],
                    Sheet = Sheet,
                    Color = Color,
                    NetId = NetId,
                    BusId = BusId,
                    Locked = Locked
                });
            }
            return shapes;
        }
        /// <summary>
        /// Computes only while the cache is empty. Each piece caches its own result, but the pieces
        /// are discarded, so only the combined list is kept.
        /// </summary>
        public override List<ShapeBase> Dash(double dash, double gap)
        {
            if (dashShapes.Count == 0)
            {
                List<ShapeBase> shapes = GetShapes();
                foreach (ShapeBase shape in shapes)
                    dashShapes.AddRange(shape.Dash(dash, gap));
            }
            return dashShapes;
        }
        /// <summary>
        /// Same as Dash; each piece applies its own dot sizing, so ShapeLine pieces may clamp or
        /// enlarge the dot independently of this shape.
        /// </summary>
        public override List<ShapeBase> DashDot(double dash, double gap, double dot)
        {
            if (dashDotShapes.Count == 0)
            {
                List<ShapeBase> shapes = GetShapes();
                foreach (ShapeBase shape in shapes)
                    dashDotShapes.AddRange(shape.DashDot(dash, gap, dot));
            }
            return dashDotShapes;
        }
        /// <summary>
        /// Box of the two defining corners, which for a slot is its full extent.
        /// </summary>
        public override ShapeBoundingBox BoundingBox() => new ShapeBoundingBox(Points[0], Points[1]);
    }
}
