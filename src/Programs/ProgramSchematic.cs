/*
 * Loads the shapes of an XML document's Schematic section and writes dashed or dash-dot
 * replacements for them back into that same document. ReadXml must run first: it sets the
 * Schematic, Groups and Shapes nodes, raises _nextGroupNumber to the highest existing group Id,
 * and sorts every enabled and selected shape into one list per kind through MakeShape. SaveDash
 * and SaveDashDot then call DisableAllParentsShapes and pass each collected shape's pieces to
 * MakeGroupedShapes. MakeGroupedShapes gives a list of several pieces a new group Id and appends
 * each piece through AppendToShapesNode. Coordinates are converted from ProgramUnits to mm when
 * read and back to ProgramUnits when written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BelreLio.Shapes;

namespace BelreLio.Programs
{
   public class ProgramSchematic : ProgramBase
   {

      /// <summary>
      /// ReadXml sets this to the /Source/Schematic node. The save methods append a new Groups
      /// element to it when the document has none, so they depend on ReadXml having succeeded.
      /// </summary>
      private System.Xml.XmlNode? _schematicNode;
      public ProgramSchematic(string xmlFileName, System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement docRoot, Units units)
      : base(xmlFileName, xmlDoc, docRoot, units)
      {
      }

      /// <summary>
      /// Returns false with a message when the Schematic node is missing, the Shapes node is
      /// missing, or Shapes has no Shape children. On success errorMessage is empty and the lists
      /// hold only shapes that are both enabled and selected.
      /// </summary>
      public override bool ReadXml(out string errorMessage)
      {
         _schematicNode = _xmlDocRoot?.SelectSingleNode("/Source/Schematic");
         if (_schematicNode == null)
         {
            errorMessage = "No \"Schematic\" node.";
            return false;
         }

         // get the current max group number
         _groupsNode = _schematicNode?.SelectSingleNode("Groups");
         if (_groupsNode != null)
         {
            // get the "Group" nodes inside "Groups"
            var groupNodeList = _schematicNode?.SelectNodes("Groups/Group");
            if (groupNodeList != null)
            {
               foreach (System.Xml.XmlNode? node in groupNodeList)
               {
                  var attrId = node?.Attributes?["Id"]?.Value ?? "";
                  // Ids that do not parse are skipped, and the counter only ever grows. With Ids
                  // 3, 7 and 5 and a lower starting value, it ends at 7, so the next group
                  // MakeGroupedShapes creates is 8.
                  if (int.TryParse(attrId, out int parsedGroup) && _nextGroupNumber < parsedGroup)
                     _nextGroupNumber = parsedGroup;
               }
            }
         }

         // This runs before any MakeShape call, which looks up the "all" key as the fallback width
         // for shapes without a parsable LineWidth.
         Settings.DefaultLineWidth.Add("all", 0.25);

         _shapesNode = _schematicNode?.SelectSingleNode("Shapes");
         if (_shapesNode == null)
         {
            errorMessage = "No shapes in document.";
            return false;
         }

         // get the "Shape" nodes inside "Shapes"
         _shapesNodesList = _shapesNode?.SelectNodes("Shape");
         // A Shapes node with no Shape children is rejected with the same message as a missing
         // Shapes node.
         if (_shapesNodesList == null || _shapesNodesList?.Count == 0)
         {
            errorMessage = "No shapes in document.";
            return false;
         }

         // cnt is the position in the Shape node list. Each shape that gets built records it in
         // ShapeNodeIndex.
         for (int cnt = 0; cnt < _shapesNodesList?.Count; cnt++)
         {
            var shapeNode = _shapesNodesList[cnt];
            if (shapeNode == null || shapeNode.Attributes == null)
            {
               continue;
            }

            System.Xml.XmlNode? enabledAttr = shapeNode.Attributes.GetNamedItem("Enabled");
            // A missing Enabled attribute counts as enabled, and so does any value other than "N".
            bool enabled = enabledAttr == null || enabledAttr.Value != "N";

            System.Xml.XmlNode? selAttr = shapeNode.Attributes.GetNamedItem("Selected");
            // Selection must be explicit: only the value "Y" counts, and a missing attribute means
            // unselected.
            bool selected = selAttr != null && selAttr?.Value == "Y";

            if (enabled && selected)
            {
               var shape = MakeShape(shapeNode);
               if (shape != null)
               {
                  shape.ShapeNodeIndex = cnt;
                  // MakeShape creates only these five types, so every non-null shape lands in
                  // exactly one list.
                  switch (shape)
                  {
                     case Shapes.ShapeLine _:
                        LineShapes.Add(shape);
                        break;

                     case Shapes.ShapeArc _:
                        ArcShapes.Add(shape);
                        break;

                     case Shapes.ShapeRectangle _:
                        RectShapes.Add(shape);
                        break;

                     case Shapes.ShapeObround _:
                        ObroundShapes.Add(shape);
                        break;

                     case Shapes.ShapePolyline _:
                        PolylineShapes.Add(shape);
                        break;
                  }
               }
            }
         }

         errorMessage = "";
         return true;
      }

      /// <summary>
      /// Returns null when Type is missing or empty, when the type name is unknown, or when the
      /// point count does not fit the type. Line, Rectangle and Obround need exactly 2 points, Arc
      /// exactly 3, and Polyline at least 2.
      /// </summary>
      public override Shapes.ShapeBase? MakeShape(System.Xml.XmlNode shapeNode)
      {
         Shapes.ShapeBase? shape = null;

         System.Xml.XmlNode? typeAttr = shapeNode.Attributes?.GetNamedItem("Type");
         if (typeAttr == null) return null; // no shape type
         string sType = typeAttr?.Value ?? "";
         if (String.IsNullOrEmpty(sType)) return null; // no shape type

         System.Xml.XmlNode? sheetAttr = shapeNode.Attributes?.GetNamedItem("Sheet");
         // A missing or non-integer Sheet becomes -1, and the same default applies to Color, NetId
         // and BusId below.
         if (!int.TryParse(sheetAttr?.Value, out int sheet)) sheet = -1;

         if (!Settings.DefaultLineWidth.TryGetValue("all", out double defaultLineWidth)) 
            defaultLineWidth = 0;

         System.Xml.XmlNode? lineWidthAttr = shapeNode.Attributes?.GetNamedItem("LineWidth");
         double displayLineWidth;

         // A parsed LineWidth is in ProgramUnits and is converted to mm. The fallback default is
         // used as it is, without conversion.
         if (BelreLio.Settings.ParseDouble(lineWidthAttr?.Value, out double lineWidth))
            displayLineWidth = BelreLio.Settings.ConvertUnits(ProgramUnits, Units.uMM, lineWidth);
         else
            displayLineWidth = defaultLineWidth;

         System.Xml.XmlNode? colorAttr = shapeNode.Attributes?.GetNamedItem("Color");
         if (!int.TryParse(colorAttr?.Value, out int color)) color = -1;

         System.Xml.XmlNode? netIdAttr = shapeNode.Attributes?.GetNamedItem("NetId");
         if (!int.TryParse(netIdAttr?.Value, out int netId)) netId = -1;

         System.Xml.XmlNode? busIdAttr = shapeNode.Attributes?.GetNamedItem("BusId");
         if (!int.TryParse(busIdAttr?.Value, out int busId)) busId = -1;

         System.Xml.XmlNode? lockedAttr = shapeNode.Attributes?.GetNamedItem("Locked");
         // Locked is true only for the exact value "Y".
         bool locked = lockedAttr?.Value == "Y";

         List<Shapes.PointD> points = new();

         System.Xml.XmlNodeList? pointsNodeList = shapeNode.SelectNodes("Points/Point");
         if (pointsNodeList == null)
            return null;   // no points!

         // A point whose X or Y is missing or unparsable is dropped silently. This lowers the
         // count checked below, so a Line with one bad point yields null.
         foreach (System.Xml.XmlNode? pointNode in pointsNodeList)
         {
            if (pointNode == null) continue;
            var xAttr = pointNode?.Attributes?.GetNamedItem("X");
            var yAttr = pointNode?.Attributes?.GetNamedItem("Y");
            var sX = xAttr?.Value ?? "";
            var sY = yAttr?.Value ?? "";
            if (BelreLio.Settings.ParseDouble(sX, out double xPoint) && BelreLio.Settings.ParseDouble(sY, out double yPoint))
            {
               var xConvert = BelreLio.Settings.ConvertUnits(ProgramUnits, Units.uMM, xPoint);
               var yConvert = BelreLio.Settings.ConvertUnits(ProgramUnits, Units.uMM, yPoint);
               points.Add(new Shapes.PointD(xConvert, yConvert));
            }
         }

         // The type match is case-sensitive. A type with the wrong number of points leaves shape
         // null, and null is returned.
         switch (sType)
         {
            case "Line":
               if (points.Count == 2)
                  shape = new Shapes.ShapeLine(DotSizeAsLineWidth, AdjustDashSize, false, "", -1,
                     displayLineWidth, points) {
                     DefaultLineWidth = defaultLineWidth, Sheet = sheet, Color = color, NetId = netId, BusId = busId, Locked = locked };
               break;

            case "Arc":
               if (points.Count == 3)
                  shape = new Shapes.ShapeArc(DotSizeAsLineWidth, AdjustDashSize, false, "", -1,
                     displayLineWidth, points) {
                     DefaultLineWidth = defaultLineWidth, Sheet = sheet, Color = color, NetId = netId, BusId = busId, Locked = locked };
               break;

            case "Rectangle":
               if (points.Count == 2)
                  shape = new Shapes.ShapeRectangle(DotSizeAsLineWidth, AdjustDashSize, false, "", -1,
                     displayLineWidth, points) {
                     DefaultLineWidth = defaultLineWidth, Sheet = sheet, Color = color, NetId = netId, BusId = busId, Locked = locked };
               break;

            case "Obround":
               if (points.Count == 2)
                  shape = new Shapes.ShapeObround(DotSizeAsLineWidth, AdjustDashSize, false, "", -1,
                     displayLineWidth, points) {
                     DefaultLineWidth = defaultLineWidth, Sheet = sheet, Color = color, NetId = netId, BusId = busId, Locked = locked };
               break;

            case "Polyline":
               if (points.Count > 1)
                  shape = new Shapes.ShapePolyline(DotSizeAsLineWidth, AdjustDashSize, false, "", -1, 
                     displayLineWidth, points) {
                     DefaultLineWidth = defaultLineWidth, Sheet = sheet, Color = color, NetId = netId, BusId = busId, Locked = locked };
               break;
         }

         return shape;
      }

      /// <summary>
      /// Appends the shape as a new Shape element at the end of the Shapes node. Millimetre values
      /// are converted back to ProgramUnits and rounded to digits decimal places, mirroring what
      /// MakeShape reads.
      /// </summary>
      public override void AppendToShapesNode(Shapes.ShapeBase shape, int groupNumber, int digits)
      {
         // The en-US culture writes a period as the decimal separator whatever the machine's
         // culture is.
         var culture = CultureInfo.CreateSpecificCulture("en-US");

         System.Xml.XmlElement shapeElem = _xmlDoc.CreateElement("Shape");

         System.Xml.XmlAttribute typeAttr = _xmlDoc.CreateAttribute("Type");
         typeAttr.Value = shape.ShapeName;
         shapeElem.Attributes.Append(typeAttr);

         System.Xml.XmlAttribute sheetAttr = _xmlDoc.CreateAttribute("Sheet");
         sheetAttr.Value = shape.Sheet.ToString();
         shapeElem.Attributes.Append(sheetAttr);

         // lineWidth
         if (!shape.Filled && Math.Abs(shape.DefaultLineWidth - shape.LineWidth) > PointD.Precision)
         {
            System.Xml.XmlAttribute lineWidthAttr = _xmlDoc.CreateAttribute("LineWidth");
            double dLineWidth = Math.Round(Settings.ConvertUnits(BelreLio.Units.uMM, ProgramUnits, shape.LineWidth), digits);
            lineWidthAttr.Value = dLineWidth.ToString(culture);
            shapeElem.Attributes.Append(lineWidthAttr);
         }

         // Color
         System.Xml.XmlAttribute colorAttr = _xmlDoc.CreateAttribute("Color");
         // Color is always written, even when it is -1.
         colorAttr.Value = shape.Color.ToString();
         shapeElem.Attributes.Append(colorAttr);

         // netId
         if (shape.NetId > -1)
         {
            System.Xml.XmlAttribute netIdAttr = _xmlDoc.CreateAttribute("NetId");
            netIdAttr.Value = shape.NetId.ToString();
            shapeElem.Attributes.Append(netIdAttr);
         }

         // busId
         if (shape.BusId > -1)
         {
            System.Xml.XmlAttribute busIdAttr = _xmlDoc.CreateAttribute("BusId");
            busIdAttr.Value = shape.BusId.ToString();
            shapeElem.Attributes.Append(busIdAttr);
         }

         // New shapes are marked selected and, below, enabled, so a later ReadXml on the saved
         // file would collect them.
         System.Xml.XmlAttribute selectedAttr = _xmlDoc.CreateAttribute("Selected");
         selectedAttr.Value = "Y";
         shapeElem.Attributes.Append(selectedAttr);

         System.Xml.XmlAttribute lockedAttr = _xmlDoc.CreateAttribute("Locked");
         lockedAttr.Value = shape.Locked ? "Y" : "N";
         shapeElem.Attributes.Append(lockedAttr);

         System.Xml.XmlAttribute enabledAttr = _xmlDoc.CreateAttribute("Enabled");
         enabledAttr.Value = "Y"; // all these shapes are enabled
         shapeElem.Attributes.Append(enabledAttr);

         // A shape with no points gets no Points element, and MakeShape would return null for it
         // on a later read.
         if (shape.Points.Count > 0)
         {
            System.Xml.XmlElement pointsElem = _xmlDoc.CreateElement("Points");

            foreach (PointD pt in shape.Points)
            {
               double x = Math.Round(Settings.ConvertUnits(BelreLio.Units.uMM, ProgramUnits, pt.X), digits);
               double y = Math.Round(Settings.ConvertUnits(BelreLio.Units.uMM, ProgramUnits, pt.Y), digits);

               System.Xml.XmlElement pointElem = _xmlDoc.CreateElement("Point");
               System.Xml.XmlAttribute xAttr = _xmlDoc.CreateAttribute("X");
               xAttr.Value = x.ToString(culture);
               pointElem.Attributes.Append(xAttr);

               System.Xml.XmlAttribute yAttr = _xmlDoc.CreateAttribute("Y");
               yAttr.Value = y.ToString(culture);
               pointElem.Attributes.Append(yAttr);

               pointsElem.AppendChild(pointElem);
            }

            shapeElem.AppendChild(pointsElem);
         }

         // A value of -1 means the shape is ungrouped, and no Group attribute is written.
         if (groupNumber > -1)
         {
            System.Xml.XmlAttribute groupAttr = _xmlDoc.CreateAttribute("Group");
            groupAttr.Value = groupNumber.ToString();
            shapeElem.Attributes.Append(groupAttr);
         }

         // If ReadXml never set _shapesNode, the element is built but not attached to the
         // document.
         _shapesNode?.AppendChild(shapeElem);
      }

      /// <summary>
      /// An empty or one-element list is written ungrouped. Two or more shapes get a new Id one
      /// above the current maximum, stored both in a new Group element and in each shape's Group
      /// attribute. For example, with a maximum of 7, three dash pieces all get Group 8 and
      /// _nextGroupNumber becomes 8.
      /// </summary>
      public override void MakeGroupedShapes(List<Shapes.ShapeBase> shapes)
      {
         int groupNumber = -1;

         // Looks up the number of decimal places used for every coordinate and width written in
         // ProgramUnits.
         int digits = Settings.Precision[ProgramUnits];

         if (shapes.Count > 1)
         {
            _nextGroupNumber++;
            groupNumber = _nextGroupNumber;

            System.Xml.XmlElement groupElem = _xmlDoc.CreateElement("Group");

            System.Xml.XmlAttribute groupAttr = _xmlDoc.CreateAttribute("Id");
            groupAttr.Value = _nextGroupNumber.ToString();
            groupElem.Attributes.Append(groupAttr);

            System.Xml.XmlAttribute enabledAttr = _xmlDoc.CreateAttribute("Enabled");
            enabledAttr.Value = "Y";
            groupElem.Attributes.Append(enabledAttr);

            System.Xml.XmlAttribute selectedAttr = _xmlDoc.CreateAttribute("Selected");
            selectedAttr.Value = "Y";
            groupElem.Attributes.Append(selectedAttr);

            // _groupsNode is non-null here after ReadXml found a Groups node or a save method
            // created one.
            _groupsNode?.AppendChild(groupElem);
         }

         foreach (Shapes.ShapeBase shape in shapes)
            AppendToShapesNode(shape, groupNumber, digits);
      }

      /// <summary>
      /// Creates the Groups element if it is absent and calls DisableAllParentsShapes. It then
      /// writes the dashed pieces of every collected shape, list by list, and saves the whole
      /// document to the file name it was built with.
      /// </summary>
      public override void SaveDash()
      {
         // This must happen before MakeGroupedShapes, which appends new Group elements to
         // _groupsNode.
         if (_groupsNode == null)
         {
            var groupsElem = _xmlDoc.CreateElement("Groups");
            _groupsNode = _schematicNode?.AppendChild(groupsElem);
         }

         DisableAllParentsShapes();

         // Each source shape produces its own list of pieces, so each shape that is split into
         // several pieces gets its own group.
         foreach (Shapes.ShapeBase shape in LineShapes)
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));

         foreach (Shapes.ShapeBase shape in ArcShapes)
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));

         foreach (Shapes.ShapeBase shape in RectShapes)
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));

         foreach (Shapes.ShapeBase shape in ObroundShapes)
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));

         foreach (Shapes.ShapeBase shape in PolylineShapes)
            MakeGroupedShapes(shape.Dash(DashSize, SpaceSize));

         // The file on disk is written only once, after every list has been processed.
         _xmlDoc.Save(_xmlFileName);
      }

      /// <summary>
      /// Follows the same steps as SaveDash, but the pieces come from DashDot, which also takes
      /// DotSize.
      /// </summary>
      public override void SaveDashDot()
      {
         if (_groupsNode == null)
         {
            var groupsElem = _xmlDoc.CreateElement("Groups");
            _groupsNode = _schematicNode?.AppendChild(groupsElem);
         }

         DisableAllParentsShapes();

         foreach (Shapes.ShapeBase shape in LineShapes)
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));

         foreach (Shapes.ShapeBase shape in ArcShapes)
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));

         foreach (Shapes.ShapeBase shape in RectShapes)
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));

         foreach (Shapes.ShapeBase shape in ObroundShapes)
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));

         foreach (Shapes.ShapeBase shape in PolylineShapes)
            MakeGroupedShapes(shape.DashDot(DashSize, SpaceSize, DotSize));

         _xmlDoc.Save(_xmlFileName);
      }

   }
}
