/*
 * Holds the shared state for turning a drawing's XML document into dashed or dash-dot copies of
 * its shapes. That state is the loaded document, its Groups and Shapes nodes, the list of shape
 * nodes, and one list of parsed shapes per shape kind. A subclass's ReadXml fills the node
 * references and the shape lists, and stores in each shape the position of its source node in
 * _shapesNodesList. DisableShapeNode later uses that position to mark the source node, so ReadXml
 * must succeed before any disabling or saving.
 */
using BelreLio.Shapes;
using System.Xml;

namespace BelreLio.Programs
{
    public abstract class ProgramBase
    {
        protected string _xmlFileName;
        protected XmlDocument _xmlDoc;
        protected XmlElement _xmlDocRoot;
        protected XmlNode? _groupsNode;
        protected XmlNode? _shapesNode;
        protected XmlNodeList? _shapesNodesList;
        /// <summary>
        /// Last group Id in use. It starts at -1 so that the first increment in a subclass gives 0.
        /// </summary>
        protected int _nextGroupNumber;

        public Settings Settings { get; }

        public abstract bool ReadXml(out string errorMessage);

        public Units ProgramUnits { get; set; }
        public double DashSize { get; set; }
        public double SpaceSize { get; set; }
        public double DotSize { get; set; }
        public bool DotSizeAsLineWidth { get; set; }
        public bool AdjustDashSize { get; set; }

        public List<ShapeBase> LineShapes { get; protected set; }
        public List<ShapeBase> ArcShapes { get; protected set; }
        public List<ShapeBase> ArrowShapes { get; protected set; }
        public List<ShapeBase> RectShapes { get; protected set; }
        public List<ShapeBase> ObroundShapes { get; protected set; }
        public List<ShapeBase> PolylineShapes { get; private set; }

        public abstract ShapeBase? MakeShape(XmlNode shapeNode);

        public abstract void AppendToShapesNode(ShapeBase shape, int groupNumber, int digits);
        public abstract void MakeGroupedShapes(List<ShapeBase> shapes);

        /// <summary>
        /// Sets the node's Enabled attribute to "N", overwriting a value that is already there or
        /// adding a new attribute. If the list is missing or the index is outside 0..Count-1,
        /// nothing happens, so a bad index is ignored rather than thrown.
        /// </summary>
        public virtual void DisableShapeNode(int index)
        {
            if (_shapesNodesList == null || index < 0 || index >= _shapesNodesList.Count)
            {
                return;
            }

            XmlNode? node = _shapesNodesList[index];
            if (node != null)
            {
                XmlNode? enabled = node.Attributes?.GetNamedItem("Enabled");
                if (enabled != null)
                {
                    enabled.Value = "N";
                }
                else
                {
                    XmlAttribute en = _xmlDoc.CreateAttribute("Enabled");
                    en.Value = "N"; // disable
                    node.Attributes?.Append(en);
                }
            }
        }

        public abstract void SaveDash();

        public abstract void SaveDashDot();

        /// <summary>
        /// Visits lines, arcs, rectangles, obrounds and polylines. ArrowShapes is not visited here,
        /// so a subclass that reads arrows has to disable them in its override.
        /// </summary>
        public virtual void DisableAllParentsShapes()
        {
            foreach (var shape in LineShapes)
            {
                DisableShapeNode(shape.ShapeNodeIndex);
            }

            foreach (var shape in ArcShapes)
            {
                DisableShapeNode(shape.ShapeNodeIndex);
            }

            foreach (var shape in RectShapes)
            {
                DisableShapeNode(shape.ShapeNodeIndex);
            }

            foreach (var shape in ObroundShapes)
            {
                DisableShapeNode(shape.ShapeNodeIndex);
            }

            foreach (var shape in PolylineShapes)
            {
                DisableShapeNode(shape.ShapeNodeIndex);
            }
        }

        protected ProgramBase(string xmlFileName, XmlDocument xmlDoc, XmlElement docRoot, Units units)
        {
            _xmlFileName = xmlFileName;
            _xmlDoc = xmlDoc;
            _xmlDocRoot = docRoot;
            _nextGroupNumber = -1;

            Settings = new();
            ProgramUnits = units;

            LineShapes = [];
            ArcShapes = [];
            ArrowShapes = [];
            RectShapes = [];
            ObroundShapes = [];
            PolylineShapes = [];
        }
    }
}
