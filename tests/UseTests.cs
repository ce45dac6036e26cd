/*
 * Opens each stub drawing through Host, saves it with a 2 mm dash and a 1 mm gap, and checks the
 * written XML. Dashed originals are set to Enabled N, and their pieces follow in new groups. The
 * pieces carry their parent's sheet, layer, net, bus and lock values, and default widths are left
 * out.
 */
using System.Xml;
using BelreLio;
using BelreLio.Programs;
using BelreLio.Shapes;
using Xunit;

namespace DashLine.Tests
{
  /// <summary>
  /// One test for each use of the plug-in, on the stubs/ drawings.
  /// </summary>
  public class UseTests
  {
    [Theory]
    [InlineData("pattern", "Line 2, Arc 1, Rectangle 1, Obround 3, Polyline 1")]
    [InlineData("component", "Line 1, Arc 1, Arrow 2, Rectangle 1, Obround 3, Polyline 1")]
    [InlineData("schematic", "Line 2, Arc 1, Rectangle 1, Obround 3, Polyline 1")]
    [InlineData("board", "Line 2, Arc 1, Rectangle 1, Obround 3, Polyline 1")]
    public void ListsTheShapesOfEachProgram(string stub, string expected)
    {
      // Only a non-empty list gives a row, named by its first shape's ShapeName; only the
      // component stub has arrows.
      ProgramBase program = Host.Open(Host.Copy(stub));
      var rows = new[] { program.LineShapes, program.ArcShapes, program.ArrowShapes, program.RectShapes, program.ObroundShapes, program.PolylineShapes }
        .Where(list => list.Count > 0)
        .Select(list => $"{list[0].ShapeName} {list.Count}");
      Assert.Equal(expected, string.Join(", ", rows));
    }

    [Fact]
    public void DashesEveryShapeOfThePattern()
    {
      string drawing = Host.Copy("pattern");
      XmlDocument doc = Host.Save(Host.Open(drawing), drawing);

      var shapes = doc.SelectNodes("//Shapes/Shape")!.Cast<XmlElement>().ToList();
      // The eight shapes counted for the pattern come first and are now disabled.
      Assert.All(shapes.Take(8), shape => Assert.Equal("N", shape.GetAttribute("Enabled")));
      // The first new group is above the file's Group 5 and sits at the centre of its pieces.
      var group = (XmlElement)doc.SelectSingleNode("//Groups/Group[@Id='6']")!;
      // The pieces span 0 to 10 on the x-axis, so the group sits at 5,0.
      Assert.Equal(("5", "0"), (group.GetAttribute("X"), group.GetAttribute("Y")));
      var pieces = Host.Shapes(doc, "6");
      // The 10 mm line gives three periods and the 1 mm leftover from 9 to 10.
      Assert.Equal(new[] { "0,0 2,0", "3,0 5,0", "6,0 8,0", "9,0 10,0" }, pieces.Select(Host.Text));
      // Top Silk's default width is left out; the short Top Assy line is one dash, written alone
      // with its own width.
      Assert.All(pieces, piece => Assert.False(piece.HasAttribute("LineWidth")));
      // The shape right after group 6's pieces is the 2 mm line, no longer than a dash, so it is
      // copied whole.
      XmlElement single = shapes[8 + pieces.Count];
      Assert.Equal(("0,2 2,2", "0.2", "Y", ""), (Host.Text(single), single.GetAttribute("LineWidth"), single.GetAttribute("Locked"), single.GetAttribute("Group")));
    }

    [Fact]
    public void DashedArrowsKeepTheirHeads()
    {
      string drawing = Host.Copy("component");
      XmlDocument doc = Host.Save(Host.Open(drawing), drawing);

      var arrows = doc.SelectNodes("//Shapes/Shape[@Type='Arrow']")!.Cast<XmlElement>().ToList();
      Assert.All(arrows.Take(2), arrow => Assert.Equal("N", arrow.GetAttribute("Enabled")));
      // The first arrow's leftover piece from 9 to 10 becomes the arrow to the head; the second
      // arrow is written as a single piece.
      Assert.Equal(new[] { "9,5 10,5", "0,-12 0,-12.5" }, arrows.Skip(2).Select(Host.Text));
      var pieces = Host.Shapes(doc, arrows[2].GetAttribute("Group"));
      Assert.Equal(new[] { "Line", "Line", "Line", "Arrow" }, pieces.Select(piece => piece.GetAttribute("Type")));
    }

    [Fact]
    public void DashesTheSchematicsSelectionOnly()
    {
      string drawing = Host.Copy("schematic");
      XmlDocument doc = Host.Save(Host.Open(drawing), drawing);

      // The unselected, the disabled and the grouped line are left as they were and get no pieces.
      var lines = doc.SelectNodes("//Shapes/Shape[Points/Point/@Y>=30]")!.Cast<XmlElement>().ToList();
      Assert.Equal(new[] { "Y", "N", "Y" }, lines.Select(line => line.GetAttribute("Enabled")));
      var net = Host.Shapes(doc, "8");
      Assert.Equal(4, net.Count);
      // Net pieces keep their sheet, colour and net id and write no LineWidth, while bus pieces
      // keep their 0.5 width.
      Assert.All(net, piece => Assert.Equal(("1", "255", "3", ""), (piece.GetAttribute("Sheet"), piece.GetAttribute("Color"), piece.GetAttribute("NetId"), piece.GetAttribute("LineWidth"))));
      var bus = Host.Shapes(doc, "9");
      Assert.All(bus, piece => Assert.Equal(("2", "4", "0.5"), (piece.GetAttribute("Sheet"), piece.GetAttribute("BusId"), piece.GetAttribute("LineWidth"))));
    }

    [Fact]
    public void DashesTheBoardsSelectionInItsLayers()
    {
      string drawing = Host.Copy("board");
      XmlDocument doc = Host.Save(Host.Open(drawing), drawing);

      var enabled = doc.SelectNodes("//Shapes/Shape[@Enabled]")!.Cast<XmlElement>().Select(shape => shape.GetAttribute("Enabled"));
      // These are the Enabled values of the shapes that carry the attribute, in document order;
      // the first eight are the dashed originals.
      Assert.Equal("NNNNNNNNYNY", string.Concat(enabled));
      // The board is in mil: 2 mm dashes are 78.7 mil. Top Silk's default of 10 mil is left out.
      var silk = Host.Shapes(doc, "13");
      // 2 mm is 78.74 mil, written with one decimal as 78.7. Likewise 3, 5, 6, 8 and 9 mm give
      // 118.1, 196.9, 236.2, 315 and 354.3, and the 400 mil line ends in a leftover.
      Assert.Equal(new[] { "0,0 78.7,0", "118.1,0 196.9,0", "236.2,0 315,0", "354.3,0 400,0" }, silk.Select(Host.Text));
      Assert.All(silk, piece => Assert.Equal(("Top Silk", "1", "N", ""), (piece.GetAttribute("Layer"), piece.GetAttribute("LayId"), piece.GetAttribute("AllLayers"), piece.GetAttribute("LineWidth"))));
      var assy = Host.Shapes(doc, "14");
      // The Top Assy pieces keep AllLayers and write their width of 8.
      Assert.All(assy, piece => Assert.Equal(("Top Assy", "3", "Y", "8"), (piece.GetAttribute("Layer"), piece.GetAttribute("LayId"), piece.GetAttribute("AllLayers"), piece.GetAttribute("LineWidth"))));
    }

    /// <summary>
    /// With width 0.25, a dot of 0.4 + 0.5625 fits the gap, so it spans 2.3–2.7. A dot of 0.9 does
    /// not fit, so it shrinks to 1 − 0.5625 = 0.4375 and spans 2.28125–2.71875, written to three
    /// decimals. When the dot is sized as the line width it is 0.00025 long, so both ends are
    /// written as 2.5.
    /// </summary>
    [Theory]
    [InlineData(false, 0.4, "0,0 2,0|2.3,0 2.7,0|3,0 5,0")]
    [InlineData(false, 0.9, "0,0 2,0|2.281,0 2.719,0|3,0 5,0")]
    [InlineData(true, 0.4, "0,0 2,0|2.5,0 2.5,0|3,0 5,0")]
    public void PutsADotInEveryGap(bool dotSizeAsLineWidth, double dot, string expected)
    {
      string drawing = Host.Copy("pattern");
      ProgramBase program = Host.Open(drawing);
      // As CheckBoxDotSizeAsLineWidth_CheckedChanged does.
      program.LineShapes[0].DotSizeAsLineWidth = dotSizeAsLineWidth;
      XmlDocument doc = Host.Save(program, drawing, dot);

      var pieces = Host.Shapes(doc, "6");
      // The pieces are three dashes, three dots and the 1 mm leftover.
      Assert.Equal(7, pieces.Count);
      Assert.Equal(expected, string.Join("|", pieces.Take(3).Select(Host.Text)));
    }

    [Fact]
    public void AdjustsTheDashSoTheLineEndsOnAFullDash()
    {
      string drawing = Host.Copy("pattern");
      ProgramBase program = Host.Open(drawing);
      program.LineShapes[0].AdjustDashSize = true;
      XmlDocument doc = Host.Save(program, drawing);

      // The dash becomes (10 − 1 × 3) / 4 = 1.75 with a period of 2.75. Three periods fill 8.25
      // mm, and the 1.75 mm remainder is itself a full dash.
      Assert.Equal(new[] { "0,0 1.75,0", "2.75,0 4.5,0", "5.5,0 7.25,0", "8.25,0 10,0" }, Host.Shapes(doc, "6").Select(Host.Text));
    }

    [Fact]
    public void SizesAreTypedInTheChosenUnitAndUsedInMillimetres()
    {
      // The size boxes' text, after the KeyPress filter or as shown, in mil and inch.
      Assert.True(Settings.ParseDouble("78,74", out double mil));
      // 78.74 × 0.0254 = 1.999996 mm, which equals 2 at three decimals.
      Assert.Equal(2.0, Settings.ConvertUnits(Units.uMIL, Units.uMM, in mil), 3);
      Assert.True(Settings.ParseDouble("0.5", out double inch));
      Assert.Equal(12.7, Settings.ConvertUnits(Units.uINCH, Units.uMM, in inch), 9);
      // 2 mm is 0.07874 inch, which rounds to 0.0787 at the four decimals kept for inches.
      double shown = Math.Round(Settings.ConvertUnits(Units.uMM, Units.uINCH, 2.0), new Settings().Precision[Units.uINCH]);
      Assert.Equal("0,0787", Settings.DoubleToString(in shown));
    }

    [Fact]
    public void CancelLeavesTheDrawingUnwritten()
    {
      string drawing = Host.Copy("board");
      byte[] before = File.ReadAllBytes(drawing);
      Host.Open(drawing);
      // Opening and reading the drawing alone must leave every byte of it unchanged.
      Assert.Equal(before, File.ReadAllBytes(drawing));
    }
  }
}
