/*
 * Loads a component library document that must hold exactly one Component with exactly one part.
 * It parses that part's shapes into the per-kind lists, converting lengths to millimetres.
 * SaveDash or SaveDashDot then marks every source shape Enabled="N" and appends the dashed pieces
 * of each shape as new Shape elements. Pieces of the same source share a new Group whose Id is one
 * above the highest existing Id. The edited document is written back to the file it came from. The
 * expected call order is ReadXml, which must return true, then one of the save methods.
 */
using System.Xml;
using System.Globalization;

using BelreLio.Shapes;

namespace BelreLio.Programs
{
    public class ProgramCompEdit : ProgramBase
    {
        /// <summary>
        /// Set only by ReadXml. The save methods append a Groups element to it when the part has
        /// none.
        /// </summary>
        private XmlNode _partNode; // there is one 'Part' node

        public ProgramCompEdit(string xmlFileName, XmlDocument xmlDoc, XmlElement docRoot, Units units) : 
            base(xmlFileName, xmlDoc, docRoot, units)
        {
        }

        /// <summary>
        /// Returns false with a message on the first structural problem it finds. On success it
        /// returns true with an empty message and the shape lists are filled.
        /// </summary>
        public override bool ReadXml(out string errorMessage)
        {
            XmlNode? componentsNode = _xmlDocRoot?.SelectSingleNode("/Library/Components");
            if (componentsNode == null)
            {
                errorMessage = "No \"Components\" node.";
                return false;
            }

            XmlNodeList? listComponents = componentsNode?.SelectNodes("Component");
            if (listComponents == null || listComponents.Count == 0)
            {
                errorMessage = "No components in document.";
                return false;
            }

            // Only a single component can be edited, so a library with two or more is rejected
            // rather than edited partially.
            if (listComponents.Count > 1)
            {
                errorMessage = "More than one component in document.";
                return false;
            }
            
            XmlNode? component = listComponents.Item(0);
            if (component == null || component.ChildNodes.Count == 0)
            {
                errorMessage = "No component in document.";
                return false;
            }

            // The component's only child node is taken as its part. Any second child, of any kind,
            // makes the document invalid.
            if (component.ChildNodes.Count > 1)
            {
                errorMessage = "More than one part in document.";
                return false;
            }
            
            _partNode = component.ChildNodes[0];
            
            // Finds the highest numeric group Id so new groups do not collide. For example, Ids 0,
            // 3 and 5 leave _nextGroupNumber at 5, and the first new group becomes 6. Ids that do
            // not parse are skipped.
            _groupsNode = _partNode?.SelectSingleNode("Groups");
            if (_groupsNode != null)
            {
                XmlNodeList? groupsList = _partNode?.SelectNodes("Groups/Group");
                if (groupsList != null)
                {
                    foreach (XmlNode node in groupsList)
                    {
                        if (int.TryParse(node.Attributes?["Id"]?.Value ?? "", out int number))
                        {
                            if (_nextGroupNumber < number)
                            {
                                _nextGroupNumber = number;
                            }
                        }
                    }
                }
            }

            // Default line width for symbols, in millimetres. MakeShape uses it when a shape has
            // no LineWidth attribute, and AppendToShapesNode compares against it to decide whether
            // to write LineWidth.
            Settings.DefaultLineWidth.Add("symbol", 0.25);

            _shapesNode = _partNode?.SelectSingleNode("Shapes");
            if (_shapesNode == null)
            {
                errorMessage = "No shapes in component part.";
                return false;
            }

            _shapesNodesList = _partNode?.SelectNodes("Shapes/Shape");
            if (_shapesNodesList == null || _shapesNodesList?.Count == 0)
            {
                errorMessage = "No shapes in component part.";
                return false;
            }

            // The loop index is the node's position in _shapesNodesList. It is stored in
            // ShapeNodeIndex so DisableShapeNode can find the same node later. Nodes that
            // MakeShape rejects are skipped and end up in no list.
            for (int i = 0; i < _shapesNodesList?.Count; i++)
            {
                XmlNode? shapeNode = _shapesNodesList[i];
                if (shapeNode == null) continue;
                if (shapeNode.Attributes == null) continue;

                ShapeBase? shape = MakeShape(shapeNode);
                if (shape != null)
                {
                    shape.ShapeNodeIndex = i;
                    
                    if (shape is ShapeLine)
                    {
                        LineShapes.Add(shape);
                    }
                    else if (shape is ShapeArc)
                    {
                        ArcShapes.Add(shape);
                    }
                    else if (shape is ShapeArrow) 
                    { 
                        ArrowShapes.Add(shape); 
                    }
                    else if (shape is ShapeRectangle) 
                    { 
                        RectShapes.Add(shape); 
                    }
                    else if (shape is ShapeObround) 
                    { 
                        ObroundShapes.Add(shape); 
                    }
                    else if (shape is ShapePolyline) 
                    { 
                        PolylineShapes.Add(shape); 
                    }
                }
            }

            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Builds one shape from a Shape node, with point coordinates and line width converted from
        /// program units to millimetres. It returns null for a missing or empty Type, an unknown
        /// Type, or a point count that the type does not allow.
        /// </summary>
        public override ShapeBase? MakeShape(XmlNode shapeNode)
        {
            ShapeBase? shape = null;
            int layId = -1; // not used 

            XmlNode? type = shapeNode.Attributes?.GetNamedItem("Type");
            if (type == null)
            {
                return null;
            }
            string typeName = type?.Value ?? "";
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }
            
            bool locked = false;
            // Only the exact value "Y" locks the shape. Any other value, or a missing attribute,
            // leaves it unlocked.
            XmlNode? lockedAtt = shapeNode.Attributes?.GetNamedItem("Locked");
            if (lockedAtt != null)
            {
                locked = (lockedAtt?.Value ?? "N") == "Y";
            }
            
            double defLw;
            if (!Settings.DefaultLineWidth.TryGetValue("symbol", out defLw))
            {
                defLw = 0d;
            }

            double lw;
            // A LineWidth that is missing or does not parse falls back to the symbol default,
            // which is already in millimetres and so is not converted.
            if (BelreLio.Settings.ParseDouble(shapeNode.Attributes?.GetNamedItem("LineWidth")?.Value, out double lwValue))
            {
                lw = BelreLio.Settings.ConvertUnits(ProgramUnits, Units.uMM, lwValue);
            }
            else
            {
                lw = defLw;
            }
            
            var pts = new List<PointD>();
            XmlNodeList? listNodes = shapeNode.SelectNodes("Points/Point");
            if (listNodes == null) return null;
            foreach (XmlNode point in listNodes)
            {
                if (point == null) continue;
                
                XmlNode? xNode = point?.Attributes?.GetNamedItem("X");
                XmlNode? yNode = point?.Attributes?.GetNamedItem("Y");
                string x = xNode?.Value ?? "";
                string y = yNode?.Value ?? "";
                // A point whose X or Y fails to parse is dropped without an error. The point-count
                // checks below therefore count only the valid points. For example, a Line with one
                // bad point out of two gives null.
                if (BelreLio.Settings.ParseDouble(x, out double xValue) && BelreLio.Settings.ParseDouble(y, out double yValue))
                {
                    double xConvert = BelreLio.Settings.ConvertUnits(ProgramUnits, Units.uMM, xValue);
                    double yConvert = BelreLio.Settings.ConvertUnits(ProgramUnits, Units.uMM, yValue);
                    pts.Add(new PointD(xConvert, yConvert));
                }
            }
            
            switch (typeName)
            {
                case "Line":
                    {
                        // Lines, arrows, rectangles and obrounds need exactly two points, and an
                        // arc needs exactly three. Any other count leaves shape null.
                        if (pts.Count != 2) break;
                        shape = new ShapeLine(DotSizeAsLineWidth, 
                                              AdjustDashSize,
                                              false, 
                                              "",
                                              layId, 
                                              lw, 
                                              pts)
                        { 
                            DefaultLineWidth = defLw, 
                            Locked = locked 
                        };
                        break;
                    }
                case "Arc":
                    {
                        if (pts.Count != 3) break;
                        shape = new ShapeArc(DotSizeAsLineWidth, 
                                             AdjustDashSize,
                                             false,
                                             "",
                                             layId, 
                                             lw, 
                                             pts)
                        { 
                            DefaultLineWidth = defLw, 
                            Locked = locked 
                        };
                        break;
                    }
                case "Arrow":
                    {
                        if (pts.Count != 2) break;
                        shape = new ShapeArrow(DotSizeAsLineWidth, 
                                               AdjustDashSize,
                                               false,
                                               "", 
                                               layId, 
                                               lw, 
                                               pts)
                        { 
                            DefaultLineWidth = defLw, 
                            Locked = locked 
                        };
                        break;
                    }
                case "Rectangle":
                    {
                        if (pts.Count != 2) break;
                        shape = new ShapeRectangle(DotSizeAsLineWidth, 
                                                   AdjustDashSize,
                                                   false,
                                                   "", 
                                                   layId, 
                                                   lw, 
                                                   pts)
                        { 
                            DefaultLineWidth = defLw, 
                            Locked = locked 
                        };
                        break;
                    }
                case "Obround":
                    {
                        if (pts.Count != 2) break;
                        shape = new ShapeObround(DotSizeAsLineWidth, 
                                                 AdjustDashSize,
                                                 false,
                                                 "", 
                                                 layId, 
                                                 lw, 
                                                 pts)
                        { 
                            DefaultLineWidth = defLw, 
                            Locked = locked 
                        };
                        break;
                    }
                case "Polyline":
                    {
                        // A polyline accepts any count of two or more.
                        if (pts.Count > 1) // minimum is 2 points
                        {
                            shape = new ShapePolyline(DotSizeAsLineWidth, 
                                                      AdjustDashSize,
                                                      false,
                                                      "", 
                                                      layId,
                                                      lw, 
                                                      pts)
                            { 
                                DefaultLineWidth = defLw, 
                                Locked = locked 
                            };
                        }
                        break;
                    }
            }

            return shape;
        }
        
        /// <summary>
        /// Writes a new Shape element with the type name, Locked as "Y" or "N", and Selected="Y".
        /// It also writes points converted from millimetres back to program units and rounded to
        /// digits decimals. Group is added only when groupNumber is not -1.
        /// </summary>
        public override void AppendToShapesNode(ShapeBase shape, int groupNumber, int digits)
        {
            // we will need decimal point
            var ci = CultureInfo.CreateSpecificCulture("en-US");
            
            XmlElement shapeEl = _xmlDoc.CreateElement("Shape");

            XmlAttribute shTypeAtt = _xmlDoc.CreateAttribute("Type");
            shTypeAtt.Value = shape.ShapeName;
            shapeEl.Attributes.Append(shTypeAtt);

            XmlAttribute lockedAtt = _xmlDoc.CreateAttribute("Locked");
            lockedAtt.Value = shape.Locked ? "Y" : "N";
            shapeEl.Attributes.Append(lockedAtt);

            // LineWidth is written only for unfilled shapes whose width differs from the default
            // by more than PointD.Precision. Otherwise it is omitted, so reading it back yields
            // the default.
            if (shape.Filled == false)
            {
                // For example, with a default of 0.25 and a width of 0.25 nothing is written. A
                // width of 0.5 in a file using millimetres is written as "0.5".
                if (Math.Abs(shape.DefaultLineWidth - shape.LineWidth) > PointD.Precision)
                {
                    XmlAttribute lineWidthAtt = _xmlDoc.CreateAttribute("LineWidth");
                    lineWidthAtt.Value = Math.Round(BelreLio.Settings.ConvertUnits(Units.uMM, ProgramUnits, shape.LineWidth), digits).ToString(ci);
                    shapeEl.Attributes.Append(lineWidthAtt);
                }
            }

            XmlAttribute selected = _xmlDoc.CreateAttribute("Selected");
            selected.Value = "Y";
            shapeEl.Attributes.Append(selected);

            // A shape with no points gets no Points element at all.
            if (shape.Points.Count > 0)
            {
                XmlElement pointsEl = _xmlDoc.CreateElement("Points");
                foreach (var pt in shape.Points)
                {
                    double xValue = Math.Round(BelreLio.Settings.ConvertUnits(Units.uMM, ProgramUnits, pt.X), digits);
                    double yValue = Math.Round(BelreLio.Settings.ConvertUnits(Units.uMM, ProgramUnits, pt.Y), digits);

                    XmlElement ptEl = _xmlDoc.CreateElement("Point");
                    XmlAttribute xAtt = _xmlDoc.CreateAttribute("X");
                    xAtt.Value = xValue.ToString(ci);
                    ptEl.Attributes.Append(xAtt);

                    XmlAttribute yAtt = _xmlDoc.CreateAttribute("Y");
                    yAtt.Value = yValue.ToString(ci);
                    ptEl.Attributes.Append(yAtt);

                    pointsEl.AppendChild(ptEl);
                }
                shapeEl.AppendChild(pointsEl);
            }

            if (groupNumber > -1)
            {
                XmlAttribute gAtt = _xmlDoc.CreateAttribute("Group");
                gAtt.Value = groupNumber.ToString();
                shapeEl.Attributes.Append(gAtt);
            }

            _shapesNode?.AppendChild(shapeEl);
        }

        /// <summary>
        /// Appends the pieces cut from one source shape. When there are two or more pieces, it
        /// first creates a Group with the next Id and places that group at the centre of the
        /// pieces' combined bounding box. Each piece is then tagged with that Id. A single piece is
        /// appended ungrouped, and an empty list appends nothing.
        /// </summary>
        public override void MakeGroupedShapes(List<ShapeBase> shapes)
        {
            int groupNo = -1;
            // Decimal places for the program's units, used to round every written coordinate and
            // width.
            int digits = Settings.Precision[ProgramUnits];
            // A fixed culture keeps the decimal separator a dot whatever the machine's locale is.
            var ci = CultureInfo.CreateSpecificCulture("en-US"); // for decimal point

            if (shapes.Count > 1)
            {
                // The counter is incremented before use, so the first group made after ReadXml
                // takes the highest existing Id plus one.
                _nextGroupNumber++;
                groupNo = _nextGroupNumber;

                XmlElement groupEl = _xmlDoc.CreateElement("Group");

                XmlAttribute groupAtt = _xmlDoc.CreateAttribute("Id");
                groupAtt.Value = _nextGroupNumber.ToString();
                groupEl.Attributes.Append(groupAtt);

                XmlAttribute selected = _xmlDoc.CreateAttribute("Selected");
                selected.Value = "Y";
                groupEl.Attributes.Append(selected);

                // The box starts from the first piece and is merged with every piece, so it covers
                // them all.
                ShapeBoundingBox bbox = shapes[0].BoundingBox();
                foreach (ShapeBase shape in shapes)
                {
                    bbox.Merge(shape.BoundingBox());
                }
                PointD centre = bbox.Centre();

                XmlAttribute xAtt = _xmlDoc.CreateAttribute("X");
                // The group centre is converted back to program units but, unlike point
                // coordinates, it is not rounded.
                xAtt.Value = BelreLio.Settings.ConvertUnits(Units.uMM, ProgramUnits, centre.X).ToString(ci);
                groupEl.Attributes.Append(xAtt);

                XmlAttribute yAtt = _xmlDoc.CreateAttribute("Y");
                yAtt.Value = BelreLio.Settings.ConvertUnits(Units.uMM, ProgramUnits, centre.Y).ToString(ci);
                groupEl.Attributes.Append(yAtt);

                _groupsNode?.AppendChild(groupEl);
            }

            foreach (ShapeBase shape in shapes)
            {
                AppendToShapesNode(shape, groupNo, digits);
            }
        }
        
        /// <summary>
        /// Replaces every parsed shape with its dashed pieces in the document, then saves the
        /// document to the file it was read from.
        /// </summary>
        public override void SaveDash()
        {
            // in symbol, must be
            if (_groupsNode == null)
            {
                XmlElement groupsEl = _xmlDoc.CreateElement("Groups");
                // The Groups node must exist before MakeGroupedShapes runs. Otherwise the
                // null-conditional append of each Group element would drop it silently.
                _groupsNode = _partNode?.AppendChild(groupsEl);
            }

            // all original shapes have to be 'disabled' - forever 
            DisableAllParentsShapes();

            // Each source shape is dashed separately, and its pieces become one group. New
            // elements are appended after the originals, which stay in the document but are
            // disabled.
            foreach (var shape in LineShapes)
            {
                MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
            }

            foreach (var shape in ArcShapes)
            {
                MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
            }

            foreach (var shape in ArrowShapes)
            {
                MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
            }

            foreach (var shape in RectShapes)
            {
                MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
            }

            foreach (var shape in ObroundShapes)
            {
                MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
            }

            foreach (var shape in PolylineShapes)
            {
                MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));
            }

            // Overwrites the source file with the edited document.
            _xmlDoc.Save(_xmlFileName);
        }

        /// <summary>
        /// Same sequence as SaveDash, but each shape is cut into dash-dot pieces that use DotSize
        /// as well.
        /// </summary>
        public override void SaveDashDot()
        {
            // in symbol, must be
            if (_groupsNode == null)
            {
                XmlElement groupsEl = _xmlDoc.CreateElement("Groups");
                _groupsNode = _partNode?.AppendChild(groupsEl);
            }

            // all original shapes have to be 'disabled' - forever 
            DisableAllParentsShapes();

            foreach (var shape in LineShapes)
            {
                MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
            }

            foreach (var shape in ArcShapes)
            {
                MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
            }

            foreach (var shape in ArrowShapes)
            {
                MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
            }

            foreach (var shape in RectShapes)
            {
                MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
            }

            foreach (var shape in ObroundShapes)
            {
                MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
            }

            foreach (var shape in PolylineShapes)
            {
                MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));
            }

            _xmlDoc.Save(_xmlFileName);
        }

        /// <summary>
        /// Adds arrows to the base method's disabling, because this program reads arrows and the
        /// base method skips them.
        /// </summary>
        public override void DisableAllParentsShapes()
        {
            base.DisableAllParentsShapes();

            foreach (var shape in ArrowShapes)
            {
                DisableShapeNode(shape.ShapeNodeIndex);
            }
        }
    }
}
