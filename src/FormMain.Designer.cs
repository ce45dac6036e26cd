namespace BelreLio
{
  partial class FormMain
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
      this.DataGridViewShapes = new System.Windows.Forms.DataGridView();
      this.ColumnShapeType = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.ColumnTotal = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.GroupBoxShapes = new System.Windows.Forms.GroupBox();
      this.GroupBoxParameters = new System.Windows.Forms.GroupBox();
      this.CheckBoxAdjustDashSize = new System.Windows.Forms.CheckBox();
      this.CheckBoxDotSizeAsLineWidth = new System.Windows.Forms.CheckBox();
      this.TextBoxDotSize = new System.Windows.Forms.TextBox();
      this.LabelDotSize = new System.Windows.Forms.Label();
      this.TextBoxSpaceSize = new System.Windows.Forms.TextBox();
      this.LabelSpaceSize = new System.Windows.Forms.Label();
      this.TextBoxDashSize = new System.Windows.Forms.TextBox();
      this.LabelDashSize = new System.Windows.Forms.Label();
      this.ComboBoxLineType = new System.Windows.Forms.ComboBox();
      this.LabelLineType = new System.Windows.Forms.Label();
      this.LabelUnits = new System.Windows.Forms.Label();
      this.ComboBoxUnits = new System.Windows.Forms.ComboBox();
      this.OkButton = new System.Windows.Forms.Button();
      this.ButtonCancel = new System.Windows.Forms.Button();
      ((System.ComponentModel.ISupportInitialize)(this.DataGridViewShapes)).BeginInit();
      this.GroupBoxShapes.SuspendLayout();
      this.GroupBoxParameters.SuspendLayout();
      this.SuspendLayout();
      // 
      // DataGridViewShapes
      // 
      this.DataGridViewShapes.AllowUserToAddRows = false;
      this.DataGridViewShapes.AllowUserToDeleteRows = false;
      this.DataGridViewShapes.AllowUserToResizeRows = false;
      this.DataGridViewShapes.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
      this.DataGridViewShapes.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnShapeType,
            this.ColumnTotal});
      this.DataGridViewShapes.Location = new System.Drawing.Point(6, 22);
      this.DataGridViewShapes.MultiSelect = false;
      this.DataGridViewShapes.Name = "DataGridViewShapes";
      this.DataGridViewShapes.ReadOnly = true;
      this.DataGridViewShapes.RowHeadersVisible = false;
      this.DataGridViewShapes.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
      this.DataGridViewShapes.Size = new System.Drawing.Size(303, 203);
      this.DataGridViewShapes.TabIndex = 0;
      // 
      // ColumnShapeType
      // 
      this.ColumnShapeType.HeaderText = "Shape Type";
      this.ColumnShapeType.Name = "ColumnShapeType";
      this.ColumnShapeType.ReadOnly = true;
      this.ColumnShapeType.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      this.ColumnShapeType.Width = 200;
      // 
      // ColumnTotal
      // 
      this.ColumnTotal.HeaderText = "Total";
      this.ColumnTotal.Name = "ColumnTotal";
      this.ColumnTotal.ReadOnly = true;
      this.ColumnTotal.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
      // 
      // GroupBoxShapes
      // 
      this.GroupBoxShapes.Controls.Add(this.DataGridViewShapes);
      this.GroupBoxShapes.Location = new System.Drawing.Point(12, 12);
      this.GroupBoxShapes.Name = "GroupBoxShapes";
      this.GroupBoxShapes.Size = new System.Drawing.Size(315, 234);
      this.GroupBoxShapes.TabIndex = 1;
      this.GroupBoxShapes.TabStop = false;
      this.GroupBoxShapes.Text = "Shapes";
      // 
      // GroupBoxParameters
      // 
      this.GroupBoxParameters.Controls.Add(this.CheckBoxAdjustDashSize);
      this.GroupBoxParameters.Controls.Add(this.CheckBoxDotSizeAsLineWidth);
      this.GroupBoxParameters.Controls.Add(this.TextBoxDotSize);
      this.GroupBoxParameters.Controls.Add(this.LabelDotSize);
      this.GroupBoxParameters.Controls.Add(this.TextBoxSpaceSize);
      this.GroupBoxParameters.Controls.Add(this.LabelSpaceSize);
      this.GroupBoxParameters.Controls.Add(this.TextBoxDashSize);
      this.GroupBoxParameters.Controls.Add(this.LabelDashSize);
      this.GroupBoxParameters.Controls.Add(this.ComboBoxLineType);
      this.GroupBoxParameters.Controls.Add(this.LabelLineType);
      this.GroupBoxParameters.Controls.Add(this.LabelUnits);
      this.GroupBoxParameters.Controls.Add(this.ComboBoxUnits);
      this.GroupBoxParameters.Location = new System.Drawing.Point(333, 12);
      this.GroupBoxParameters.Name = "GroupBoxParameters";
      this.GroupBoxParameters.Size = new System.Drawing.Size(209, 234);
      this.GroupBoxParameters.TabIndex = 2;
      this.GroupBoxParameters.TabStop = false;
      this.GroupBoxParameters.Text = "Parameters";
      // 
      // CheckBoxAdjustDashSize
      // 
      this.CheckBoxAdjustDashSize.Location = new System.Drawing.Point(8, 201);
      this.CheckBoxAdjustDashSize.Name = "CheckBoxAdjustDashSize";
      this.CheckBoxAdjustDashSize.Size = new System.Drawing.Size(192, 24);
      this.CheckBoxAdjustDashSize.TabIndex = 11;
      this.CheckBoxAdjustDashSize.Text = "Adjust Dash Size";
      this.CheckBoxAdjustDashSize.UseVisualStyleBackColor = true;
      this.CheckBoxAdjustDashSize.CheckedChanged += new System.EventHandler(this.CheckBoxAdjustDashSize_CheckedChanged);
      // 
      // CheckBoxDotSizeAsLineWidth
      // 
      this.CheckBoxDotSizeAsLineWidth.Location = new System.Drawing.Point(8, 171);
      this.CheckBoxDotSizeAsLineWidth.Name = "CheckBoxDotSizeAsLineWidth";
      this.CheckBoxDotSizeAsLineWidth.Size = new System.Drawing.Size(192, 24);
      this.CheckBoxDotSizeAsLineWidth.TabIndex = 10;
      this.CheckBoxDotSizeAsLineWidth.Text = "Dot Size As Line Width";
      this.CheckBoxDotSizeAsLineWidth.UseVisualStyleBackColor = true;
      this.CheckBoxDotSizeAsLineWidth.CheckedChanged += new System.EventHandler(this.CheckBoxDotSizeAsLineWidth_CheckedChanged);
      // 
      // TextBoxDotSize
      // 
      this.TextBoxDotSize.Location = new System.Drawing.Point(100, 141);
      this.TextBoxDotSize.Name = "TextBoxDotSize";
      this.TextBoxDotSize.Size = new System.Drawing.Size(100, 23);
      this.TextBoxDotSize.TabIndex = 9;
      this.TextBoxDotSize.TextChanged += new System.EventHandler(this.TextBoxDotSize_TextChanged);
      this.TextBoxDotSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxDotSize_KeyPress);
      // 
      // LabelDotSize
      // 
      this.LabelDotSize.AutoSize = true;
      this.LabelDotSize.Location = new System.Drawing.Point(6, 144);
      this.LabelDotSize.Name = "LabelDotSize";
      this.LabelDotSize.Size = new System.Drawing.Size(52, 15);
      this.LabelDotSize.TabIndex = 8;
      this.LabelDotSize.Text = "Dot Size:";
      // 
      // TextBoxSpaceSize
      // 
      this.TextBoxSpaceSize.Location = new System.Drawing.Point(100, 111);
      this.TextBoxSpaceSize.Name = "TextBoxSpaceSize";
      this.TextBoxSpaceSize.Size = new System.Drawing.Size(100, 23);
      this.TextBoxSpaceSize.TabIndex = 7;
      this.TextBoxSpaceSize.TextChanged += new System.EventHandler(this.TextBoxSpaceSize_TextChanged);
      this.TextBoxSpaceSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxSpaceSize_KeyPress);
      // 
      // LabelSpaceSize
      // 
      this.LabelSpaceSize.AutoSize = true;
      this.LabelSpaceSize.Location = new System.Drawing.Point(6, 114);
      this.LabelSpaceSize.Name = "LabelSpaceSize";
      this.LabelSpaceSize.Size = new System.Drawing.Size(64, 15);
      this.LabelSpaceSize.TabIndex = 6;
      this.LabelSpaceSize.Text = "Space Size:";
      // 
      // TextBoxDashSize
      // 
      this.TextBoxDashSize.Location = new System.Drawing.Point(100, 81);
      this.TextBoxDashSize.Name = "TextBoxDashSize";
      this.TextBoxDashSize.Size = new System.Drawing.Size(100, 23);
      this.TextBoxDashSize.TabIndex = 5;
      this.TextBoxDashSize.TextChanged += new System.EventHandler(this.TextBoxDashSize_TextChanged);
      this.TextBoxDashSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TextBoxDashSize_KeyPress);
      // 
      // LabelDashSize
      // 
      this.LabelDashSize.AutoSize = true;
      this.LabelDashSize.Location = new System.Drawing.Point(6, 84);
      this.LabelDashSize.Name = "LabelDashSize";
      this.LabelDashSize.Size = new System.Drawing.Size(59, 15);
      this.LabelDashSize.TabIndex = 4;
      this.LabelDashSize.Text = "Dash Size:";
      // 
      // ComboBoxLineType
      // 
      this.ComboBoxLineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ComboBoxLineType.FormattingEnabled = true;
      this.ComboBoxLineType.Items.AddRange(new object[] {
            "Dashed",
            "Dot-Dashed"});
      this.ComboBoxLineType.Location = new System.Drawing.Point(100, 51);
      this.ComboBoxLineType.Name = "ComboBoxLineType";
      this.ComboBoxLineType.Size = new System.Drawing.Size(100, 23);
      this.ComboBoxLineType.TabIndex = 3;
      this.ComboBoxLineType.SelectedIndexChanged += new System.EventHandler(this.ComboBoxLineType_SelectedIndexChanged);
      // 
      // LabelLineType
      // 
      this.LabelLineType.AutoSize = true;
      this.LabelLineType.Location = new System.Drawing.Point(6, 54);
      this.LabelLineType.Name = "LabelLineType";
      this.LabelLineType.Size = new System.Drawing.Size(59, 15);
      this.LabelLineType.TabIndex = 2;
      this.LabelLineType.Text = "Line Type:";
      // 
      // LabelUnits
      // 
      this.LabelUnits.AutoSize = true;
      this.LabelUnits.Location = new System.Drawing.Point(6, 24);
      this.LabelUnits.Name = "LabelUnits";
      this.LabelUnits.Size = new System.Drawing.Size(37, 15);
      this.LabelUnits.TabIndex = 0;
      this.LabelUnits.Text = "Units:";
      // 
      // ComboBoxUnits
      // 
      this.ComboBoxUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.ComboBoxUnits.FormattingEnabled = true;
      this.ComboBoxUnits.Items.AddRange(new object[] {
            "inch",
            "mil",
            "mm"});
      this.ComboBoxUnits.Location = new System.Drawing.Point(100, 21);
      this.ComboBoxUnits.Name = "ComboBoxUnits";
      this.ComboBoxUnits.Size = new System.Drawing.Size(100, 23);
      this.ComboBoxUnits.TabIndex = 1;
      this.ComboBoxUnits.SelectedIndexChanged += new System.EventHandler(this.ComboBoxUnits_SelectedIndexChanged);
      // 
      // OkButton
      // 
      this.OkButton.Location = new System.Drawing.Point(386, 252);
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new System.Drawing.Size(75, 23);
      this.OkButton.TabIndex = 3;
      this.OkButton.Text = "OK";
      this.OkButton.UseVisualStyleBackColor = true;
      this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
      // 
      // ButtonCancel
      // 
      this.ButtonCancel.Location = new System.Drawing.Point(467, 252);
      this.ButtonCancel.Name = "ButtonCancel";
      this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
      this.ButtonCancel.TabIndex = 4;
      this.ButtonCancel.Text = "Cancel";
      this.ButtonCancel.UseVisualStyleBackColor = true;
      this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
      // 
      // FormMain
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.ClientSize = new System.Drawing.Size(562, 312);
      this.Controls.Add(this.ButtonCancel);
      this.Controls.Add(this.OkButton);
      this.Controls.Add(this.GroupBoxParameters);
      this.Controls.Add(this.GroupBoxShapes);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "FormMain";
      this.Padding = new System.Windows.Forms.Padding(0, 0, 8, 8);
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "DipTrace Plugin: Dash Line";
      this.Load += new System.EventHandler(this.FormMain_Load);
      ((System.ComponentModel.ISupportInitialize)(this.DataGridViewShapes)).EndInit();
      this.GroupBoxShapes.ResumeLayout(false);
      this.GroupBoxParameters.ResumeLayout(false);
      this.GroupBoxParameters.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.DataGridView DataGridViewShapes;
    private System.Windows.Forms.GroupBox GroupBoxShapes;
    private System.Windows.Forms.GroupBox GroupBoxParameters;
    private System.Windows.Forms.Button OkButton;
    private System.Windows.Forms.ComboBox ComboBoxUnits;
    private System.Windows.Forms.Label LabelUnits;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnShapeType;
    private System.Windows.Forms.DataGridViewTextBoxColumn ColumnTotal;
    private System.Windows.Forms.ComboBox ComboBoxLineType;
    private System.Windows.Forms.Label LabelLineType;
    private System.Windows.Forms.TextBox TextBoxDotSize;
    private System.Windows.Forms.Label LabelDotSize;
    private System.Windows.Forms.TextBox TextBoxSpaceSize;
    private System.Windows.Forms.Label LabelSpaceSize;
    private System.Windows.Forms.TextBox TextBoxDashSize;
    private System.Windows.Forms.Label LabelDashSize;
    private System.Windows.Forms.Button ButtonCancel;
    private System.Windows.Forms.CheckBox CheckBoxDotSizeAsLineWidth;
    private System.Windows.Forms.CheckBox CheckBoxAdjustDashSize;
  }
}
