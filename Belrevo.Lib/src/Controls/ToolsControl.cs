/*
 * Implements a WinForms tool palette that tracks which drawing tool is active and reports every
 * change through the ToolTypeChanged event. Clicking a tool button saves the previous tool in
 * lastTool, stores the new one in currentTool, highlights that button alone, returns focus to the
 * current view and raises the event. The CurrentTool setter does the same for changes made in
 * code, but ignores a tool whose button is disabled. EnableButtons, EnableButtonsByType and
 * EnableModify control which buttons can be used, and two of them fall back to SELECT. ImportImage
 * turns a chosen bitmap into a new centered raster layer and adds it to the current document, its
 * history and the layer list.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.Controls
{
    public class ToolsControl : UserControl
    {
        #region Windows Form Items
        private Button penButton;
        private Button selectButton;
        private Button shapeButton;
        private Button textButton;
        private Button eraserButton;
        private IContainer components;
        private Label label1;
        private Button importImageButton;
        private Button fillButton;
        private ImageList imageList1;
        private Button moveButton;
        private Button modifyButton;
        private Button previewButton;
        /// <summary>
        /// Raised with this control and currentTool after each tool change, including the SELECT
        /// fall-backs in EnableButtons and EnableModify. It is not raised when the CurrentTool
        /// setter rejects a tool.
        /// </summary>
        public event ToolTypeChangedEventHandler ToolTypeChanged;
        #endregion

        #region Private Global Variables
        /// <summary>
        /// Starts as SELECT to match the highlight the constructor puts on selectButton.
        /// </summary>
        private ToolType currentTool = ToolType.SELECT;
        /// <summary>
        /// Holds the tool that was active before the most recent change that went through a click
        /// handler, the setter or EnableButtons. Both fields start as SELECT.
        /// </summary>
        private ToolType lastTool = ToolType.SELECT;
        #endregion

        #region ToolsControl(), Dispose(), InitializeComponent()
        public ToolsControl()
        {
            InitializeComponent();

            // Highlight the Select Button
            selectButton.ForeColor = SystemColors.Highlight;            
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // imageList1 is created with components as its container, so disposing components also
            // releases the button images.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ToolsControl));
            this.penButton = new System.Windows.Forms.Button();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.shapeButton = new System.Windows.Forms.Button();
            this.selectButton = new System.Windows.Forms.Button();
            this.textButton = new System.Windows.Forms.Button();
            this.eraserButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.importImageButton = new System.Windows.Forms.Button();
            this.fillButton = new System.Windows.Forms.Button();
            this.moveButton = new System.Windows.Forms.Button();
            this.modifyButton = new System.Windows.Forms.Button();
            this.previewButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // penButton
            // 
            this.penButton.Enabled = false;
            this.penButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.penButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.penButton.ImageIndex = 7;
            this.penButton.ImageList = this.imageList1;
            this.penButton.Location = new System.Drawing.Point(8, 96);
            this.penButton.Name = "penButton";
            this.penButton.Size = new System.Drawing.Size(104, 22);
            this.penButton.TabIndex = 0;
            this.penButton.TabStop = false;
            this.penButton.Text = "Pen";
            this.penButton.Click += new System.EventHandler(this.penButton_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Red;
            // 
            // shapeButton
            // 
            this.shapeButton.Enabled = false;
            this.shapeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.shapeButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.shapeButton.ImageIndex = 9;
            this.shapeButton.ImageList = this.imageList1;
            this.shapeButton.Location = new System.Drawing.Point(8, 168);
            this.shapeButton.Name = "shapeButton";
            this.shapeButton.Size = new System.Drawing.Size(104, 22);
            this.shapeButton.TabIndex = 0;
            this.shapeButton.TabStop = false;
            this.shapeButton.Text = "Shape";
            this.shapeButton.Click += new System.EventHandler(this.shapeButton_Click);
            // 
            // selectButton
            // 
            this.selectButton.Enabled = false;
            this.selectButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.selectButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.selectButton.ImageIndex = 6;
            this.selectButton.ImageList = this.imageList1;
            this.selectButton.Location = new System.Drawing.Point(8, 24);
            this.selectButton.Name = "selectButton";
            this.selectButton.Size = new System.Drawing.Size(104, 22);
            this.selectButton.TabIndex = 0;
            this.selectButton.TabStop = false;
            this.selectButton.Text = " Select";
            this.selectButton.Click += new System.EventHandler(this.selectButton_Click);
            // 
            // textButton
            // 
            this.textButton.Enabled = false;
            this.textButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.textButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.textButton.ImageIndex = 10;
            this.textButton.ImageList = this.imageList1;
            this.textButton.Location = new System.Drawing.Point(8, 192);
            this.textButton.Name = "textButton";
            this.textButton.Size = new System.Drawing.Size(104, 22);
            this.textButton.TabIndex = 0;
            this.textButton.TabStop = false;
            this.textButton.Text = "Text";
            this.textButton.Click += new System.EventHandler(this.textButton_Click);
            // 
            // eraserButton
            // 
            this.eraserButton.Enabled = false;
            this.eraserButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.eraserButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.eraserButton.ImageIndex = 11;
            this.eraserButton.ImageList = this.imageList1;
            this.eraserButton.Location = new System.Drawing.Point(8, 120);
            this.eraserButton.Name = "eraserButton";
            this.eraserButton.Size = new System.Drawing.Size(104, 22);
            this.eraserButton.TabIndex = 0;
            this.eraserButton.TabStop = false;
            this.eraserButton.Text = "Eraser";
            this.eraserButton.Click += new System.EventHandler(this.eraserButton_Click);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(198)))), ((int)(((byte)(190)))), ((int)(((byte)(181)))));
            this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = " Tools";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // importImageButton
            // 
            this.importImageButton.Enabled = false;
            this.importImageButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.importImageButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.importImageButton.ImageIndex = 12;
            this.importImageButton.ImageList = this.imageList1;
            this.importImageButton.Location = new System.Drawing.Point(8, 216);
            this.importImageButton.Name = "importImageButton";
            this.importImageButton.Size = new System.Drawing.Size(104, 22);
            this.importImageButton.TabIndex = 7;
            this.importImageButton.TabStop = false;
            this.importImageButton.Text = "Import...";
            this.importImageButton.Click += new System.EventHandler(this.importImageButton_Click);
            // 
            // fillButton
            // 
            this.fillButton.Enabled = false;
            this.fillButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.fillButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.fillButton.ImageIndex = 8;
            this.fillButton.ImageList = this.imageList1;
            this.fillButton.Location = new System.Drawing.Point(8, 144);
            this.fillButton.Name = "fillButton";
            this.fillButton.Size = new System.Drawing.Size(104, 22);
            this.fillButton.TabIndex = 8;
            this.fillButton.TabStop = false;
            this.fillButton.Text = "&Fill";
            this.fillButton.Click += new System.EventHandler(this.fillButton_Click);
            // 
            // moveButton
            // 
            this.moveButton.Enabled = false;
            this.moveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.moveButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.moveButton.ImageIndex = 14;
            this.moveButton.ImageList = this.imageList1;
            this.moveButton.Location = new System.Drawing.Point(8, 48);
            this.moveButton.Name = "moveButton";
            this.moveButton.Size = new System.Drawing.Size(104, 22);
            this.moveButton.TabIndex = 9;
            this.moveButton.TabStop = false;
            this.moveButton.Text = " Move";
            this.moveButton.Click += new System.EventHandler(this.moveButton_Click);
            // 
            // modifyButton
            // 
            this.modifyButton.Enabled = false;
            this.modifyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.modifyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.modifyButton.ImageIndex = 15;
            this.modifyButton.ImageList = this.imageList1;
            this.modifyButton.Location = new System.Drawing.Point(8, 72);
            this.modifyButton.Name = "modifyButton";
            this.modifyButton.Size = new System.Drawing.Size(104, 22);
            this.modifyButton.TabIndex = 10;
            this.modifyButton.TabStop = false;
            this.modifyButton.Text = "Modify";
            this.modifyButton.Click += new System.EventHandler(this.modifyButton_Click);
            // 
            // previewButton
            // 
            this.previewButton.Enabled = false;
            this.previewButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.previewButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.previewButton.ImageIndex = 16;
            this.previewButton.ImageList = this.imageList1;
            this.previewButton.Location = new System.Drawing.Point(8, 240);
            this.previewButton.Name = "previewButton";
            this.previewButton.Size = new System.Drawing.Size(104, 22);
            this.previewButton.TabIndex = 11;
            this.previewButton.TabStop = false;
            this.previewButton.Text = "Preview";
            this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
            // 
            // ToolsControl
            // 
            this.Controls.Add(this.previewButton);
            this.Controls.Add(this.modifyButton);
            this.Controls.Add(this.moveButton);
            this.Controls.Add(this.fillButton);
            this.Controls.Add(this.importImageButton);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.eraserButton);
            this.Controls.Add(this.textButton);
            this.Controls.Add(this.selectButton);
            this.Controls.Add(this.shapeButton);
            this.Controls.Add(this.penButton);
            this.Name = "ToolsControl";
            this.Size = new System.Drawing.Size(120, 272);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Enables / disables all of the tool buttons
        /// </summary>
        /// <param name="enable">True to enable, false to disable</param>
        public void EnableButtons(bool enable)
        {
            selectButton.Enabled = enable;
            penButton.Enabled = enable;
            eraserButton.Enabled = enable;
            fillButton.Enabled = enable;
            moveButton.Enabled = enable;
            shapeButton.Enabled = enable;
            textButton.Enabled = enable;
            importImageButton.Enabled = enable;
            previewButton.Enabled = enable;
            modifyButton.Enabled = enable;

            // currentTool can only be NONE if it was set through the CurrentTool setter, which has
            // no case for NONE and accepts it. Enabling the buttons recovers from that state by
            // switching to SELECT, which leaves LastTool as NONE.
            if ((enable)&&(currentTool == ToolType.NONE))
            {
                lastTool = currentTool;
                currentTool = ToolType.SELECT;
                ResetButtonForeColor();
                selectButton.ForeColor = SystemColors.Highlight;
                OnToolTypeChanged();
            }
        }

        /// <summary>
        /// Enables / disables buttons depending if the document is a vector document or not.
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="vector"></param>
        public void EnableButtonsByType(bool enable, bool vector)
        {
            // Vector documents get select, pen and eraser disabled. modifyButton is left as it is,
            // so EnableModify decides its state. This method changes only Enabled and does not
            // touch currentTool or the highlighting.
            selectButton.Enabled = (enable && (!vector));
            penButton.Enabled = (enable && (!vector));
            eraserButton.Enabled = (enable && (!vector));
            fillButton.Enabled = enable;
            moveButton.Enabled = enable;
            shapeButton.Enabled = enable;
            textButton.Enabled = enable;
            importImageButton.Enabled = enable;
            previewButton.Enabled = enable;
        }

        /// <summary>
        /// Sets the internal tool to select
        /// </summary>
        private void selectButton_Click(object sender, EventArgs e)
        {
            // Each tool handler uses the same order. lastTool is saved before currentTool is
            // overwritten, all colors are reset before one button is highlighted, and focus goes
            // back to the view so keystrokes reach it instead of the button. The event fires last
            // so that handlers see the updated CurrentTool and LastTool.
            lastTool = currentTool;
            currentTool = ToolType.SELECT;
            ResetButtonForeColor();
            selectButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Sets the internal tool to pen
        /// </summary>
        private void penButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.PEN;
            ResetButtonForeColor();
            penButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Sets the internal tool to eraser
        /// </summary>
        private void eraserButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.ERASER;
            ResetButtonForeColor();
            eraserButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Sets the internal tool to fill
        /// </summary>
        private void fillButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.FILL;
            ResetButtonForeColor();
            fillButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Sets the internal tool to path
        /// </summary>
        private void pathButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.PATH;
            ResetButtonForeColor();
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Sets the internal tool to shape
        /// </summary>
        private void shapeButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.SHAPE;
            ResetButtonForeColor();
            shapeButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Sets the internal tool to text
        /// </summary>
        private void textButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.TEXT;
            ResetButtonForeColor();
            textButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Property to get or set the current tool
        /// </summary>
        public ToolType CurrentTool
        {
            get
            {
                return currentTool;
            }
            set
            {
                // A tool whose button is disabled is rejected silently, and currentTool, lastTool
                // and the colors stay unchanged. For example, after EnableButtonsByType(true,
                // true), setting PEN does nothing. Values with no case here, such as NONE or PATH,
                // skip the check.
                switch (value)
                {
                case ToolType.SELECT:
                    if (!selectButton.Enabled)
                        return;
                    break;
                case ToolType.PEN:
                    if (!penButton.Enabled)
                        return;
                    break;
                case ToolType.SHAPE:
                    if (!shapeButton.Enabled)
                        return;
                    break;
                case ToolType.MOVE:
                    if (!moveButton.Enabled)
                        return;
                    break;
                case ToolType.MODIFY:
                    if (!modifyButton.Enabled)
                        return;
                    break;
                case ToolType.ERASER:
                    if (!eraserButton.Enabled)
                        return;
                    break;
                case ToolType.FILL:
                    if (!fillButton.Enabled)
                        return;
                    break;
                case ToolType.TEXT:
                    if (!textButton.Enabled)
                        return;
                    break;
                case ToolType.PREVIEW:
                    if (!previewButton.Enabled)
                        return;
                    break;
                }
                // Assigning the tool that is already current still runs this code, so lastTool
                // becomes equal to currentTool and the event fires again.
                lastTool = currentTool;
                currentTool = value;
                // Sets each color directly from the new tool, which gives the same result as
                // ResetButtonForeColor followed by a single highlight.
                selectButton.ForeColor = currentTool == ToolType.SELECT ? SystemColors.Highlight : SystemColors.ControlText;
                modifyButton.ForeColor = currentTool == ToolType.MODIFY ? SystemColors.Highlight : SystemColors.ControlText;
                penButton.ForeColor = currentTool == ToolType.PEN ? SystemColors.Highlight : SystemColors.ControlText;
                moveButton.ForeColor = currentTool == ToolType.MOVE ? SystemColors.Highlight : SystemColors.ControlText;
                eraserButton.ForeColor = currentTool == ToolType.ERASER ? SystemColors.Highlight : SystemColors.ControlText;
                fillButton.ForeColor = currentTool == ToolType.FILL ? SystemColors.Highlight : SystemColors.ControlText;
                shapeButton.ForeColor = currentTool == ToolType.SHAPE ? SystemColors.Highlight : SystemColors.ControlText;
                textButton.ForeColor = currentTool == ToolType.TEXT ? SystemColors.Highlight : SystemColors.ControlText;
                previewButton.ForeColor = currentTool == ToolType.PREVIEW ? SystemColors.Highlight : SystemColors.ControlText;
                OnToolTypeChanged();
            }
        }

        /// <summary>
        /// Get the last used tool type
        /// </summary>
        public ToolType LastTool
        {
            // For example, clicking Select and then Pen leaves CurrentTool at PEN and LastTool at
            // SELECT.
            get { return lastTool; }
        }

        // Resets the Color of all the buttons back to default
        private void ResetButtonForeColor()
        {
            // Covers the nine tool buttons. importImageButton is never highlighted because it does
            // not change the tool.
            selectButton.ForeColor = SystemColors.ControlText;
            modifyButton.ForeColor = SystemColors.ControlText;
            penButton.ForeColor = SystemColors.ControlText;
            moveButton.ForeColor = SystemColors.ControlText;
            eraserButton.ForeColor = SystemColors.ControlText;
            fillButton.ForeColor = SystemColors.ControlText;            
            shapeButton.ForeColor = SystemColors.ControlText;
            textButton.ForeColor = SystemColors.ControlText;
            previewButton.ForeColor = SystemColors.ControlText;
        }

        /// <summary>
        /// Raises the event
        /// </summary>
        public void OnToolTypeChanged()
        {
            // With no subscribers, a tool change only updates the fields and the colors.
            if (ToolTypeChanged != null)
            {
                ToolTypeChanged(this, currentTool);
            }
        }

        /// <summary>
        /// Begins the Import Image process
        /// </summary>
        public void ImportImage()
        {
            // Nothing changes unless the dialog returns OK.
            ImportImageDlg dlg = new ImportImageDlg();
            if (dlg.ShowDialog(this) == DialogResult.OK)
            {
                Bitmap bitmap = dlg.ImportImage;
                
                // Create a new layer
                RasterLayer layer = new RasterLayer(GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.Height,
                    dlg.LayerName, 0, true, new Point((GlobalApplicationSettings.CurrentDocument.Width - bitmap.Width) / 2,
                    (GlobalApplicationSettings.CurrentDocument.Height - bitmap.Height) / 2), bitmap);
                
                // The command is built before the layer is added and selected, so it receives the
                // CurrentView.CurrentLayer from before the import.
                GlobalApplicationSettings.CurrentDocument.History.Add(new AddLayerDocCommand(layer, 
                    GlobalApplicationSettings.CurrentView.CurrentLayer));                
                GlobalApplicationSettings.CurrentDocument.Layers.Add(layer);

                // The list and the view are refreshed once the layer is in Layers. Then the new
                // layer is made current and focus goes back to the view.
                GlobalApplicationSettings.LayerControl.RefreshList();
                GlobalApplicationSettings.CurrentView.Refresh(true);
                GlobalApplicationSettings.LayerControl.SetCurrentLayer(layer);
                GlobalApplicationSettings.CurrentView.Focus();
            }
            // Runs whether or not the user confirmed the dialog.
            dlg.Dispose();
        }

        /// <summary>
        /// Calls the ImportImage method 
        /// </summary>
        private void importImageButton_Click(object sender, EventArgs e)
        {
            // Importing leaves currentTool and lastTool unchanged and raises no ToolTypeChanged
            // event.
            ImportImage();
        }

        /// <summary>
        /// Follows the same order as selectButton_Click.
        /// </summary>
        private void moveButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.MOVE;
            ResetButtonForeColor();
            moveButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Follows the same order as selectButton_Click. Its button is also controlled by
        /// EnableModify.
        /// </summary>
        private void modifyButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.MODIFY;
            ResetButtonForeColor();
            modifyButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Follows the same order as selectButton_Click.
        /// </summary>
        private void previewButton_Click(object sender, EventArgs e)
        {
            lastTool = currentTool;
            currentTool = ToolType.PREVIEW;
            ResetButtonForeColor();
            previewButton.ForeColor = SystemColors.Highlight;
            GlobalApplicationSettings.CurrentView.Focus();
            OnToolTypeChanged();
        }

        /// <summary>
        /// Unlike EnableButtons, this method changes only modifyButton.
        /// </summary>
        public void EnableModify(bool enable)
        {
            modifyButton.Enabled = enable;
            // Disabling modify while MODIFY is active switches to SELECT and raises the event.
            // lastTool is not updated here, so LastTool keeps whatever it held before this change.
            if (!enable && currentTool == ToolType.MODIFY)
            {
                currentTool = ToolType.SELECT;
                ResetButtonForeColor();
                selectButton.ForeColor = SystemColors.Highlight;
                OnToolTypeChanged();
            }
        }
    }
}
