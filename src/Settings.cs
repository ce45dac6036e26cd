using System.Globalization;
using System.Xml;

namespace BelreLio
{
  /// <summary>
  /// The calling program, read from the host's settings.xml, the number text rules and the unit
  /// conversions (static), and per program the written precision and the default line widths.
  /// </summary>
  public class Settings
  {
    public static DTProgram CurrentProgram { get; private set; }

    /// <summary>
    /// Decimals written per unit of the drawing.
    /// </summary>
    public Dictionary<Units, int> Precision { get; } = new()
    {
      { Units.uINCH, 4 },
      { Units.uMIL, 1 },
      { Units.uMM, 3 }
    };

    /// <summary>
    /// Default width per layer name (or "symbol", "all"), in millimetres; the programs fill it.
    /// </summary>
    public Dictionary<string, double> DefaultLineWidth { get; } = new();

    /// <summary>
    /// Reads &lt;Settings&gt;&lt;Program&gt;Pcb&lt;/Program&gt;&lt;/Settings&gt;, where the name
    /// is a DTProgram value without its "dt" prefix. A missing or other name leaves dtNone; a file
    /// that cannot be read as XML returns false.
    /// </summary>
    public static bool ReadXml(string fileName)
    {
      CurrentProgram = DTProgram.dtNone;
      var xmlDoc = new XmlDocument();
      try
      {
        xmlDoc.Load(fileName);
      }
      catch (Exception)
      {
        return false;
      }

      string name = xmlDoc.SelectSingleNode("/Settings/Program")?.InnerText.Trim() ?? "";
      if (Enum.TryParse("dt" + name, out DTProgram program))
        CurrentProgram = program;
      return true;
    }

    /// <summary>
    /// Accepts '.' or ',' as the decimal separator, whatever the machine's culture.
    /// </summary>
    public static bool ParseDouble(string? text, out double value)
    {
      value = 0.0;
      return !string.IsNullOrEmpty(text) &&
             double.TryParse(text!.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// The text of the size boxes, with ',' as the decimal separator.
    /// </summary>
    public static string DoubleToString(in double value) =>
      value.ToString(CultureInfo.InvariantCulture).Replace('.', ',');

    public static double ConvertUnits(Units from, Units to, in double value) =>
      value * MillimetresPer(from) / MillimetresPer(to);

    private static double MillimetresPer(Units units) => units switch
    {
      Units.uINCH => 25.4,
      Units.uMIL  => 0.0254,
      _           => 1.0
    };
  }
}
