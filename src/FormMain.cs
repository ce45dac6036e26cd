/*
 * Reads the settings file and the XML file named on the command line, then builds a
 * program-specific object that loads the selected shapes and lists how many of each kind there
 * are. The user then edits the line type and the dash, space and dot sizes, and OK hands those
 * values to the program object, which writes dashed or dot-dashed output. Sizes are always held in
 * millimetres in the fields and converted to the chosen display units only when shown or typed.
 * Settings.ReadXml must run before ReadXml, because ReadXml picks its root node and program class
 * from Settings.CurrentProgram.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using BelreLio.Programs;
using BelreLio.Shapes;

namespace BelreLio
{
  public partial class FormMain : Form
  {
    private string _xmlFileName = "";

    private LineType _lineType;
    private Units _units = Units.uMM;
    private double _dashSize = 2.0;
    private double _spaceSize = 1.0;
    private double _dotSize = 0.01;
    private bool _dotSizeAsLineWidth;
    private bool _adjustDashSize;

    /// <summary>
    /// Set while UpdateTextBoxes rewrites the size boxes, so the TextChanged handlers do not parse
    /// the rounded display text back into the millimetre fields.
    /// </summary>
    private bool _lockChange;

    private XmlElement _xmlDocRoot;
    private readonly XmlDocument _xmlDoc = new XmlDocument();
    private ProgramBase _currProgram;

    public FormMain()
    {
      InitializeComponent();

      Text = $"{Text} v{Application.ProductVersion}";

      DataGridViewShapes.RowCount = 0;
      DataGridViewShapes.BackgroundColor = DataGridViewShapes.DefaultCellStyle.BackColor;

      // Setting the index raises ComboBoxUnits_SelectedIndexChanged, which formats the boxes at
      // the fallback precision of 3 because no program exists yet; the lines below then overwrite
      // them unrounded.
      ComboBoxUnits.SelectedIndex = (int)_units;
      // Raises ComboBoxLineType_SelectedIndexChanged, which sets the starting enabled state of the
      // dot-size controls.
      ComboBoxLineType.SelectedIndex = (int)_lineType;
      CheckBoxDotSizeAsLineWidth.Checked = _dotSizeAsLineWidth;
      CheckBoxAdjustDashSize.Checked = _adjustDashSize;

      TextBoxDashSize.Text = Settings.DoubleToString(in _dashSize);
      TextBoxSpaceSize.Text = Settings.DoubleToString(in _spaceSize);
      TextBoxDotSize.Text = Settings.DoubleToString(in _dotSize);
    }

    /// <summary>
    /// Filters one keystroke against the box's text as it was before the key. Only digits,
    /// backspace and a decimal separator pass. A '.' is rewritten to ',' so the text only ever
    /// holds a comma, and a separator is refused if a comma is already present: typing 1.5 gives
    /// "1,5", and a further '.' is dropped.
    /// </summary>
    private static void ValidateDouble(string text, KeyPressEventArgs e)
    {
      var keyChar = e.KeyChar;
      var key = (Keys) e.KeyChar;

      if (!char.IsNumber(keyChar) && key != Keys.Back && keyChar != '.' && keyChar != ',')
        e.Handled = true;

      if (keyChar is '.' or ',')
      {
        if (keyChar == '.')
          e.KeyChar = ',';
        if (text.Contains(','))
          e.Handled = true;
      }
    }

    /// <summary>
    /// Returns false after showing a message on any failure, and FormMain_Load then closes the
    /// form. On success the grid is filled and the units combo shows the file's units.
    /// </summary>
    private bool ReadXml()
    {
      try
      {
        _xmlDoc.Load(_xmlFileName);
      }
      catch (Exception ex)
      {
        MessageBox.Show(ex.Message, Text);
        return false;
      }

      _xmlDocRoot = _xmlDoc.DocumentElement;
      if (_xmlDocRoot == null)
      {
        MessageBox.Show("No root node in document.", Text);
        return false;
      }

      // The pattern and component editors expect a Library root and the schematic and PCB programs
      // expect a Source root. The path "/name" matches only the document element.
      string nodeName = Settings.CurrentProgram switch
      {
        DTProgram.dtPattEdit or
        DTProgram.dtCompEdit => "Library",
        
        DTProgram.dtSchematic or
        DTProgram.dtPcb      => "Source",
        
        _                    => ""
      };

      var node = _xmlDocRoot.SelectSingleNode($"/{nodeName}");
      if (node?.Attributes == null)
      {
        MessageBox.Show($"No \"{nodeName}\" node in document.", Text);
        return false;
      }

      var xmlAttribute = node.Attributes["Units"];
      if (xmlAttribute == null)
      {
        MessageBox.Show($"No \"Units\" attribute in \"{nodeName}\" node.", Text);
        return false;
      }

      // An unrecognised units string falls back to millimetres instead of failing.
      _units = xmlAttribute.Value.ToLower() switch
      {
        "inch" => Units.uINCH,
        "mil"  => Units.uMIL,
        "mm"   => Units.uMM,
        _      => Units.uMM
      };

      _currProgram = Settings.CurrentProgram switch
      {
        DTProgram.dtPattEdit   => new ProgramPattEdit(_xmlFileName, _xmlDoc, _xmlDocRoot, _units),
        DTProgram.dtCompEdit   => new ProgramCompEdit(_xmlFileName, _xmlDoc, _xmlDocRoot, _units),
        DTProgram.dtSchematic  => new ProgramSchematic(_xmlFileName, _xmlDoc, _xmlDocRoot, _units),
        DTProgram.dtPcb        => new ProgramPcb(_xmlFileName, _xmlDoc, _xmlDocRoot, _units),

        _ => null
      };

      if (_currProgram == null)
      {
        string programName = Settings.CurrentProgram.ToString();
        // Drops the first two characters of the enum name so that only the rest of the name
        // appears in the message.
        MessageBox.Show($"{programName.Substring(2, programName.Length - 2)} app is unsupported.", Text);
        return false;
      }

      if (!_currProgram.ReadXml(out string message))
      {
        MessageBox.Show(message, Text);
        return false;
      }

      // Adds one row for each non-empty shape kind, labelled with the first shape's ShapeName and
      // the count of that kind. Arrows are listed only for the component editor.
      var shapeDataList = new List<DisplayValue>();
      if (_currProgram.LineShapes.Count > 0)
        shapeDataList.Add(new DisplayValue(_currProgram.LineShapes[0].ShapeName, _currProgram.LineShapes.Count.ToString()));
      if (_currProgram.ArcShapes.Count > 0)
        shapeDataList.Add(new DisplayValue(_currProgram.ArcShapes[0].ShapeName, _currProgram.ArcShapes.Count.ToString()));
      if (_currProgram is ProgramCompEdit && _currProgram.ArrowShapes.Count > 0)
        shapeDataList.Add(new DisplayValue(_currProgram.ArrowShapes[0].ShapeName, _currProgram.ArrowShapes.Count.ToString()));
      if (_currProgram.RectShapes.Count > 0)
        shapeDataList.Add(new DisplayValue(_currProgram.RectShapes[0].ShapeName, _currProgram.RectShapes.Count.ToString()));
      if (_currProgram.ObroundShapes.Count > 0)
        shapeDataList.Add(new DisplayValue(_currProgram.ObroundShapes[0].ShapeName, _currProgram.ObroundShapes.Count.ToString()));
      if (_currProgram.PolylineShapes.Count > 0)
        shapeDataList.Add(new DisplayValue(_currProgram.PolylineShapes[0].ShapeName, _currProgram.PolylineShapes.Count.ToString()));

      if (shapeDataList.Count == 0)
      {
        MessageBox.Show("No selected shapes in document.", Text);
        return false;
      }

      foreach (var shapeData in shapeDataList)
      {
        DataGridViewShapes.Rows.Add(shapeData.Key, shapeData.Value);
      }
      
      // Safe to index row 0 because the empty case has already returned.
      DataGridViewShapes.Rows[0].Selected = true;

      // Raises the units handler, which redisplays the millimetre sizes in the file's units at the
      // program's precision.
      ComboBoxUnits.SelectedIndex = (int)_units;

      return true;
    }

    /// <summary>
    /// Converts each stored millimetre size to the current units and rounds it to the program's
    /// precision for that unit, or to 3 places before a program is loaded. For example, a 2.0 mm
    /// dash shown in inches at precision 3 becomes 2 / 25.4 = 0.0787…, which displays as 0.079.
    /// </summary>
    private void UpdateTextBoxes()
    {
      _lockChange = true;

      int p = _currProgram?.Settings.Precision[_units] ?? 3;
      
      var value = Math.Round(Settings.ConvertUnits(Units.uMM, _units, in _dashSize), p);
      TextBoxDashSize.Text = Settings.DoubleToString(in value);

      value = Math.Round(Settings.ConvertUnits(Units.uMM, _units, in _spaceSize), p);
      TextBoxSpaceSize.Text = Settings.DoubleToString(in value);

      value = Math.Round(Settings.ConvertUnits(Units.uMM, _units, in _dotSize), p);
      TextBoxDotSize.Text = Settings.DoubleToString(in value);

      _lockChange = false;
    }

    /// <summary>
    /// Three preconditions, each of which closes the form with a message: settings.xml in the
    /// current directory, a known program type, and the XML path as args[1], since args[0] is the
    /// executable.
    /// </summary>
    private void FormMain_Load(object sender, EventArgs e)
    {
      try
      {
        string fileName = Path.Combine(Environment.CurrentDirectory, "settings.xml");
        if (!File.Exists(fileName))
        {
          MessageBox.Show("There no \"settings.xml\" file.", Text);
          Close();
          return;
        }

        if (!Settings.ReadXml(fileName) || Settings.CurrentProgram == DTProgram.dtNone)
        {
          MessageBox.Show("Unknown DipTrace program type.", Text);
          Close();
          return;
        }

        string[] args = Environment.GetCommandLineArgs();
        if (args.Length < 2)
        {
          MessageBox.Show("No XML or DipXML file fullpath.", Text);
          Close();
          return;
        }

        _xmlFileName = args[1];
      }
      catch (NotSupportedException ex)
      {
        MessageBox.Show(ex.Message);
        Close();
        return;
      }

      if (!ReadXml())
        Close();

    }

    private void TextBoxDashSize_KeyPress(object sender, KeyPressEventArgs e)
    {
      ValidateDouble(TextBoxDashSize.Text, e);
    }

    /// <summary>
    /// Text that does not parse, such as an empty box, leaves the last valid size unchanged. Valid
    /// input is converted from the display units back to millimetres.
    /// </summary>
    private void TextBoxDashSize_TextChanged(object sender, EventArgs e)
    {
      if (_lockChange)
        return;

      if (Settings.ParseDouble(TextBoxDashSize.Text, out double value))
        _dashSize = Settings.ConvertUnits(_units, Units.uMM, in value);
    }

    private void TextBoxSpaceSize_KeyPress(object sender, KeyPressEventArgs e)
    {
      ValidateDouble(TextBoxSpaceSize.Text, e);
    }

    private void TextBoxSpaceSize_TextChanged(object sender, EventArgs e)
    {
      if (_lockChange)
        return;

      if (Settings.ParseDouble(TextBoxSpaceSize.Text, out double value))
        _spaceSize = Settings.ConvertUnits(_units, Units.uMM, in value);
    }

    private void TextBoxDotSize_KeyPress(object sender, KeyPressEventArgs e)
    {
      ValidateDouble(TextBoxDotSize.Text, e);
    }

    private void TextBoxDotSize_TextChanged(object sender, EventArgs e)
    {
      if (_lockChange)
        return;

      if (Settings.ParseDouble(TextBoxDotSize.Text, out double value))
        _dotSize = Settings.ConvertUnits(_units, Units.uMM, in value);
    }

    private void ComboBoxUnits_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The cast depends on the combo order inch, mil, mm matching the Units values.
      _units = (Units)ComboBoxUnits.SelectedIndex;
      UpdateTextBoxes();
    }

    private void ComboBoxLineType_SelectedIndexChanged(object sender, EventArgs e)
    {
      _lineType = (LineType)ComboBoxLineType.SelectedIndex;

      // Dashed lines never use a dot, so both dot controls are turned off. For dot-dashed lines
      // the size box is enabled only while the dot does not take its size from the line width.
      switch (_lineType)
      {
        case LineType.ltDashed:
          TextBoxDotSize.Enabled = false;
          CheckBoxDotSizeAsLineWidth.Enabled = false;
          break;

        case LineType.ltDotDashed:
          TextBoxDotSize.Enabled = !CheckBoxDotSizeAsLineWidth.Checked;
          CheckBoxDotSizeAsLineWidth.Enabled = true;
          break;
      }
    }

    private void ButtonCancel_Click(object sender, EventArgs e)
    {
      Close();
    }

    /// <summary>
    /// Copies the millimetre sizes and both flags to the program before saving. If the save throws,
    /// the form stays open so the user can change the values and try again. Without a program, OK
    /// simply closes the form.
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
      if (_currProgram != null)
      {
        _currProgram.DashSize = _dashSize;
        _currProgram.SpaceSize = _spaceSize;
        _currProgram.DotSize = _dotSize;
        _currProgram.DotSizeAsLineWidth = _dotSizeAsLineWidth;
        _currProgram.AdjustDashSize = _adjustDashSize;

        try
        {
          switch (_lineType)
          {
            case LineType.ltDashed:
              _currProgram.SaveDash();
              break;

            case LineType.ltDotDashed:
              _currProgram.SaveDashDot();
              break;
          }
        }
        catch (Exception ex)
        {
          MessageBox.Show(ex.Message, Text);
          return;
        }
      }

      Close();
    }

    private void CheckBoxDotSizeAsLineWidth_CheckedChanged(object sender, EventArgs e)
    {
      _dotSizeAsLineWidth = CheckBoxDotSizeAsLineWidth.Checked;
      // Disabled while checked, because the typed dot size is then not used.
      TextBoxDotSize.Enabled = !CheckBoxDotSizeAsLineWidth.Checked;

      if (_currProgram == null)
        return;

      // The flag is pushed to every shape list, including arrows, whichever program is loaded.
      foreach (var shape in _currProgram.LineShapes)
      {
        shape.DotSizeAsLineWidth = _dotSizeAsLineWidth;
      }
      foreach (var shape in _currProgram.ArcShapes)
      {
        shape.DotSizeAsLineWidth = _dotSizeAsLineWidth;
      }
      foreach (var shape in _currProgram.ArrowShapes)
      {
        shape.DotSizeAsLineWidth = _dotSizeAsLineWidth;
      }
      foreach (var shape in _currProgram.RectShapes)
      {
        shape.DotSizeAsLineWidth = _dotSizeAsLineWidth;
      }
      foreach (var shape in _currProgram.ObroundShapes)
      {
        shape.DotSizeAsLineWidth = _dotSizeAsLineWidth;
      }
      foreach (var shape in _currProgram.PolylineShapes)
      {
        shape.DotSizeAsLineWidth = _dotSizeAsLineWidth;
      }
    }

    /// <summary>
    /// Mirrors the dot-size handler for the adjust flag, but changes no control's enabled state.
    /// </summary>
    private void CheckBoxAdjustDashSize_CheckedChanged(object sender, EventArgs e)
    {
      _adjustDashSize = CheckBoxAdjustDashSize.Checked;

      if (_currProgram == null)
        return;

      foreach (var shape in _currProgram.LineShapes)
      {
        shape.AdjustDashSize = _adjustDashSize;
      }
      foreach (var shape in _currProgram.ArcShapes)
      {
        shape.AdjustDashSize = _adjustDashSize;
      }
      foreach (var shape in _currProgram.ArrowShapes)
      {
        shape.AdjustDashSize = _adjustDashSize;
      }
      foreach (var shape in _currProgram.RectShapes)
      {
        shape.AdjustDashSize = _adjustDashSize;
      }
      foreach (var shape in _currProgram.ObroundShapes)
      {
        shape.AdjustDashSize = _adjustDashSize;
      }
      foreach (var shape in _currProgram.PolylineShapes)
      {
        shape.AdjustDashSize = _adjustDashSize;
      }
    }

  }
}
