using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BelreLio.Shapes;

namespace BelreLio.Programs;

/// <summary>
/// Pattern-editor variant of the program. The file must hold exactly one pattern under
/// /Library/Patterns, and every shape in that pattern is collected for conversion; the PCB variant
/// instead keeps only enabled and selected shapes.
/// </summary>
public class ProgramPattEdit : ProgramBase

{
    /// <summary>
    /// Holds a reference to the pattern node.
    /// </summary>
    private XmlNode? _patternNode;

    /// <summary>
    /// Constructor with parameters for the pattern editor program.
    /// </summary>
    /// <param name="xmlFileName">File name where the program saves its settings.</param>
    /// <param name="xmlDoc">XmlDocument of the file being processed.</param>
    /// <param name="docRoot">Root node of the file being processed.</param>
    /// <param name="units">Reference board units.</param>
    public ProgramPattEdit(string xmlFileName, XmlDocument xmlDoc, XmlElement docRoot, Units units)
        : base(xmlFileName, xmlDoc, docRoot, units)
    {
        // Nothing to see here
    }

    /// <summary>
    /// Setup the XmlNode references we'll need to access the shapes.
    /// Create a list of all the shapes.
    /// </summary>
    /// <param name="errorMessage">If the function returns false, the reason for failing.</param>
    /// <returns>True if the document is a pattern and has shapes.</returns>
    public override bool ReadXml(out string errorMessage)
    {
        // Get the pattern node
        XmlNode? patternsNode = _xmlDocRoot?.SelectSingleNode("/Library/Patterns");
        // A library without a Patterns node cannot be processed, so reading stops before any state
        // is touched.
        if (patternsNode == null)
        {
            errorMessage = "No \"Patterns\" node.";
            return false;
        }

        XmlNodeList? patternList = patternsNode?.SelectNodes("Pattern");
        // An empty Patterns node is treated like a missing one; nothing below can run without a
        // pattern node.
        if (patternList == null || patternList.Count == 0)
        {
            errorMessage = "No pattern in document.";
            return false;
        }

        // Only a single pattern is handled, because all shapes, groups and new output are tied to
        // that one pattern node.
        if (patternList.Count > 1)
        {
            errorMessage = "More than one pattern in document.";
            return false;
        }

        _patternNode = patternList.Item(0);

        // Get the groups top node - it won't exist if there are no groups
        _groupsNode = _patternNode?.SelectSingleNode("Groups");
        // The highest existing group Id is kept so that new groups never reuse an Id already in
        // the file. Ids that do not parse as integers are skipped.
        if (_groupsNode != null)
        {
            // Find out what is the next group number to use when auto grouping shapes
            XmlNodeList? groupList = _patternNode?.SelectNodes("Groups/Group");
            if (groupList != null)
            {
                foreach (XmlNode group in groupList)
                {
                    // A missing Id attribute becomes an empty string, which fails to parse and so
                    // leaves the running maximum unchanged.
                    if (int.TryParse(group.Attributes?["Id"]?.Value ?? "", out int groupId))
                    {
                        if (_nextGroupNumber < groupId)
                        {
                            _nextGroupNumber = groupId;
                        }
                    }
                }
            }
        }

        // Default line widths are different for PCB and patterns

        Settings.DefaultLineWidth.Add("Top Assy",      0.12); // Units are mm
        // The keys are added rather than assigned, so ReadXml must run only once per settings
        // instance; a second run would throw on the duplicate key. Shapes on layers outside this
        // list get a default width of zero.
        Settings.DefaultLineWidth.Add("Bottom Assy",   0.12); // Units are mm
        Settings.DefaultLineWidth.Add("Top Silk",      0.25); // Units are mm
        Settings.DefaultLineWidth.Add("Bottom Silk",   0.25); // Units are mm
        Settings.DefaultLineWidth.Add("Top Outline",   0.05); // Units are mm
        Settings.DefaultLineWidth.Add("Bottom Outline",0.05); // Units are mm
        Settings.DefaultLineWidth.Add("Top Courtyard", 0.05); // Units are mm
        Settings.DefaultLineWidth.Add("Bottom Courtyard",0.05); // Units are mm

        // Get the shape list
        _shapesNode = _patternNode?.SelectSingleNode("Shapes");
        // Reading also fails when the Shapes node exists but has no Shape children, as checked
        // next.
        if (_shapesNode == null)
        {
            errorMessage = "No shapes in pattern.";
            return false;
        }

        // Read out all the shapes into a list and add in to the type appropriate queue
        _shapesNodesList = _patternNode?.SelectNodes("Shapes/Shape");
        if (_shapesNodesList == null || _shapesNodesList?.Count == 0)
        {
            errorMessage = "No shapes in pattern.";
            return false;
        }

        // ShapeNodeIndex is the position of the shape in _shapesNodesList. It must match that list
        // so the parent node can be found again later.
        for (int shapeIndex = 0; shapeIndex < _shapesNodesList?.Count; shapeIndex++)
        {
            // Get a shape
            XmlNode? shapeNode = _shapesNodesList[shapeIndex];

            // Did we get a node?
            if ((shapeNode != null) && (shapeNode.Attributes != null))
            {
                // Get a shape from the node
                ShapeBase? shape = MakeShape(shapeNode);
                if (shape != null)
                {
                    // The index is taken from the full node list, so it stays valid even when some
                    // nodes yield no shape.
                    shape.ShapeNodeIndex = shapeIndex;

                    // Save off in the queue appropriate to the shape
                    switch (shape)
                    {
                        // Shapes of an unknown type, or with the wrong number of points, come back
                        // null from MakeShape and are left untouched in the file.
                        case ShapeLine:
                            LineShapes.Add(shape);
                            break;
                        case ShapeArc:
                            ArcShapes.Add(shape);
                            break;
                        case ShapeRectangle:
                            RectShapes.Add(shape);
                            break;
                        case ShapeObround:
                            ObroundShapes.Add(shape);
                            break;
                        case ShapePolyline:
                            PolylineShapes.Add(shape);
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        // Success is signalled by an empty message, even if every shape node was skipped and all
        // the lists are empty.
        errorMessage = "";
        return true;
    }

    /// <summary>
    /// From an XmlNode create the correct shape.
    /// </summary>
    /// <param name="shapeNode">XmlNode holding all the shape information.</param>
    /// <returns>A shape type that derives from ShapeBase, null if a shape can not be created.</returns>
    public override ShapeBase? MakeShape(XmlNode shapeNode)
    {
        // Stays null when the type is unknown or the point count does not fit the type.
        ShapeBase? result = null;

        XmlNode? typeNode = shapeNode.Attributes?.GetNamedItem("Type");
        if (typeNode == null)
        {
            return null;
        }

        string shapeType = typeNode?.Value ?? "";
        if (string.IsNullOrEmpty(shapeType))
        {
            return null;
        }

        // Pattern shapes carry no layer Id; -1 is passed so that an Id is never invented.
        int layId = -1;
        bool locked = false;

        XmlNode? lockedNode = shapeNode.Attributes?.GetNamedItem("Locked");
        if (lockedNode != null)
        {
            // Only the exact value "Y" locks the shape. A missing or any other value leaves it
            // unlocked.
            locked = (lockedNode.Value ?? "N") == "Y";
        }

        XmlNode? allLayersNode = shapeNode.Attributes?.GetNamedItem("AllLayers");
        // Like Locked, only an exact "Y" counts as true.
        bool allLayers = (allLayersNode != null) && (allLayersNode?.Value == "Y");

        XmlNode? layerNode = shapeNode.Attributes?.GetNamedItem("Layer");
        string layer = (layerNode?.Value) ?? "";

        // Line width defaults to default for the layer. Default for the layer is in user units (mm or mils),
        // convert to mm
        if (!Settings.DefaultLineWidth.TryGetValue(layer, out double defaultLineWidth))
        {
            // A layer with no registered default gets zero. Any shape on such a layer whose width
            // differs from zero will have its width written out explicitly when saved.
            defaultLineWidth = 0.0;
        }

        // Attempt to get the line width set on the shape or use the default for the layer
        XmlNode? lineWidthNode = shapeNode.Attributes?.GetNamedItem("LineWidth");
        double lineWidth;
        double lineNodeValue;
        if (Settings.ParseDouble(lineWidthNode?.Value, out lineNodeValue))
        {
            // File values are in the program units and are converted to mm, the unit used
            // internally; they are converted back on save.
            lineWidth = Settings.ConvertUnits(ProgramUnits, Units.uMM, in lineNodeValue);
        }
        else
        {
            // The default is already stored in mm, so it needs no conversion.
            lineWidth = defaultLineWidth;
        }

        List<PointD> points = [];
        XmlNodeList? pointList = shapeNode.SelectNodes("Points/Point");
        // If the Points element is absent, SelectNodes still returns an empty list here. The
        // point-count checks below then reject the shape.
        if (pointList == null)
        {
            return null;
        }

        // Generate a PointD for each point in the node list, converted to mm - that's what the program uses internally.
        foreach (XmlNode point in pointList)
        {
            if (point != null)
            {
                XmlNode? xNode = point?.Attributes?.GetNamedItem("X");
                XmlNode? yNode = point?.Attributes?.GetNamedItem("Y");
                string xString = xNode?.Value ?? "";
                string yString = yNode?.Value ?? "";
                double xPoint, yPoint;
                // A point with a missing or unparsable coordinate is dropped silently. This lowers
                // the count and can cause the shape to be rejected by the size checks.
                if (Settings.ParseDouble(xString, out xPoint) && Settings.ParseDouble(yString, out yPoint))
                {
                    double xConvert = Settings.ConvertUnits(ProgramUnits, Units.uMM, in xPoint);
                    double yConvert = Settings.ConvertUnits(ProgramUnits, Units.uMM, in yPoint);

                    points.Add(new PointD(xConvert, yConvert));
                }
            }
        }

        switch (shapeType)
        {
            case "Line":
                // A line needs exactly two end points, an arc three, and a rectangle and obround
                // two corners each. A polyline needs at least two points.
                if (points.Count == 2)
                {
                    result = new ShapeLine(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth, Locked = locked };
                }
                break;
            case "Arc":
                if (points.Count == 3)
                {
                    result = new ShapeArc(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth, Locked = locked };
                }
                break;
            case "Rectangle":
                if (points.Count == 2)
                {
                    result = new ShapeRectangle(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth, Locked = locked };
                }
                break;
            case "Obround":
                if (points.Count == 2)
                {
                    result = new ShapeObround(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth, Locked = locked };
                }
                break;
            case "Polyline":
                if (points.Count > 1)
                {
                    result = new ShapePolyline(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth, Locked = locked };
                }
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Called from MakeGroupedShapes() to append an individual shape
    /// to the shapes node.
    /// </summary>
    /// <param name="shape">The shape to be appended.</param>
    /// <param name="groupNumber">Group the shape belongs to, -1 if none.</param>
    /// <param name="digits">Number of decimal digits written for values.</param>
    public override void AppendToShapesNode(ShapeBase shape, int groupNumber, int digits)
    {
        // A fixed invariant culture format is used so that decimals are always written with a
        // period, whatever the user's locale.
        CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");

        XmlElement shapeElement = _xmlDoc.CreateElement("Shape");

        XmlAttribute typeAttribute = _xmlDoc.CreateAttribute("Type");
        typeAttribute.Value = shape.ShapeName;
        shapeElement.Attributes.Append(typeAttribute);

        XmlAttribute lockedAttribute = _xmlDoc.CreateAttribute("Locked");
        lockedAttribute.Value = shape.Locked ? "Y" : "N";
        shapeElement.Attributes.Append(lockedAttribute);

        XmlAttribute allLayersAttribute = _xmlDoc.CreateAttribute("AllLayers");
        allLayersAttribute.Value = shape.AllLayers ? "Y" : "N";
        shapeElement.Attributes.Append(allLayersAttribute);

        XmlAttribute layerAttribute = _xmlDoc.CreateAttribute("Layer");
        layerAttribute.Value = shape.Layer;
        shapeElement.Attributes.Append(layerAttribute);

        // Filled shapes never get a LineWidth attribute.
        if (!shape.Filled)
        {
            // The width is written only when it differs from the layer default by more than
            // PointD.Precision. Otherwise the attribute is left out, so the reader falls back to
            // the default, which round-trips.
            if (Math.Abs(shape.DefaultLineWidth - shape.LineWidth) > PointD.Precision)
            {
                XmlAttribute lineWidthAttribute = _xmlDoc.CreateAttribute("LineWidth");
                // Converted back from mm to the program units and rounded. For example, 0.254 mm
                // in mils with 1 digit becomes 10.0.
                double lineWidth = Math.Round(Settings.ConvertUnits(Units.uMM, ProgramUnits, shape.LineWidth), digits);
                lineWidthAttribute.Value = lineWidth.ToString(cultureInfo);
                shapeElement.Attributes.Append(lineWidthAttribute);
            }
        }

        XmlAttribute selectedAttribute = _xmlDoc.CreateAttribute("Selected");
        // The new shapes are marked selected, so the output of a conversion stays selected in the
        // file.
        selectedAttribute.Value = "Y";
        shapeElement.Attributes.Append(selectedAttribute);

        if (shape.Points.Count > 0)
        {
            XmlElement points = _xmlDoc.CreateElement("Points");

            foreach (PointD point in shape.Points)
            {
                double x = Math.Round(Settings.ConvertUnits(Units.uMM, ProgramUnits, point.X), digits);
                double y = Math.Round(Settings.ConvertUnits(Units.uMM, ProgramUnits, point.Y), digits);

                XmlElement pointElement = _xmlDoc.CreateElement("Point");

                XmlAttribute pointXAttribute = _xmlDoc.CreateAttribute("X");
                pointXAttribute.Value = x.ToString(cultureInfo);
                pointElement.Attributes.Append(pointXAttribute);

                XmlAttribute pointYAttribute = _xmlDoc.CreateAttribute("Y");
                pointYAttribute.Value = y.ToString(cultureInfo);
                pointElement.Attributes.Append(pointYAttribute);

                points.AppendChild(pointElement);
            }
            shapeElement.AppendChild(points);
        }
        // -1 means the shape is not in a group and no Group attribute is written.
        if (groupNumber > -1)
        {
            XmlAttribute groupAttribute = _xmlDoc.CreateAttribute("Group");
            groupAttribute.Value = groupNumber.ToString();
            shapeElement.Attributes.Append(groupAttribute);
        }
        // New shapes are appended after the existing ones, so the indices read earlier for the
        // original shapes stay valid.
        _shapesNode?.AppendChild(shapeElement);
    }

    /// <summary>
    /// Update the XML DOM to reflect the new state of the pattern shapes and save
    /// the new XML to the file. Pattern grouping is as follows:
    /// If there are more than one shape (dash or dot), group them.
    /// </summary>
    /// <param name="shapes">A queue of shapes that are one or more points that make up one shape.</param>
    public override void MakeGroupedShapes(List<ShapeBase> shapes)
    {
        // With zero or one resulting segment there is no group and the shape is written ungrouped.
        int groupNumber = -1;
        int digits = Settings.Precision[ProgramUnits];

        CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");

        if (shapes.Count > 1)
        {
            // The counter is increased before use, so the first new Id is one more than the
            // highest Id read from the file. With existing Ids 3 and 7, the new groups get 8, 9
            // and so on.
            _nextGroupNumber++;
            groupNumber = _nextGroupNumber;

            XmlElement newGroup = _xmlDoc.CreateElement("Group");

            XmlAttribute idAttribute = _xmlDoc.CreateAttribute("Id");
            idAttribute.Value = _nextGroupNumber.ToString();
            newGroup.Attributes.Append(idAttribute);

            XmlAttribute selectedAttribute = _xmlDoc.CreateAttribute("Selected");
            selectedAttribute.Value = "Y";
            newGroup.Attributes.Append(selectedAttribute);

            // The group anchor is the centre of the merged bounding boxes of all its segments,
            // written in program units.
            ShapeBoundingBox groupBB = shapes[0].BoundingBox();

            foreach (ShapeBase shape in shapes)
            {
                groupBB.Merge(shape.BoundingBox());
            }

            PointD center = groupBB.Centre();

            XmlAttribute xAttribute = _xmlDoc.CreateAttribute("X");
            // Unlike point coordinates, the centre is not rounded to digits before it is written.
            xAttribute.Value = Settings.ConvertUnits(Units.uMM, ProgramUnits, center.X).ToString(cultureInfo);
            newGroup.Attributes.Append(xAttribute);

            XmlAttribute yAttribute = _xmlDoc.CreateAttribute("Y");
            yAttribute.Value = Settings.ConvertUnits(Units.uMM, ProgramUnits, center.Y).ToString(cultureInfo);
            newGroup.Attributes.Append(yAttribute);

            // _groupsNode is created by the Save methods beforehand. If that failed, the group
            // element is dropped while its shapes still reference the Id.
            _groupsNode?.AppendChild(newGroup);
        }

        foreach (ShapeBase shape in shapes)
        {
            AppendToShapesNode(shape, groupNumber, digits);
        }
    }

    /// <summary>
    /// Dash the selected shapes.
    /// </summary>
    public override void SaveDash()
    {
        // A pattern with no existing groups has no Groups node, so one is created under the
        // pattern before any group is appended.
        if (_groupsNode == null)
        {
            XmlElement groupsTop = _xmlDoc.CreateElement("Groups");
            _groupsNode = _patternNode?.AppendChild(groupsTop);
        }

        // The originals must be disabled first, while ShapeNodeIndex still lines up with the node
        // list. Otherwise both the solid shape and its dashes would remain.
        DisableAllParentsShapes();      // Ensure that the shape parents are disabled so that we don't have duplicates of the shapes
        foreach (ShapeBase shape in LineShapes)
        {
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
        }
        foreach (ShapeBase shape in ArcShapes)
        {
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
        }
        foreach (ShapeBase shape in RectShapes)
        {
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
        }
        foreach (ShapeBase shape in ObroundShapes)
        {
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
        }
        foreach (ShapeBase shape in PolylineShapes)
        {
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
        }
        // Writes over the source file in place; the document is only saved after every shape list
        // has been processed.
        _xmlDoc.Save(_xmlFileName);
    }

    /// <summary>
    /// Dash/dot  the selected shapes.
    /// </summary>
    public override void SaveDashDot()
    {
        if (_groupsNode == null)
        {
            XmlElement groupsTop = _xmlDoc.CreateElement("Groups");
            _groupsNode = _patternNode?.AppendChild(groupsTop);
        }

        // As with dashing, the originals are disabled before new nodes are appended.
        DisableAllParentsShapes();      // Ensure that the shape parents are disabled so that we don't have duplicates of the shapes
        foreach (ShapeBase shape in LineShapes)
        {
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
        }
        foreach (ShapeBase shape in ArcShapes)
        {
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
        }
        foreach (ShapeBase shape in RectShapes)
        {
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
        }
        foreach (ShapeBase shape in ObroundShapes)
        {
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
        }
        foreach (ShapeBase shape in PolylineShapes)
        {
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
        }
        _xmlDoc.Save(_xmlFileName);
    }
}
