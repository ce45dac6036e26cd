/*
 * Arrow of the component editor, from its first point to its head at the second. It is split as a
 * ShapeLine over the same points and settings would be, and the last piece, the one that ends
 * nearest the head, becomes an arrow, so the dashed arrow keeps its head.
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
                AddWithHead(dashShapes, AsLine().Dash(dash, gap));
            return dashShapes;
        }
        public override List<ShapeBase> DashDot(double dash, double gap, double dot)
        {
            if (dashDotShapes.Count == 0)
                AddWithHead(dashDotShapes, AsLine().DashDot(dash, gap, dot));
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
        private void AddWithHead(List<ShapeBase> cache, List<ShapeBase> pieces)
        {
            cache.AddRange(pieces);
            ShapeBase last = pieces[pieces.Count - 1];
            cache[cache.Count - 1] = new ShapeArrow(
                last.DotSizeAsLineWidth,
                AdjustDashSize,
                AllLayers,
                Layer,
                LayId,
                LineWidth,
                last.Points)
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
