/*
 * Open chain of points dashed one segment at a time. Each consecutive pair becomes a temporary
 * ShapeLine whose pattern restarts at that segment's first point, and the pieces of all segments
 * are appended to the cache in order. The NextPoint handed to each segment decides which end gets
 * the single dash when a segment is shorter than one period.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapePolyline : ShapeBase
    {
        public ShapePolyline(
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
            ShapeName = "Polyline";
            Filled = false;
        }
        /// <summary>
        /// Computes only while the cache is empty. With fewer than two points nothing is produced,
        /// so the result stays empty and is rebuilt on every call.
        /// </summary>
        public override List<ShapeBase> Dash(double dash, double gap)
        {
            if (dashShapes.Count == 0)
            {
                // Segments run from point i−1 to point i for i starting at 1, so n points give n −
                // 1 segments.
                for (int i = 1; i < Points.Count; i++)
                {
                    List<PointD> twoPoints = [ new PointD(), new PointD() ];
                    twoPoints[0] = new PointD(Points[i - 1]);
                    twoPoints[1] = new PointD(Points[i]);
                    // Last segment: NextPoint is its own first point, so if the segment is short,
                    // DoDash places the dash from the polyline's final vertex back toward the
                    // previous one. For example, with points (0,0),(4,0),(5,0) and period 3, the
                    // last segment (length 1) is drawn whole if dash ≥ 1; otherwise its dash runs
                    // from (5,0) to (5 − dash, 0).
                    if (i == Points.Count - 1)
                    {
                        ShapeLine shapeLine = new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            twoPoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            NextPoint = twoPoints[0],
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        };
                        dashShapes.AddRange(shapeLine.Dash(dash, gap));
                    }
                    else
                    {
                        // Other segments: NextPoint is the vertex shared with the next segment, so
                        // a short segment gets its dash from its own start, and its blank part
                        // falls at that vertex.
                        ShapeLine shapeLine = new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            twoPoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            NextPoint = twoPoints[1],
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        };
                        dashShapes.AddRange(shapeLine.Dash(dash, gap));
                    }
                }
            }
            return dashShapes;
        }
        /// <summary>
        /// Same segment walk as Dash, calling DashDot on each segment. Each temporary line sizes
        /// its dot separately, so a line-width switch inside one segment does not carry over to
        /// this polyline.
        /// </summary>
        public override List<ShapeBase> DashDot(double dash, double gap, double dot)
        {
            if (dashDotShapes.Count == 0)
            {
                for (int i = 1; i < Points.Count; i++)
                {
                    List<PointD> twoPoints = [ new PointD(), new PointD() ];
                    twoPoints[0] = new PointD(Points[i - 1]);
                    twoPoints[1] = new PointD(Points[i]);
                    if (i == Points.Count - 1)
                    {
                        ShapeLine shapeLine = new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            twoPoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            NextPoint = twoPoints[0],
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        };
                        dashDotShapes.AddRange(shapeLine.DashDot(dash, gap, dot));
                    }
                    else
                    {
                        ShapeLine shapeLine = new ShapeLine(
                            DotSizeAsLineWidth,
                            AdjustDashSize,
                            AllLayers,
                            Layer,
                            LayId,
                            LineWidth,
                            twoPoints)
                        {
                            DefaultLineWidth = DefaultLineWidth,
                            NextPoint = twoPoints[1],
                            Sheet = Sheet,
                            Color = Color,
                            NetId = NetId,
                            BusId = BusId,
                            Locked = Locked
                        };
                        dashDotShapes.AddRange(shapeLine.DashDot(dash, gap, dot));
                    }
                }
            }
            return dashDotShapes;
        }
        /// <summary>
        /// Zero-size box at (0,0) merged with each segment's box; fewer than two points leave the
        /// zero box.
        /// </summary>
        public override ShapeBoundingBox BoundingBox()
        {
            ShapeBoundingBox bb = new ShapeBoundingBox();
            for (int i = 1; i < Points.Count; i++)
            {
                ShapeBoundingBox sbb = new ShapeBoundingBox(Points[i - 1], Points[i]);
                bb.Merge(sbb);
            }
            return bb;
        }
    }
}
