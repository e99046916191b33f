using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

using Belrevo.Lib.Drawing.Print;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// Shows the pages a document's PrintData prints, with PrintData's own options: colour or
	/// greyscale, merged or one page per layer, with or without the background material, page
	/// margins and fitting each picture to a page.
	/// </summary>
	public class PrintPreview : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel optionsPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox colorComboBox;
		private System.Windows.Forms.CheckBox mergedCheckBox;
		private System.Windows.Forms.CheckBox bgMaterialCheckBox;
		private System.Windows.Forms.CheckBox marginsCheckBox;
		private System.Windows.Forms.CheckBox fitToPageCheckBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown pageUpDown;
		private System.Windows.Forms.Button closeButton;
		private System.Windows.Forms.PrintPreviewControl printPreviewControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private PrintData printData;

		/// <summary>
		/// The controls start from printData's options; the preview prints printData's print
		/// document, so the images must be prepared before the form is shown.
		/// </summary>
		public PrintPreview(PrintData printData)
		{
			InitializeComponent();

			this.printData = printData;
			colorComboBox.SelectedIndex = printData.ColorOption;
			mergedCheckBox.Checked = printData.PrintMerged;
			bgMaterialCheckBox.Checked = printData.PrintBgMaterial;
			marginsCheckBox.Checked = printData.UseMargins;
			fitToPageCheckBox.Checked = printData.FitToPage;

			// The handlers are added after the controls take printData's values, so setting them
			// changes nothing.
			colorComboBox.SelectedIndexChanged += new EventHandler(this.option_Changed);
			mergedCheckBox.CheckedChanged += new EventHandler(this.option_Changed);
			bgMaterialCheckBox.CheckedChanged += new EventHandler(this.option_Changed);
			marginsCheckBox.CheckedChanged += new EventHandler(this.option_Changed);
			fitToPageCheckBox.CheckedChanged += new EventHandler(this.option_Changed);

			printPreviewControl.Document = printData.PrintDocument;
			// The preview prints the whole document before it shows it; the page count is known
			// when that ends.
			printData.PrintDocument.EndPrint += new PrintEventHandler(this.printDocument_EndPrint);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.optionsPanel = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.colorComboBox = new System.Windows.Forms.ComboBox();
			this.mergedCheckBox = new System.Windows.Forms.CheckBox();
			this.bgMaterialCheckBox = new System.Windows.Forms.CheckBox();
			this.marginsCheckBox = new System.Windows.Forms.CheckBox();
			this.fitToPageCheckBox = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.pageUpDown = new System.Windows.Forms.NumericUpDown();
			this.closeButton = new System.Windows.Forms.Button();
			this.printPreviewControl = new System.Windows.Forms.PrintPreviewControl();
			this.optionsPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pageUpDown)).BeginInit();
			this.SuspendLayout();
			// 
			// optionsPanel
			// 
			this.optionsPanel.Controls.Add(this.label1);
			this.optionsPanel.Controls.Add(this.colorComboBox);
			this.optionsPanel.Controls.Add(this.mergedCheckBox);
			this.optionsPanel.Controls.Add(this.bgMaterialCheckBox);
			this.optionsPanel.Controls.Add(this.marginsCheckBox);
			this.optionsPanel.Controls.Add(this.fitToPageCheckBox);
			this.optionsPanel.Controls.Add(this.label2);
			this.optionsPanel.Controls.Add(this.pageUpDown);
			this.optionsPanel.Controls.Add(this.closeButton);
			this.optionsPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsPanel.Location = new System.Drawing.Point(0, 0);
			this.optionsPanel.Name = "optionsPanel";
			this.optionsPanel.Size = new System.Drawing.Size(792, 64);
			this.optionsPanel.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 16);
			this.label1.TabIndex = 9;
			this.label1.Text = "Print in:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// colorComboBox
			// 
			this.colorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.colorComboBox.Items.AddRange(new object[] {
															   "Color",
															   "Greyscale"});
			this.colorComboBox.Location = new System.Drawing.Point(64, 8);
			this.colorComboBox.Name = "colorComboBox";
			this.colorComboBox.Size = new System.Drawing.Size(112, 21);
			this.colorComboBox.TabIndex = 0;
			// 
			// mergedCheckBox
			// 
			this.mergedCheckBox.Location = new System.Drawing.Point(192, 6);
			this.mergedCheckBox.Name = "mergedCheckBox";
			this.mergedCheckBox.Size = new System.Drawing.Size(240, 24);
			this.mergedCheckBox.TabIndex = 1;
			this.mergedCheckBox.Text = "Merge Layers (else a page per layer)";
			// 
			// bgMaterialCheckBox
			// 
			this.bgMaterialCheckBox.Location = new System.Drawing.Point(192, 34);
			this.bgMaterialCheckBox.Name = "bgMaterialCheckBox";
			this.bgMaterialCheckBox.Size = new System.Drawing.Size(240, 24);
			this.bgMaterialCheckBox.TabIndex = 2;
			this.bgMaterialCheckBox.Text = "Print Background Material";
			// 
			// marginsCheckBox
			// 
			this.marginsCheckBox.Location = new System.Drawing.Point(448, 6);
			this.marginsCheckBox.Name = "marginsCheckBox";
			this.marginsCheckBox.Size = new System.Drawing.Size(128, 24);
			this.marginsCheckBox.TabIndex = 3;
			this.marginsCheckBox.Text = "Use Margins";
			// 
			// fitToPageCheckBox
			// 
			this.fitToPageCheckBox.Location = new System.Drawing.Point(448, 34);
			this.fitToPageCheckBox.Name = "fitToPageCheckBox";
			this.fitToPageCheckBox.Size = new System.Drawing.Size(128, 24);
			this.fitToPageCheckBox.TabIndex = 4;
			this.fitToPageCheckBox.Text = "Fit To Page";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 38);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 10;
			this.label2.Text = "Page:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// pageUpDown
			// 
			this.pageUpDown.Location = new System.Drawing.Point(64, 36);
			this.pageUpDown.Minimum = new System.Decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.pageUpDown.Maximum = new System.Decimal(new int[] {
																	  1,
																	  0,
																	  0,
																	  0});
			this.pageUpDown.Name = "pageUpDown";
			this.pageUpDown.Size = new System.Drawing.Size(56, 20);
			this.pageUpDown.TabIndex = 5;
			this.pageUpDown.Value = new System.Decimal(new int[] {
																	1,
																	0,
																	0,
																	0});
			this.pageUpDown.ValueChanged += new System.EventHandler(this.pageUpDown_ValueChanged);
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeButton.Location = new System.Drawing.Point(704, 20);
			this.closeButton.Name = "closeButton";
			this.closeButton.TabIndex = 6;
			this.closeButton.Text = "&Close";
			this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
			// 
			// printPreviewControl
			// 
			this.printPreviewControl.AutoZoom = true;
			this.printPreviewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.printPreviewControl.Location = new System.Drawing.Point(0, 64);
			this.printPreviewControl.Name = "printPreviewControl";
			this.printPreviewControl.Size = new System.Drawing.Size(792, 502);
			this.printPreviewControl.TabIndex = 1;
			// 
			// PrintPreview
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.closeButton;
			this.ClientSize = new System.Drawing.Size(792, 566);
			this.Controls.Add(this.printPreviewControl);
			this.Controls.Add(this.optionsPanel);
			this.MinimizeBox = false;
			this.Name = "PrintPreview";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Print Preview";
			this.Closed += new System.EventHandler(this.PrintPreview_Closed);
			this.optionsPanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pageUpDown)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Makes the images again with the changed options and shows the new pages from the first.
		/// </summary>
		private void option_Changed(object sender, System.EventArgs e)
		{
			printData.ColorOption = colorComboBox.SelectedIndex;
			printData.PrintMerged = mergedCheckBox.Checked;
			printData.PrintBgMaterial = bgMaterialCheckBox.Checked;
			printData.UseMargins = marginsCheckBox.Checked;
			printData.FitToPage = fitToPageCheckBox.Checked;

			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			printData.Prepare();
			pageUpDown.Value = 1;
			printPreviewControl.InvalidatePreview();
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		/// <summary>
		/// The page box goes up to the number of pages just printed for the preview.
		/// </summary>
		private void printDocument_EndPrint(object sender, PrintEventArgs e)
		{
			pageUpDown.Maximum = printData.LastPageCount;
		}

		/// <summary>
		/// The print document belongs to the stencil and outlives this window. Under Mono the
		/// preview leaves its own print controller on the document, which would send the next
		/// preview's or print's pages to this closed window, so the default one is put back.
		/// </summary>
		private void PrintPreview_Closed(object sender, System.EventArgs e)
		{
			printData.PrintDocument.EndPrint -= new PrintEventHandler(this.printDocument_EndPrint);
			printData.PrintDocument.PrintController = null;
		}

		private void pageUpDown_ValueChanged(object sender, System.EventArgs e)
		{
			printPreviewControl.StartPage = (int)pageUpDown.Value - 1;
		}

		private void closeButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
