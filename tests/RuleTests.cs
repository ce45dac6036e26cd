/*
 * Checks the rules the plug-in rests on: how Settings reads the program name, number text and
 * units, how lines, polylines, arrows and arcs built here with width 0.25 split into pieces, and
 * how stub drawings write arcs and circles and report missing nodes. Pieces are compared as text
 * rounded to four decimals.
 */
using System.Globalization;
using System.Xml;
using BelreLio;
using BelreLio.Programs;
using BelreLio.Shapes;
using Xunit;

namespace DashLine.Tests
{
  /// <summary>
  /// The rules and error paths that the plug-in's uses rest on.
  /// </summary>
  public class RuleTests
  {
    /// <summary>
    /// All flags are off; next! lets a null pass, so a line built without a point has no NextPoint.
    /// </summary>
    private static ShapeLine Line(double x1, double y1, double x2, double y2, PointD? next = null) =>
      new ShapeLine(false, false, false, "", -1, 0.25, [ new PointD(x1, y1), new PointD(x2, y2) ]) { NextPoint = next! };

    /// <summary>
    /// The six numbers are the start, a point on the arc and the end, in that order.
    /// </summary>
    private static ShapeArc Arc(PointD next, params double[] xy) =>
      new ShapeArc(false, false, false, "", -1, 0.25, [ new PointD(xy[0], xy[1]), new PointD(xy[2], xy[3]), new PointD(xy[4], xy[5]) ]) { NextPoint = next };

    /// <summary>
    /// An unknown name or a missing Program node still counts as read but leaves dtNone. Text that
    /// is not XML returns false, and CurrentProgram was already reset to dtNone before the load.
    /// </summary>
    [Theory]
    [InlineData("<Settings><Program>PattEdit</Program></Settings>", true, DTProgram.dtPattEdit)]
    [InlineData("<Settings><Program>CompEdit</Program></Settings>", true, DTProgram.dtCompEdit)]
    [InlineData("<Settings><Program>Schematic</Program></Settings>", true, DTProgram.dtSchematic)]
    [InlineData("<Settings><Program>Pcb</Program></Settings>", true, DTProgram.dtPcb)]
    [InlineData("<Settings><Program>Gerber</Program></Settings>", true, DTProgram.dtNone)]
    [InlineData("<Settings />", true, DTProgram.dtNone)]
    [InlineData("Program=Pcb", false, DTProgram.dtNone)]
    public void SettingsXmlNamesTheProgram(string text, bool read, DTProgram program)
    {
      string fileName = Path.Combine(Host.NewFolder(), "settings.xml");
      File.WriteAllText(fileName, text);
      Assert.Equal(read, Settings.ReadXml(fileName));
      Assert.Equal(program, Settings.CurrentProgram);
    }

    [Fact]
    public void NumberTextTakesEitherDecimalPointAndShowsAComma()
    {
      Assert.True(Settings.ParseDouble("1,5", out double comma));
      Assert.True(Settings.ParseDouble("1.5", out double point));
      Assert.Equal((1.5, 1.5), (comma, point));
      // "1,5," becomes "1.5.", which invariant parsing rejects; null and empty fail before any
      // parse.
      Assert.False(Settings.ParseDouble(null, out _) || Settings.ParseDouble("", out _) || Settings.ParseDouble("1,5,", out _));
      Assert.Equal(("2", "0,01"), (Settings.DoubleToString(2.0), Settings.DoubleToString(0.01)));
      // 1 × 25.4 / 0.0254 = 1000, which is not exact in binary, so the check uses nine decimals.
      Assert.Equal(1000.0, Settings.ConvertUnits(Units.uINCH, Units.uMIL, 1.0), 9);
    }

    /// <summary>
    /// Dash 2 and gap 1 make a 3 mm period. A 2.5 mm line with NextPoint at its start gets its dash
    /// from 2.5 back to 0.5. The 10 mm line holds three periods, with dashes at 0–2, 3–5 and 6–8,
    /// and a 1 mm leftover.
    /// </summary>
    [Theory]
    // Shorter than a period: one dash from the end farther from NextPoint, else from the start.
    [InlineData(0, 0, 0, 2.5, null, "0,0 0,2")]
    [InlineData(0, 0, 2.5, 0, "0,0", "2.5,0 0.5,0")]
    [InlineData(0, 0, 2.5, 0, "3,0", "0,0 2,0")]
    // No longer than a dash, or no length: the whole line.
    [InlineData(1, 1, 2, 2, "0,0", "1,1 2,2")]
    [InlineData(1, 1, 1, 1, null, "1,1 1,1")]
    // Tiled from the start, in any direction, with the leftover last.
    [InlineData(0, 0, -6, -8, "0,0", "0,0 -1.2,-1.6|-1.8,-2.4 -3,-4|-3.6,-4.8 -4.8,-6.4|-5.4,-7.2 -6,-8")]
    public void LineDashRules(double x1, double y1, double x2, double y2, string? next, string expected)
    {
      PointD? nextPoint = next == null ? null : new PointD(double.Parse(next.Split(',')[0]), double.Parse(next.Split(',')[1]));
      ShapeLine line = Line(x1, y1, x2, y2, nextPoint);
      List<ShapeBase> pieces = line.Dash(2.0, 1.0);
      Assert.Equal(expected, string.Join("|", pieces.Select(Host.Text)));
      // The first call's list is cached, so a call with other sizes returns the same object.
      Assert.Same(pieces, line.Dash(5.0, 5.0));
    }

    [Fact]
    public void PolylineEndsItsShortLastSegmentOnItsLastVertex()
    {
      var polyline = new ShapePolyline(false, false, false, "", -1, 0.25, [ new PointD(0, 0), new PointD(4, 0), new PointD(4, 2.5) ]);
      // The 4 mm segment gives a dash at 0–2 and a leftover at 3–4. The 2.5 mm segment gets one
      // dash from its last vertex back to 4,0.5.
      Assert.Equal("0,0 2,0|3,0 4,0|4,2.5 4,0.5", string.Join("|", polyline.Dash(2.0, 1.0).Select(Host.Text)));
    }

    /// <summary>
    /// At 9 mm the pattern ends in a gap. The dot plus the line allowance is 0.4 + 0.25 × 2.25 =
    /// 0.9625, which fits the 1 mm gap, so each dot keeps 0.4 and is centred at 2.5 and 5.5. The
    /// dot at 8.3–8.7 does not reach the head, so it is dropped and the dash from 6 becomes the
    /// arrow.
    /// </summary>
    [Theory]
    // Three whole periods, dashed and dot-dashed: the last dash runs on to the head, the last dot is left out.
    [InlineData(9, -1, "0,0 0,2|0,3 0,5|0,6 0,9")]
    [InlineData(9, 0.4, "0,0 0,2|0,2.3 0,2.7|0,3 0,5|0,5.3 0,5.7|0,6 0,9")]
    // Shorter than a period: the one dash is the whole arrow.
    [InlineData(2.5, -1, "0,0 0,2.5")]
    public void ArrowPieceEndsAtTheHead(double length, double dot, string expected)
    {
      var arrow = new ShapeArrow(false, false, false, "", -1, 0.25, [ new PointD(0, 0), new PointD(0, length) ]);
      List<ShapeBase> pieces = dot < 0 ? arrow.Dash(2.0, 1.0) : arrow.DashDot(2.0, 1.0, dot);
      Assert.Equal(expected, string.Join("|", pieces.Select(Host.Text)));
      Assert.IsType<ShapeArrow>(pieces[pieces.Count - 1]);
    }

    /// <summary>
    /// Lengths of 5π/2 ≈ 7.85, 6π ≈ 18.85 and 2π ≈ 6.28 mm each hold two or more 3 mm periods and a
    /// leftover.
    /// </summary>
    [Theory]
    // A quarter of radius 5 anticlockwise and clockwise, a circle of diameter 6 and a half circle.
    [InlineData(new double[] { 5, 0, 3.5355339, 3.5355339, 0, 5 }, 0, 0, 5, 1)]
    [InlineData(new double[] { 0, 5, 3.5355339, 3.5355339, 5, 0 }, 0, 0, 5, -1)]
    [InlineData(new double[] { 3, 0, -3, 0, 3, 0 }, 0, 0, 3, 1)]
    [InlineData(new double[] { 0, 2, -2, 0, 0, -2 }, 0, 0, 2, 1)]
    public void ArcPiecesLieOnItsCircleAndFollowItFromStartToEnd(double[] xy, double cx, double cy, double r, int turn)
    {
      ShapeArc arc = Arc(null!, xy);
      var centre = new PointD(cx, cy);
      List<ShapeBase> pieces = arc.DashDot(2.0, 1.0, 0.4);
      double angle(PointD p) => Math.Atan2(p.Y - cy, p.X - cx);
      // Angle from the start, turned the arc's way and wrapped into [0, 2π); times r it gives the
      // distance along the arc.
      double travelled(PointD p) => ((turn * (angle(p) - angle(arc.Points[0]))) % (2 * Math.PI) + 2 * Math.PI) % (2 * Math.PI);
      var ends = pieces.SelectMany(piece => new[] { piece.Points[0], piece.Points[piece.Points.Count - 1] }).ToList();
      Assert.All(pieces.SelectMany(piece => piece.Points), p => Assert.Equal(r, p.Distance(centre), 6));
      // The last end is left out because on the circle it is the start again and wraps to 0. It is
      // checked by distance below.
      var along = ends.Take(ends.Count - 1).Select(travelled).ToList();
      Assert.Equal(along.OrderBy(t => t), along);
      Assert.Equal(0.0, ends[ends.Count - 1].Distance(arc.Points[2]), 6);
      // Dashes are arcs of the dash length, and each gap holds a dot at its middle.
      for (int i = 0; i + 2 < pieces.Count; i += 2)
      {
        // Dashes and dots are checked in pairs; the final leftover arc has no dot after it.
        Assert.IsType<ShapeArc>(pieces[i]);
        Assert.Equal(2.0, r * (travelled(pieces[i].Points[2]) - travelled(pieces[i].Points[0])), 6);
        Assert.IsType<ShapeLine>(pieces[i + 1]);
        // A dot is a chord, so it is a little shorter than its 0.4 mm of arc.
        Assert.Equal(0.4, pieces[i + 1].Points[0].Distance(pieces[i + 1].Points[1]), 2);
        Assert.Equal(r * travelled(pieces[i].Points[2]) + 0.5, r * 0.5 * (travelled(pieces[i + 1].Points[0]) + travelled(pieces[i + 1].Points[1])), 6);
      }
    }

    /// <summary>
    /// The tolerance is one unit of the last written decimal: three decimals in mm give 0.001, and
    /// the board's one decimal in mil gives 0.1.
    /// </summary>
    [Theory]
    // The arc's and the circle's groups, centres and radii, in the drawing's units.
    [InlineData("pattern", "7", 20, 0, 5, "9", 33, 0, 3, 0.001)]
    [InlineData("component", "1", 20, 0, 5, "5", 33, 0, 3, 0.001)]
    [InlineData("schematic", "10", 20, 0, 5, "12", 33, 0, 3, 0.001)]
    [InlineData("board", "15", 800, 0, 200, "17", 1320, 0, 120, 0.1)]
    public void ArcsAndCirclesAreWrittenOnTheirCircles(string stub, string arcGroup, double ax, double ay, double ar, string circleGroup, double cx, double cy, double cr, double precision)
    {
      string drawing = Host.Copy(stub);
      XmlDocument doc = Host.Save(Host.Open(drawing), drawing, 0.4);
      foreach (var (group, centre, r) in new[] { (arcGroup, new PointD(ax, ay), ar), (circleGroup, new PointD(cx, cy), cr) })
      {
        var points = Host.Shapes(doc, group).SelectMany(Host.Points).ToList();
        Assert.NotEmpty(points);
        Assert.All(points, p => Assert.InRange(p.Distance(centre), r - precision, r + precision));
      }
      // The editors place a group at the centre of its pieces: the quarter arc's box and the circle's.
      var placed = doc.SelectNodes($"//Groups/Group[@Id='{arcGroup}' or @Id='{circleGroup}'][@X]")!.Cast<XmlElement>()
        .Select(g => new PointD(double.Parse(g.GetAttribute("X"), CultureInfo.InvariantCulture), double.Parse(g.GetAttribute("Y"), CultureInfo.InvariantCulture)))
        .ToList();
      // A group with an X is expected only from the two editors. The quarter arc's box spans 20 to
      // 25 across and 0 to 5 up, so its centre is 22.5,2.5.
      var expected = stub is "pattern" or "component" ? new[] { new PointD(22.5, 2.5), new PointD(33, 0) } : [ ];
      Assert.Equal(expected.Length, placed.Count);
      Assert.All(placed.Zip(expected, (p, e) => p.Distance(e)), d => Assert.InRange(d, 0.0, 0.01));
    }

    /// <summary>
    /// An arc of 0.5 rad at radius 5 is 2.5 mm long. Without NextPoint, the dash spans 0 to 2 mm at
    /// angles 0, 0.2 and 0.4, so 4.9003 = 5 cos 0.2. With NextPoint at the start, the dash runs
    /// from 2.5 back to 0.5 mm.
    /// </summary>
    [Theory]
    // Two and a half millimetres of a radius-5 arc: one dash, from the end farther from NextPoint.
    [InlineData(null, "5,0 4.9003,0.9933 4.6053,1.9471")]
    [InlineData("5,0", "4.3879,2.3971 4.7767,1.4776 4.975,0.4992")]
    public void ShortArcIsOneDash(string? next, string expected)
    {
      double end = 2.5 / 5;
      // Any text gives a NextPoint of 5,0, which is the arc's start.
      PointD? nextPoint = next == null ? null : new PointD(5, 0);
      ShapeArc arc = Arc(nextPoint!, 5, 0, 5 * Math.Cos(end / 2), 5 * Math.Sin(end / 2), 5 * Math.Cos(end), 5 * Math.Sin(end));
      Assert.Equal(expected, Host.Text(Assert.Single(arc.Dash(2.0, 1.0))));
    }

    [Fact]
    public void ArcBoxHoldsTheCirclesExtremesThatItPasses()
    {
      // The arc starts at π/2 and sweeps π anticlockwise, so it passes π/2, π and 3π/2 but not 0.
      // The box therefore spans -2 to 0 across and -2 to 2 up; rounding clears the cosines' tiny
      // residues.
      ShapeBoundingBox box = Arc(null!, 0, 2, -2, 0, 0, -2).BoundingBox();
      Assert.Equal(new[] { -2.0, 0.0, 2.0, -2.0 }, new[] { box.Left, box.Right, box.Top, box.Bottom }.Select(edge => Math.Round(edge, 9)));
    }

    [Theory]
    [InlineData("pattern", "<Patterns><Pattern /><Pattern /></Patterns>", "More than one pattern in document.")]
    [InlineData("component", "<Components><Component><Part /><Part /></Component></Components>", "More than one part in document.")]
    [InlineData("schematic", "<Board />", "No \"Schematic\" node.")]
    [InlineData("board", "<Board><Settings /></Board>", "No \"LineWidth\" node in \"Settings\" node.")]
    public void ADrawingWithoutItsNodesGivesItsMessage(string stub, string body, string expected)
    {
      string drawing = Host.Copy(stub);
      // The editors' drawings have a Library root and the others a Source root.
      string root = stub is "pattern" or "component" ? "Library" : "Source";
      File.WriteAllText(drawing, $"<{root} Units=\"mm\">{body}</{root}>");
      // This overload does not assert that the message is empty, so the program's own text reaches
      // the check.
      Host.Open(drawing, out string message);
      Assert.Equal(expected, message);
    }
  }
}
