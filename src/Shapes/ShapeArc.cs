/*
 * Circular arc given by three points: its start, a point on it and its end; it runs from the start
 * through the second point to the end. When start and end are the same point it is the full circle
 * whose diameter runs from the first to the second point. Dash and DashDot do along the arc's
 * length what ShapeLine does along a segment, with the same short cases, tiling, leftover piece,
 * AdjustDashSize and dot sizing. Each dash is a ShapeArc of its start, middle and end; each dot is
 * a short ShapeLine on the arc, as ShapeLine writes its dots. Pieces carry the parent's settings.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapeArc : ShapeBase
    {
        private const double TwoPi = 2.0 * Math.PI;
        private PointD centre = new PointD();
        private double radius;
        private double startAngle;
        /// <summary>
        /// Signed angle from the start to the end: positive runs anticlockwise.
        /// </summary>
        private double sweep;
        public ShapeArc(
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
            ShapeName = "Arc";
            Filled = false;
        }
        public override List<ShapeBase> Dash(double dash, double gap)
        {
            if (dashShapes.Count == 0)
                DoDash(dashShapes, dash, gap, null);
            return dashShapes;
        }
        public override List<ShapeBase> DashDot(double dash, double gap, double dot)
        {
            if (dashDotShapes.Count == 0)
                DoDash(dashDotShapes, dash, gap, dot);
            return dashDotShapes;
        }
        /// <summary>
        /// Anticlockwise angle from one direction to another, in [0, 2π).
        /// </summary>
        private static double Anticlockwise(double from, double to)
        {
            double a = (to - from) % TwoPi;
            return a < 0.0 ? a + TwoPi : a;
        }
        private double AngleOf(PointD point) => Math.Atan2(point.Y - centre.Y, point.X - centre.X);
        /// <summary>
        /// Sets centre, radius, start angle and sweep from the three points.
        /// </summary>
        private void Geometry()
        {
            PointD a = Points[0];
            if (a.Distance(Points[2]) <= PointD.Precision)
            {
                centre = 0.5 * (a + Points[1]);
                radius = 0.5 * a.Distance(Points[1]);
                startAngle = AngleOf(a);
                sweep = TwoPi;
                return;
            }
            // Circumcentre, taken relative to the start point.
            PointD b = Points[1] - a;
            PointD c = Points[2] - a;
            double d = 2.0 * (b.X * c.Y - b.Y * c.X);
            double bb = b.X * b.X + b.Y * b.Y;
            double cc = c.X * c.X + c.Y * c.Y;
            centre = a + new PointD((c.Y * bb - b.Y * cc) / d, (b.X * cc - c.X * bb) / d);
            radius = a.Distance(centre);
            startAngle = AngleOf(a);
            double toEnd = Anticlockwise(startAngle, AngleOf(Points[2]));
            // Anticlockwise when the middle point comes before the end on the way round.
            sweep = Anticlockwise(startAngle, AngleOf(Points[1])) <= toEnd ? toEnd : toEnd - TwoPi;
        }
        /// <summary>
        /// The point at distance s along the arc from its start.
        /// </summary>
        private PointD At(double s) => OnCircle(startAngle + Math.Sign(sweep) * s / radius);
        private PointD OnCircle(double angle) =>
            new PointD(centre.X + radius * Math.Cos(angle), centre.Y + radius * Math.Sin(angle));
        private ShapeArc Piece(List<PointD> points) => new ShapeArc(
            DotSizeAsLineWidth,
            AdjustDashSize,
            AllLayers,
            Layer,
            LayId,
            LineWidth,
            points)
        {
            DefaultLineWidth = DefaultLineWidth,
            Sheet = Sheet,
            Color = Color,
            NetId = NetId,
            BusId = BusId,
            Locked = Locked
        };
        /// <summary>
        /// The piece of the arc from distance s1 to s2 (s2 may be the smaller).
        /// </summary>
        private ShapeArc Piece(double s1, double s2) => Piece([ At(s1), At(0.5 * (s1 + s2)), At(s2) ]);
        private ShapeLine Dot(double s1, double s2) => new ShapeLine(
            DotSizeAsLineWidth,
            AdjustDashSize,
            AllLayers,
            Layer,
            LayId,
            LineWidth,
            [ At(s1), At(s2) ])
        {
            DefaultLineWidth = DefaultLineWidth,
            Sheet = Sheet,
            Color = Color,
            NetId = NetId,
            BusId = BusId,
            Locked = Locked
        };
        /// <summary>
        /// Fills pieces with dashes, and with a dot in the middle of every gap when dot is given.
        /// </summary>
        private void DoDash(List<ShapeBase> pieces, double dash, double gap, double? dot)
        {
            Geometry();
            double l = radius * Math.Abs(sweep);
            double periodLength = dash + gap;
            double dotSize = 0.0;
            // Dot sizing as in ShapeLine.DoDashDot, including the switch of this shape's own flag.
            if (dot.HasValue)
            {
                dotSize = dot.Value;
                if (DotSizeAsLineWidth)
                    dotSize = LineWidth;
                else
                {
                    double ld = LineWidth * 2.25;
                    if ((dotSize + ld) > gap)
                        dotSize = gap - ld;
                    else if (dotSize < LineWidth)
                    {
                        dotSize = LineWidth;
                        DotSizeAsLineWidth = true;
                    }
                }
            }
            if ((periodLength - l) > PointD.Precision)
            {
                // Longer than a dash but shorter than a period: one dash, from the end farther
                // from NextPoint when it is set. No length, or no longer than a dash: a copy.
                if (l > PointD.Precision && l > dash)
                {
                    if (NextPoint != null && Points[0].Distance(NextPoint) < Points[2].Distance(NextPoint))
                        pieces.Add(Piece(l, l - dash));
                    else
                        pieces.Add(Piece(0.0, dash));
                }
                else
                    pieces.Add(Piece(Points));
                return;
            }
            int patternCount = (int)(l / periodLength);
            double remainder = l - periodLength * patternCount;
            if (AdjustDashSize)
            {
                dash = (l - (gap + 0.25 * dotSize) * patternCount) / (patternCount + 1);
                periodLength = dash + gap;
                patternCount = (int)(l / periodLength);
                remainder = l - periodLength * patternCount;
            }
            double startLength = 0.0;
            for (int i = 0; i < patternCount; i++)
            {
                pieces.Add(Piece(startLength, startLength + dash));
                double middle = startLength + dash + 0.5 * gap;
                if (dot.HasValue)
                {
                    if (DotSizeAsLineWidth)
                        pieces.Add(Dot(middle, middle + 0.001 * dotSize));
                    else
                        pieces.Add(Dot(middle - 0.5 * dotSize, middle + 0.5 * dotSize));
                }
                startLength += periodLength;
            }
            // Unlike a line's, an arc's leftover within Precision is left out: with its ends
            // rounded together it would read back as a full circle.
            if (remainder > PointD.Precision)
                pieces.Add(Piece(startLength, startLength + remainder));
        }
        /// <summary>
        /// The end points and each of the circle's leftmost, rightmost, top and bottom points that
        /// the arc passes.
        /// </summary>
        public override ShapeBoundingBox BoundingBox()
        {
            Geometry();
            ShapeBoundingBox box = new ShapeBoundingBox(Points[0], Points[2]);
            for (int k = 0; k < 4; k++)
            {
                double angle = 0.5 * Math.PI * k;
                double passed = sweep > 0.0 ? Anticlockwise(startAngle, angle) : Anticlockwise(angle, startAngle);
                if (passed <= Math.Abs(sweep))
                    box.Merge(new ShapeBoundingBox(OnCircle(angle), OnCircle(angle)));
            }
            return box;
        }
    }
}
