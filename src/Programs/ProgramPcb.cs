using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BelreLio.Shapes;

namespace BelreLio.Programs;

/// <summary>
/// Board variant of the program. It reads /Source/Board, takes its default widths from the board
/// settings, and collects only shapes that are both enabled and selected.
/// </summary>
public sealed class ProgramPcb : ProgramBase
{
    /// <summary>
    /// Holds a reference to the board node.
    /// </summary>
    private XmlNode? _boardNode;

    /// <summary>
    /// Constructor with parameters for the PCB program.
    /// </summary>
    /// <param name="xmlFileName">File name where the program saves its settings.</param>
    /// <param name="xmlDoc">XmlDocument of the file being processed.</param>
    /// <param name="docRoot">Root node of the file being processed.</param>
    /// <param name="units">Reference board units.</param>
    public ProgramPcb(string xmlFileName, XmlDocument xmlDoc, XmlElement docRoot, Units units) 
        : base(xmlFileName, xmlDoc, docRoot, units) 
    {
        // Nothing to see here
    }

    /// <summary>
    /// Setup the XmlNode references we'll need to access the shapes.
    /// Create a list of all the shapes.
    /// </summary>
    /// <param name="errorMessage">If the function returns false, the reason for failing.</param>
    /// <returns>True if the document is a board and has shapes.</returns>
    public override bool ReadXml(out string errorMessage)
    {
        // Get the board node that has all the settings and the shape list
        _boardNode = _xmlDocRoot?.SelectSingleNode("/Source/Board");
        // Without a Board node there are no settings, groups or shapes to read.
        if (_boardNode == null)
        {
            errorMessage = "No \"Board\" node.";
            return false;
        }

        // Get the groups top node - it won't exist if there are no groups

        _groupsNode = _xmlDocRoot?.SelectSingleNode("/Source/Board/Groups");
        // The highest existing group Id is kept so new group Ids continue after it and never
        // collide. Ids that cannot be parsed are ignored.
        if (_groupsNode != null) 
        {
            // Find out what is the next group number to use when auto grouping shapes
            XmlNodeList? groupList = _xmlDocRoot?.SelectNodes("/Source/Board/Groups/Group");
            if (groupList != null)
            {
                foreach (XmlNode group in groupList)
                {
                    // A missing Id becomes an empty string, which fails to parse and so is
                    // skipped.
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

        // Get the shape settings so we can copy over the default shape settings to the program ones
        XmlNode? settingsNode = _xmlDocRoot?.SelectSingleNode("/Source/Board/Settings");
        // Reading stops here, before any layer defaults are registered, if the board has no
        // Settings node.
        if (settingsNode == null)
        {
            errorMessage = "No \"Settings\" node in \"Board\" node.";
            return false;
        }

        // Default width of shapes from the shape settings
        XmlNode? lineWidthNode = _xmlDocRoot?.SelectSingleNode("/Source/Board/Settings/LineWidth");
        // A LineWidth node is needed because the per-layer defaults below come from its children.
        if (lineWidthNode == null)
        {
            errorMessage = "No \"LineWidth\" node in \"Settings\" node.";
            return false;
        }

        double settingsLineWidth;

        // Each child name maps onto the top and bottom layer keys. A child with an unknown name or
        // unparsable text adds no default, so its layers fall back to zero.
        foreach (XmlNode node in lineWidthNode.ChildNodes)
        {
            // Lines widths are in mm
            if (Settings.ParseDouble(node.InnerText, out settingsLineWidth))
            {
                // The settings values are in the program units and are stored in mm, the same as
                // shape values.
                double lineWidthDefault = Settings.ConvertUnits(ProgramUnits, Units.uMM, in settingsLineWidth);
                switch (node.Name)
                {
                    case "Silk":
                        // Add throws on a duplicate key. A repeated child, such as two Silk nodes,
                        // or a second ReadXml on the same settings would raise an exception.
                        Settings.DefaultLineWidth.Add("Top Silk", lineWidthDefault);
                        Settings.DefaultLineWidth.Add("Bottom Silk", lineWidthDefault);
                        break;
                    case "Assembly":
                        Settings.DefaultLineWidth.Add("Top Assy", lineWidthDefault);
                        Settings.DefaultLineWidth.Add("Bottom Assy", lineWidthDefault);
                        break;
                    case "CompOutline":
                        Settings.DefaultLineWidth.Add("Top Outline", lineWidthDefault);
                        Settings.DefaultLineWidth.Add("Bottom Outline", lineWidthDefault);
                        break;
                    case "Courtyard":
                        Settings.DefaultLineWidth.Add("Top Courtyard", lineWidthDefault);
                        Settings.DefaultLineWidth.Add("Bottom Courtyard", lineWidthDefault);
                        break;
                    default:
                        break;
                }
            }
        }

        // Get the shape list
        _shapesNode = _xmlDocRoot?.SelectSingleNode("/Source/Board/Shapes");
        if (_shapesNode == null)
        {
            errorMessage = "No shapes in document.";
            return false;
        }

        // Read out all the shapes into a list sorted by type and enabled and selected
        _shapesNodesList = _xmlDocRoot?.SelectNodes("/Source/Board/Shapes/Shape");

        // A Shapes node with no Shape children is reported the same way as a missing one.
        if (_shapesNodesList == null || _shapesNodesList?.Count == 0)
        {
            errorMessage = "No shapes in document.";
            return false;
        }

        // The index refers to the full node list, including skipped shapes, so it can address the
        // node later.
        for (int shapeIndex = 0; shapeIndex < _shapesNodesList?.Count; shapeIndex++)
        {
            // Get a shape
            XmlNode? shapeNode = _shapesNodesList[shapeIndex];

            // Did we get a node?
            if ((shapeNode != null) && (shapeNode.Attributes != null))
            {
                // First, just read the parent node and if enabled, process the children (shapes)
                XmlNode? enabledNode = shapeNode.Attributes.GetNamedItem("Enabled");
                // A shape counts as enabled unless it is explicitly marked "N", so a missing
                // attribute means enabled.
                bool isEnabled = (enabledNode == null) || (enabledNode.Value != "N");

                XmlNode? selectedNode = shapeNode.Attributes.GetNamedItem("Selected");
                // Selection must be explicit: only "Y" selects. Unselected shapes are left as they
                // are.
                bool isSelected = (selectedNode != null) && (selectedNode?.Value == "Y");

                if (isEnabled)
                {
                    if (isSelected)
                    {
                        // Get a shape from the node
                        ShapeBase? shape = MakeShape(shapeNode);
                        if (shape != null)
                        {
                            // Kept so the parent node can be disabled before its replacements are
                            // appended.
                            shape.ShapeNodeIndex = shapeIndex;

                            // Save off in the queue appropriate to the shape
                            switch (shape)
                            {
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
                                case ShapePolyline :
                                    PolylineShapes.Add(shape);
                                    break;
                                default:
                                    break;
                            }
                        } 
                    }
                }
            }
        }

        // Success is returned even if no shape was selected; the lists are then empty and saving
        // adds nothing.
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
        // Stays null when the type is unknown or the point count is wrong.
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

        XmlNode? allLayersNode = shapeNode.Attributes?.GetNamedItem("AllLayers");
        bool allLayers = (allLayersNode != null) && (allLayersNode?.Value == "Y");

        XmlNode? layerNode = shapeNode.Attributes?.GetNamedItem("Layer");
        string layer = (layerNode?.Value) ?? "";

        XmlNode? layIdNode = shapeNode.Attributes?.GetNamedItem("LayId");
        // A missing or unparsable LayId becomes 0, and that value is written back on the new
        // shapes.
        if (!int.TryParse(layIdNode?.Value, out int layId))
        {
            layId = 0;
        }

        // Line width defaults to default for the layer. Default for the layer is in user units (mm or mils),
        // convert to mm
        if (!Settings.DefaultLineWidth.TryGetValue(layer, out double defaultLineWidth))
        {
            // With no registered default, a shape width that differs from zero is later written
            // out explicitly.
            defaultLineWidth = 0.0;
        }

        // Attempt to get the line width set on the shape or use the default for the layer
        XmlNode? lineWidthNode = shapeNode.Attributes?.GetNamedItem("LineWidth");
        double lineWidth;
        double lineNodeValue;
        if (Settings.ParseDouble(lineWidthNode?.Value, out lineNodeValue))
        {
            // Converted from the program units to mm for internal use.
            lineWidth = Settings.ConvertUnits(ProgramUnits, Units.uMM, in lineNodeValue);
        }
        else
        {
            // The default is already stored in mm.
            lineWidth = defaultLineWidth;
        }

        List<PointD> points = [];
        XmlNodeList? pointList = shapeNode.SelectNodes("Points/Point");
        // If Points is absent, the list is empty, and the count checks below reject the shape.
        if ( pointList == null )
        {
            return null;
        }

        // Generate a PointD for each point in the node list, converted to mm - that's what the program uses internally.
        foreach (XmlNode point in pointList)
        {
            if ( point != null) 
            {
                XmlNode? xNode = point?.Attributes?.GetNamedItem("X");
                XmlNode? yNode = point?.Attributes?.GetNamedItem("Y");
                string xString = xNode?.Value ?? "";
                string yString = yNode?.Value ?? "";
                // Points with missing or unparsable coordinates are dropped, which can push the
                // count below what the type needs.
                if (Settings.ParseDouble(xString, out double xPoint) && Settings.ParseDouble(yString, out double yPoint))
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
                // Two points for a line, rectangle and obround, three for an arc, and at least two
                // for a polyline.
                if (points.Count == 2)
                {
                    // The Locked attribute is neither read nor written by the board variant.
                    result = new ShapeLine(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth };
                }
                break;
            case "Arc":
                if (points.Count == 3)
                {
                    result = new ShapeArc(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth };
                }
                break;
            case "Rectangle":
                if (points.Count == 2)
                {
                    result = new ShapeRectangle(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth };
                }
                break;
            case "Obround":
                if (points.Count == 2)
                {
                    result = new ShapeObround(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth };
                }
                break;
            case "Polyline":
                if (points.Count > 1)
                {
                    result = new ShapePolyline(DotSizeAsLineWidth, AdjustDashSize, allLayers, layer, layId, lineWidth, points) { DefaultLineWidth = defaultLineWidth };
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
        // A fixed culture keeps the decimal separator as a period in the saved file, whatever the
        // system locale.
        CultureInfo cultureInfo = CultureInfo.CreateSpecificCulture("en-US");

        XmlElement shapeElement = _xmlDoc.CreateElement("Shape");

        XmlAttribute typeAttribute = _xmlDoc.CreateAttribute("Type");
        typeAttribute.Value = shape.ShapeName;
        shapeElement.Attributes.Append(typeAttribute);

        XmlAttribute allLayersAttribute = _xmlDoc.CreateAttribute("AllLayers");
        allLayersAttribute.Value = shape.AllLayers ? "Y" : "N";
        shapeElement.Attributes.Append(allLayersAttribute);

        XmlAttribute layerAttribute = _xmlDoc.CreateAttribute("Layer");
        layerAttribute.Value = shape.Layer;
        shapeElement.Attributes.Append(layerAttribute);

        // Every new shape keeps the layer Id of its source, so the dashes stay on the same layer.
        XmlAttribute layIdAttribute = _xmlDoc.CreateAttribute("LayId");
        layIdAttribute.Value = shape.LayId.ToString();
        shapeElement.Attributes.Append(layIdAttribute);

        // Filled shapes never carry a LineWidth attribute.
        if (!shape.Filled)
        {
            // The attribute is left out when the width matches the layer default within
            // PointD.Precision, so on reload it resolves back to the default.
            if (Math.Abs(shape.DefaultLineWidth - shape.LineWidth) > PointD.Precision)
            {
                XmlAttribute lineWidthAttribute = _xmlDoc.CreateAttribute("LineWidth");
                // Converted back to the program units and rounded to the configured digits. For
                // example, 0.2 mm in mm with 3 digits is written as "0.2".
                double lineWidth = Math.Round(Settings.ConvertUnits(Units.uMM, ProgramUnits, shape.LineWidth), digits);
                lineWidthAttribute.Value = lineWidth.ToString(cultureInfo);
                shapeElement.Attributes.Append(lineWidthAttribute);
            }
        }

        XmlAttribute selectedAttribute = _xmlDoc.CreateAttribute("Selected");
        selectedAttribute.Value = "Y";
        // New shapes stay selected in the saved file.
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
        // -1 means no group, so no Group attribute is written.
        if (groupNumber > -1)
        {
            XmlAttribute groupAttribute = _xmlDoc.CreateAttribute("Group");
            groupAttribute.Value = groupNumber.ToString();
            shapeElement.Attributes.Append(groupAttribute);
        }
        // Appending after the existing shapes keeps the indices of earlier nodes unchanged.
        _shapesNode?.AppendChild(shapeElement);
    }

    /// <summary>
    /// Update the XML DOM to reflect the new state of the board shapes and save
    /// the new XML to the file. PCB grouping is as follows:
    /// If there are more than one shape (dash or dot), group them.
    /// </summary>
    /// <param name="shapes">A queue of shapes that are one or more points that make up one shape.</param>
    public override void MakeGroupedShapes(List<ShapeBase> shapes)
    {
        // A single segment stays ungrouped.
        int groupNumber = -1;
        int digits = Settings.Precision[ProgramUnits];

        if (shapes.Count > 1)
        {
            // Increased before use, so the first new Id is the previous highest plus one. With
            // existing Ids 2 and 5, the new groups get 6, 7 and so on.
            _nextGroupNumber++;
            groupNumber = _nextGroupNumber;

            // Board groups carry no position attributes, unlike pattern groups.
            XmlElement newGroup = _xmlDoc.CreateElement("Group");

            XmlAttribute idAttribute = _xmlDoc.CreateAttribute("Id");
            idAttribute.Value = _nextGroupNumber.ToString();
            newGroup.Attributes.Append(idAttribute);

            XmlAttribute selectedAttribute = _xmlDoc.CreateAttribute("Selected");
            selectedAttribute.Value = "Y";
            newGroup.Attributes.Append(selectedAttribute);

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
        // Create Groups under the board when the file had none. It must exist before
        // MakeGroupedShapes appends group elements.
        if (_groupsNode == null)
        {
            XmlElement groupsTop = _xmlDoc.CreateElement("Groups");
            _groupsNode = _boardNode?.AppendChild(groupsTop);
        }

        // The sources must be disabled before the dash shapes are appended, while the stored
        // indices still match, so the solid original does not remain beside its dashes.
        DisableAllParentsShapes();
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
        // Overwrites the source file after all lists are converted.
        _xmlDoc.Save(_xmlFileName);
    }

    /// <summary>
    /// Dash/dot  the selected shapes.
    /// </summary>
    public override void SaveDashDot()
    {
        // Same Groups setup as dashing, needed before any group is appended.
        if (_groupsNode == null)
        {
            XmlElement groupsTop = _xmlDoc.CreateElement("Groups");
            _groupsNode = _boardNode?.AppendChild(groupsTop);
        }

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
        // Overwrites the source file in place after all lists are converted.
        _xmlDoc.Save(_xmlFileName);
    }
}
