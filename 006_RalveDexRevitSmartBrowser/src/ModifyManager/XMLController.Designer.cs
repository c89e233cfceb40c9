namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    partial class XMLController
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanelControls = new System.Windows.Forms.TableLayoutPanel();
            this.buttonSave = new System.Windows.Forms.Button();
            this.comboBoxSaved = new System.Windows.Forms.ComboBox();
            this.buttonSaveAs = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonShowEdit = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.labelShortDescription = new System.Windows.Forms.Label();
            this.textBoxShortDescription = new System.Windows.Forms.TextBox();
            this.groupBoxXMLController = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanelControls.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBoxXMLController.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanelControls
            // 
            this.tableLayoutPanelControls.AutoSize = true;
            this.tableLayoutPanelControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelControls.ColumnCount = 5;
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanelControls.Controls.Add(this.buttonSave, 2, 0);
            this.tableLayoutPanelControls.Controls.Add(this.comboBoxSaved, 0, 0);
            this.tableLayoutPanelControls.Controls.Add(this.buttonSaveAs, 1, 0);
            this.tableLayoutPanelControls.Controls.Add(this.buttonDelete, 3, 0);
            this.tableLayoutPanelControls.Controls.Add(this.buttonShowEdit, 4, 0);
            this.tableLayoutPanelControls.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this.tableLayoutPanelControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelControls.Location = new System.Drawing.Point(3, 13);
            this.tableLayoutPanelControls.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanelControls.Name = "tableLayoutPanelControls";
            this.tableLayoutPanelControls.RowCount = 2;
            this.tableLayoutPanelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelControls.Size = new System.Drawing.Size(567, 61);
            this.tableLayoutPanelControls.TabIndex = 0;
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSave.AutoSize = true;
            this.buttonSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSave.Location = new System.Drawing.Point(266, 3);
            this.buttonSave.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(80, 23);
            this.buttonSave.TabIndex = 2;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // comboBoxSaved
            // 
            this.comboBoxSaved.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSaved.FormattingEnabled = true;
            this.comboBoxSaved.Location = new System.Drawing.Point(3, 3);
            this.comboBoxSaved.Name = "comboBoxSaved";
            this.comboBoxSaved.Size = new System.Drawing.Size(171, 21);
            this.comboBoxSaved.TabIndex = 0;
            this.comboBoxSaved.SelectedIndexChanged += new System.EventHandler(this.comboBoxSaved_SelectedIndexChanged);
            // 
            // buttonSaveAs
            // 
            this.buttonSaveAs.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonSaveAs.AutoSize = true;
            this.buttonSaveAs.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonSaveAs.Location = new System.Drawing.Point(180, 3);
            this.buttonSaveAs.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonSaveAs.Name = "buttonSaveAs";
            this.buttonSaveAs.Size = new System.Drawing.Size(80, 23);
            this.buttonSaveAs.TabIndex = 1;
            this.buttonSaveAs.Text = "Save As";
            this.buttonSaveAs.UseVisualStyleBackColor = true;
            this.buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonDelete.AutoSize = true;
            this.buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonDelete.Location = new System.Drawing.Point(352, 3);
            this.buttonDelete.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(80, 23);
            this.buttonDelete.TabIndex = 3;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonShowEdit
            // 
            this.buttonShowEdit.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.buttonShowEdit.AutoSize = true;
            this.buttonShowEdit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonShowEdit.Location = new System.Drawing.Point(438, 3);
            this.buttonShowEdit.MinimumSize = new System.Drawing.Size(80, 23);
            this.buttonShowEdit.Name = "buttonShowEdit";
            this.buttonShowEdit.Size = new System.Drawing.Size(123, 23);
            this.buttonShowEdit.TabIndex = 4;
            this.buttonShowEdit.Text = "Show/Edit Description";
            this.buttonShowEdit.UseVisualStyleBackColor = true;
            this.buttonShowEdit.Click += new System.EventHandler(this.buttonShowEdit_Click);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanelControls.SetColumnSpan(this.tableLayoutPanel1, 5);
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.labelShortDescription, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxShortDescription, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 32);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(561, 26);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // labelShortDescription
            // 
            this.labelShortDescription.AutoSize = true;
            this.labelShortDescription.Location = new System.Drawing.Point(3, 8);
            this.labelShortDescription.Margin = new System.Windows.Forms.Padding(3, 8, 3, 0);
            this.labelShortDescription.Name = "labelShortDescription";
            this.labelShortDescription.Size = new System.Drawing.Size(88, 13);
            this.labelShortDescription.TabIndex = 0;
            this.labelShortDescription.Text = "Short Description";
            // 
            // textBoxShortDescription
            // 
            this.textBoxShortDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxShortDescription.Enabled = false;
            this.textBoxShortDescription.Location = new System.Drawing.Point(97, 3);
            this.textBoxShortDescription.Name = "textBoxShortDescription";
            this.textBoxShortDescription.Size = new System.Drawing.Size(461, 20);
            this.textBoxShortDescription.TabIndex = 1;
            // 
            // groupBoxXMLController
            // 
            this.groupBoxXMLController.AutoSize = true;
            this.groupBoxXMLController.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBoxXMLController.Controls.Add(this.tableLayoutPanelControls);
            this.groupBoxXMLController.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBoxXMLController.Location = new System.Drawing.Point(0, 0);
            this.groupBoxXMLController.Name = "groupBoxXMLController";
            this.groupBoxXMLController.Padding = new System.Windows.Forms.Padding(3, 0, 3, 3);
            this.groupBoxXMLController.Size = new System.Drawing.Size(573, 77);
            this.groupBoxXMLController.TabIndex = 1;
            this.groupBoxXMLController.TabStop = false;
            this.groupBoxXMLController.Text = "XML Modification";
            // 
            // XMLController
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupBoxXMLController);
            this.Name = "XMLController";
            this.Size = new System.Drawing.Size(573, 77);
            this.tableLayoutPanelControls.ResumeLayout(false);
            this.tableLayoutPanelControls.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBoxXMLController.ResumeLayout(false);
            this.groupBoxXMLController.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelControls;
        private System.Windows.Forms.Button buttonSave;
        public System.Windows.Forms.ComboBox comboBoxSaved;
        private System.Windows.Forms.Button buttonSaveAs;
        private System.Windows.Forms.GroupBox groupBoxXMLController;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonShowEdit;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label labelShortDescription;
        private System.Windows.Forms.TextBox textBoxShortDescription;
    }
}
