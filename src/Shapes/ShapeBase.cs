/*
 * Common base for outline shapes: it holds layer, net and display settings, the defining points,
 * and two caches that are filled on first use with dashed and dash-dotted pieces. Subclasses fill
 * a cache on the first Dash or DashDot call and return the same list after that. The pieces they
 * produce are ShapeBase instances that carry the parent's settings.
 */
namespace BelreLio.Shapes
{
    public abstract class ShapeBase
    {
        public string ShapeName { get; set; } = string.Empty;
        public double DefaultLineWidth { get; set; } = -1.0;
        public int Sheet { get; set; } = -1;
        public int Color { get; set; } = -1;
        public int NetId { get; set; } = -1;
        public int BusId { get; set; } = -1;
        public List<PointD> Points { get; set; } = new();
        public PointD NextPoint { get; set; }
        /// <summary>
        /// True once a Dash call has filled the cache; shapes whose Dash returns a fresh empty list
        /// never report true.
        /// </summary>
        public bool HasDashShapes => dashShapes.Count > 0;
        public bool HasDashDotShapes => dashDotShapes.Count > 0;
        public bool DotSizeAsLineWidth { get; set; }
        public bool AdjustDashSize { get; set; }
        protected readonly List<ShapeBase> dashShapes = [ ];
        protected readonly List<ShapeBase> dashDotShapes = [ ];
        public bool Locked { get; set; }
        public bool Filled { get; protected set; }
        public int ShapeNodeIndex { get; set; } = -1;
        public double LineWidth { get; set; }
        public string Layer { get; set; }
        public bool AllLayers { get; set; }
        public int LayId { get; set; }
        public ShapeBase(
            bool dotSizeAsLineWidth,
            bool adjustDashSize,
            bool allLayers,
            string layer,
            int layId,
            double lineWidth,
            List<PointD> points)
        {
            DotSizeAsLineWidth = dotSizeAsLineWidth;
            AdjustDashSize = adjustDashSize;
            AllLayers = allLayers;
            LayId = layId;
            Layer = layer;
            LineWidth = lineWidth;
            // Copies the caller's entries into this shape's own list, so a caller may clear or
            // reuse its list after construction.
            Points.AddRange(points);
            Locked = false;
        }
        public abstract List<ShapeBase> Dash(double dash, double gap);
        public abstract List<ShapeBase> DashDot(double dash, double gap, double dot);
        public abstract ShapeBoundingBox BoundingBox();
    }
}
