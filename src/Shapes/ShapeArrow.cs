/*
 * Arrow of the component editor, from its first point to its head at the second. It is split as a
 * ShapeLine over the same points and settings would be, and the last dash becomes an arrow that
 * runs on from its start to the head, so the dashed arrow keeps its head. When the pattern ends in
 * a gap, the dot of that gap would lie on the arrow and is left out.
 */
namespace BelreLio.Shapes
{
    public sealed class ShapeArrow : ShapeBase
    {
        public ShapeArrow(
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
            ShapeName = "Arrow";
            Filled = false;
        }
        public override List<ShapeBase> Dash(double dash, double gap)
        {
            if (dashShapes.Count == 0)
                AddWithHead(dashShapes, AsLine().Dash(dash, gap), false);
            return dashShapes;
        }
        public override List<ShapeBase> DashDot(double dash, double gap, double dot)
        {
            if (dashDotShapes.Count == 0)
                AddWithHead(dashDotShapes, AsLine().DashDot(dash, gap, dot), true);
            return dashDotShapes;
        }
        private ShapeLine AsLine() => new ShapeLine(
            DotSizeAsLineWidth,
            AdjustDashSize,
            AllLayers,
            Layer,
            LayId,
            LineWidth,
            Points)
        {
            DefaultLineWidth = DefaultLineWidth,
            NextPoint = NextPoint,
            Sheet = Sheet,
            Color = Color,
            NetId = NetId,
            BusId = BusId,
            Locked = Locked
        };
        private void AddWithHead(List<ShapeBase> cache, List<ShapeBase> pieces, bool dotted)
        {
            cache.AddRange(pieces);
            // Only a leftover piece ends at the head; without one, a dash-dotted line ends in a dot.
            if (dotted && cache.Count > 1 && cache[cache.Count - 1].Points[1].Distance(Points[1]) > PointD.Precision)
                cache.RemoveAt(cache.Count - 1);
            ShapeBase last = cache[cache.Count - 1];
            cache[cache.Count - 1] = new ShapeArrow(
                last.DotSizeAsLineWidth,
                AdjustDashSize,
                AllLayers,
                Layer,
                LayId,
                LineWidth,
                [last.Points[0], Points[1]])
            {
                DefaultLineWidth = DefaultLineWidth,
                Sheet = Sheet,
                Color = Color,
                NetId = NetId,
                BusId = BusId,
                Locked = Locked
            };
        }
        public override ShapeBoundingBox BoundingBox() => new ShapeBoundingBox(Points[0], Points[1]);
    }
}
