using System.Xml;
using BelreLio;
using BelreLio.Programs;
using BelreLio.Shapes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DashLine.Tests
{
  /// <summary>
  /// Does the host's part with a stubs/ folder and then joins the classes as FormMain does.
  /// </summary>
  internal static class Host
  {
    public static string NewFolder()
    {
      string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      Directory.CreateDirectory(folder);
      return folder;
    }

    /// <summary>
    /// Copies a stub folder to a fresh folder and returns the drawing's path.
    /// </summary>
    public static string Copy(string stub)
    {
      string folder = NewFolder();
      foreach (string name in new[] { "settings.xml", "drawing.xml" })
        File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "stubs", stub, name), Path.Combine(folder, name));
      return Path.Combine(folder, "drawing.xml");
    }

    /// <summary>
    /// Reads settings.xml beside the drawing, loads the drawing and makes and reads its program
    /// with the file's units, as FormMain_Load and FormMain.ReadXml do.
    /// </summary>
    public static ProgramBase Open(string drawing, out string message)
    {
      Assert.True(Settings.ReadXml(Path.Combine(Path.GetDirectoryName(drawing)!, "settings.xml")));
      var xmlDoc = new XmlDocument();
      xmlDoc.Load(drawing);
      XmlElement root = xmlDoc.DocumentElement!;
      Units units = root.GetAttribute("Units").ToLower() switch
      {
        "inch" => Units.uINCH,
        "mil"  => Units.uMIL,
        _      => Units.uMM
      };
      ProgramBase program = Settings.CurrentProgram switch
      {
        DTProgram.dtPattEdit  => new ProgramPattEdit(drawing, xmlDoc, root, units),
        DTProgram.dtCompEdit  => new ProgramCompEdit(drawing, xmlDoc, root, units),
        DTProgram.dtSchematic => new ProgramSchematic(drawing, xmlDoc, root, units),
        _                     => new ProgramPcb(drawing, xmlDoc, root, units)
      };
      program.ReadXml(out message);
      return program;
    }

    public static ProgramBase Open(string drawing)
    {
      ProgramBase program = Open(drawing, out string message);
      Assert.Equal("", message);
      return program;
    }

    /// <summary>
    /// Sets the sizes in millimetres, as OkButton_Click does, and saves dashed or dash-dotted.
    /// </summary>
    public static XmlDocument Save(ProgramBase program, string drawing, double dot = -1.0)
    {
      program.DashSize = 2.0;
      program.SpaceSize = 1.0;
      program.DotSize = dot;
      if (dot < 0.0)
        program.SaveDash();
      else
        program.SaveDashDot();
      var written = new XmlDocument();
      written.Load(drawing);
      return written;
    }

    public static List<XmlElement> Shapes(XmlDocument doc, string group) =>
      doc.SelectNodes($"//Shapes/Shape[@Group='{group}']")!.Cast<XmlElement>().ToList();

    public static List<PointD> Points(XmlElement shape) =>
      shape.SelectNodes("Points/Point")!.Cast<XmlElement>()
        .Select(p => new PointD(double.Parse(p.GetAttribute("X"), System.Globalization.CultureInfo.InvariantCulture),
                                double.Parse(p.GetAttribute("Y"), System.Globalization.CultureInfo.InvariantCulture)))
        .ToList();

    /// <summary>
    /// "x1,y1 x2,y2" for a piece's points, to compare pieces as text.
    /// </summary>
    public static string Text(ShapeBase shape) =>
      string.Join(" ", shape.Points.Select(p => FormattableString.Invariant($"{Math.Round(p.X, 4) + 0.0},{Math.Round(p.Y, 4) + 0.0}")));

    public static string Text(XmlElement shape) =>
      string.Join(" ", shape.SelectNodes("Points/Point")!.Cast<XmlElement>().Select(p => $"{p.GetAttribute("X")},{p.GetAttribute("Y")}"));
  }
}
