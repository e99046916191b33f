/*
 * Shows a StencilObject's Step1Image, fitted to a centred picture box, and lets the user flip,
 * mirror, rotate by a chosen angle, drag out a crop, and undo these edits. Each edit builds a new
 * bitmap and passes it to RefreshImage. RefreshImage pushes the displayed image onto the undo
 * stack, shows a fitted copy and writes the new bitmap back to Step1Image. A crop runs across
 * MouseDown, MouseMove and MouseUp, which share the cropping flag and the start point. DataObject
 * must be set before any tool is used, because the handlers read both the picture box image and
 * the StencilObject.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Utilities;

using Belrevo.Lib.Controls.Cursors;

namespace Belrevo.Lib.Controls
{
	/// <summary>
	/// IIWStep2 is the user control that allows editing of
	/// the image by using modification tools.
	/// </summary>
	public class IIWStep2 : UserControl
	{
		#region User Controls
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Panel imageWorkPanel;

		private System.Windows.Forms.Button mirrorButton;
		private System.Windows.Forms.Button flipButton;

		private System.Windows.Forms.NumericUpDown rotateUpDown;
		private System.Windows.Forms.Button rotateButton;
		private System.ComponentModel.Container components = null;
		#endregion

		#region Private Members
		/// <summary>
		/// The associated StencilObject
		/// </summary>
		private StencilObject so = null;
		/// <summary>
		/// Indicates that the user is cropping the image
		/// </summary>
		private bool cropping = false;
		/// <summary>
		/// Where the user started to crop the image from
		/// </summary>
		private Point startCropPos = Point.Empty;

		private PictureBox pictureBox1;
		private Button undoButton;
		/// <summary>
		/// The index of the current Image Modifier Tool
		/// </summary>
		private int toolButtonIndex = 0;
		/// <summary>
		/// Past image states
		/// </summary>
		private UndoStack undoStack = null;
		#endregion

		public IIWStep2()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Holds the states Undo goes back to. DataObject clears it for each new image.
			undoStack = new UndoStack();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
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
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.undoButton = new System.Windows.Forms.Button();
			this.rotateButton = new System.Windows.Forms.Button();
			this.rotateUpDown = new System.Windows.Forms.NumericUpDown();
			this.mirrorButton = new System.Windows.Forms.Button();
			this.flipButton = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.imageWorkPanel = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.rotateUpDown)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.imageWorkPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(190)), ((System.Byte)(181)));
			this.label1.Dock = System.Windows.Forms.DockStyle.Top;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(784, 40);
			this.label1.TabIndex = 1;
			this.label1.Text = " Step 2 - Modify Image";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.undoButton);
			this.groupBox1.Controls.Add(this.rotateButton);
			this.groupBox1.Controls.Add(this.rotateUpDown);
			this.groupBox1.Controls.Add(this.mirrorButton);
			this.groupBox1.Controls.Add(this.flipButton);
			this.groupBox1.Location = new System.Drawing.Point(8, 48);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(136, 152);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Tools";
			// 
			// undoButton
			// 
			this.undoButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.undoButton.Location = new System.Drawing.Point(8, 120);
			this.undoButton.Name = "undoButton";
			this.undoButton.Size = new System.Drawing.Size(120, 22);
			this.undoButton.TabIndex = 18;
			this.undoButton.TabStop = false;
			this.undoButton.Text = "Undo";
			this.undoButton.Click += new System.EventHandler(this.undoButton_Click);
			// 
			// rotateButton
			// 
			this.rotateButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.rotateButton.Location = new System.Drawing.Point(8, 80);
			this.rotateButton.Name = "rotateButton";
			this.rotateButton.Size = new System.Drawing.Size(64, 22);
			this.rotateButton.TabIndex = 17;
			this.rotateButton.TabStop = false;
			this.rotateButton.Text = "Rotate";
			this.rotateButton.Click += new System.EventHandler(this.rotateButton_Click);
			// 
			// rotateUpDown
			// 
			this.rotateUpDown.Location = new System.Drawing.Point(80, 80);
			this.rotateUpDown.Maximum = new System.Decimal(new int[] {
																		 360,
																		 0,
																		 0,
																		 0});
			this.rotateUpDown.Name = "rotateUpDown";
			this.rotateUpDown.Size = new System.Drawing.Size(48, 20);
			this.rotateUpDown.TabIndex = 16;
			this.rotateUpDown.TabStop = false;
			this.rotateUpDown.Value = new System.Decimal(new int[] {
																	   180,
																	   0,
																	   0,
																	   0});
			// 
			// mirrorButton
			// 
			this.mirrorButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.mirrorButton.Location = new System.Drawing.Point(8, 48);
			this.mirrorButton.Name = "mirrorButton";
			this.mirrorButton.Size = new System.Drawing.Size(120, 22);
			this.mirrorButton.TabIndex = 12;
			this.mirrorButton.TabStop = false;
			this.mirrorButton.Text = "Mirror";
			this.mirrorButton.Click += new System.EventHandler(this.mirrorButton_Click);
			// 
			// flipButton
			// 
			this.flipButton.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.flipButton.Location = new System.Drawing.Point(8, 24);
			this.flipButton.Name = "flipButton";
			this.flipButton.Size = new System.Drawing.Size(120, 22);
			this.flipButton.TabIndex = 10;
			this.flipButton.TabStop = false;
			this.flipButton.Text = "Flip";
			this.flipButton.Click += new System.EventHandler(this.flipButton_Click);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.imageWorkPanel);
			this.groupBox2.Location = new System.Drawing.Point(152, 48);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(624, 480);
			this.groupBox2.TabIndex = 3;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Image Work Area";
			// 
			// imageWorkPanel
			// 
			this.imageWorkPanel.Controls.Add(this.pictureBox1);
			this.imageWorkPanel.Location = new System.Drawing.Point(8, 24);
			this.imageWorkPanel.Name = "imageWorkPanel";
			this.imageWorkPanel.Size = new System.Drawing.Size(608, 448);
			this.imageWorkPanel.TabIndex = 0;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(608, 448);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseDown);
			this.pictureBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseMove);
			this.pictureBox1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox1_MouseUp);
			this.pictureBox1.MouseEnter += new System.EventHandler(this.pictureBox1_MouseEnter);
			this.pictureBox1.MouseLeave += new System.EventHandler(this.pictureBox1_MouseLeave);
			// 
			// IIWStep2
			// 
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox2);
			this.Name = "IIWStep2";
			this.Size = new System.Drawing.Size(784, 536);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.rotateUpDown)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.imageWorkPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The associated StencilObject
		/// </summary>
		public StencilObject DataObject 
		{
			// Assigning null is ignored, so the previous object and image stay in place.
			get { return so;}
			set
			{
				if (value == null)
					return;

				so = value;
				// Loading a new object starts a fresh history: the fitted image becomes the
				// Original and Undo is disabled until the first edit.
				pictureBox1.Image = ResizeUtility.FitImage(so.Step1Image, pictureBox1.Width, pictureBox1.Height);
				undoStack.Clear();
				undoStack.Original = (System.Drawing.Bitmap)pictureBox1.Image.Clone();
				undoButton.Enabled = false;
			}
		}

		#endregion

		#region Event Handlers

		private void cropButton_Click(object sender, System.EventArgs e)
		{
			toolButtonIndex = 0;
		}

		private void flipButton_Click(object sender, System.EventArgs e)
		{
			Bitmap bmp = (Bitmap)pictureBox1.Image.Clone();
			// Turning 180 degrees and then mirroring horizontally gives the same result as a
			// vertical flip.
			bmp.RotateFlip(RotateFlipType.Rotate180FlipX);
			RefreshImage(bmp);
		}

		private void mirrorButton_Click(object sender, System.EventArgs e)
		{
			Bitmap bmp = (Bitmap)pictureBox1.Image.Clone();
			bmp.RotateFlip(RotateFlipType.RotateNoneFlipX);
			RefreshImage(bmp);
		}

		private void rotateButton_Click(object sender, System.EventArgs e)
		{
			// The image turns about its centre on a canvas of the same size. At 90 degrees a
			// 200x100 image spans y from -50 to 150, so the top and bottom are cut off and the
			// strips left and right of x 50 to 150 stay black.
			int x = pictureBox1.Image.Width / 2;
			int y = pictureBox1.Image.Height / 2;
			Bitmap bmp = new Bitmap(pictureBox1.Image.Width, pictureBox1.Image.Height);
			Graphics g = Graphics.FromImage(bmp);
			g.Clear(Color.Black);
			
			// The up-down allows 0 to 360 and starts at 180.
			int angle = (int) rotateUpDown.Value;
			
			Matrix matrix = new Matrix();
			matrix.RotateAt((float)angle, new PointF(x,y));
			g.Transform = matrix;
			g.DrawImage(pictureBox1.Image, 0,0, pictureBox1.Image.Width, pictureBox1.Image.Height);
			g.Dispose();
			matrix.Dispose();
			RefreshImage(bmp);
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		private void pictureBox1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Pressing on the picture starts a crop. The point is in picture box coordinates,
			// which MouseUp shifts into image coordinates.
			cropping = true;
			startCropPos = new Point(e.X, e.Y);
		}

		private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (cropping)
			{
				// Refresh repaints the picture box, which erases the rectangle drawn on the last
				// move before the new one is drawn.
				pictureBox1.Refresh();
				// The rectangle takes the smaller coordinate on each axis, so it works for a drag
				// in any direction. A drag from (50,40) to (20,60) gives X 20, Y 40, width 30,
				// height 20.
				Rectangle rect = new Rectangle(startCropPos.X < e.X ? startCropPos.X : e.X, startCropPos.Y < e.Y ? startCropPos.Y : e.Y, Math.Abs(e.X - startCropPos.X), Math.Abs(e.Y - startCropPos.Y));
				Graphics g = pictureBox1.CreateGraphics();
				g.DrawRectangle(Pens.Green, rect);
			}
		}

		private void pictureBox1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (cropping)
			{
				Graphics g = pictureBox1.CreateGraphics();
				Rectangle rect = new Rectangle(startCropPos.X < e.X ? startCropPos.X : e.X, startCropPos.Y < e.Y ? startCropPos.Y : e.Y, Math.Abs(e.X - startCropPos.X), Math.Abs(e.Y - startCropPos.Y));
				g.DrawRectangle(Pens.Green, rect);
				cropping = false;
				// A click without a drag crops nothing.
				if (rect.Width == 0 || rect.Height == 0) return;

				// CenterImage leaves a margin of half the spare space on each side. With a 608x448
				// box and a 400x300 image the margins are 104 and 74, so a box point (150,100) is
				// image point (46,26).
				int moveX = (pictureBox1.Width - pictureBox1.Image.Width) / 2;
				int moveY = (pictureBox1.Height - pictureBox1.Image.Height) / 2;

				rect.X -= moveX;
				rect.Y -= moveY;
				// Only the part of the selection on the image is cut, so a selection that starts
				// or ends outside the image stops at its edges. One wholly outside crops nothing.
				rect.Intersect(new Rectangle(0, 0, pictureBox1.Image.Width, pictureBox1.Image.Height));
				if (rect.Width == 0 || rect.Height == 0) return;

				// The cut uses the displayed, fitted image, so the crop is taken at display size.
				Bitmap bmp = ResizeUtility.CutImage((Bitmap)pictureBox1.Image, rect);
				RefreshImage(bmp);
			}
		}

		private void RefreshImage(Bitmap newImage)
		{
			// The current image is pushed before it is replaced, so Undo returns to the state just
			// before this edit.
			undoStack.Push((Bitmap)pictureBox1.Image);
			pictureBox1.Image = ResizeUtility.FitImage(newImage, pictureBox1.Width, pictureBox1.Height);
			pictureBox1.Refresh();
			// Step1Image receives the unfitted bitmap, while the picture box shows a fitted copy
			// of it.
			so.Step1Image = newImage;
			undoButton.Enabled = true;
		}

		private void undoButton_Click(object sender, System.EventArgs e)
		{
			// A null from the stack leaves the image unchanged.
			Bitmap bmp = undoStack.Pop();
			if (bmp == null)
				return;
			// The displayed image is disposed and cleared before the restored bitmap is assigned.
			pictureBox1.Image.Dispose();
			pictureBox1.Image = null;
			pictureBox1.Image = ResizeUtility.FitImage(bmp, pictureBox1.Width, pictureBox1.Height);
			pictureBox1.Refresh();
			// The popped bitmap becomes Step1Image, so later steps see the restored state.
			so.Step1Image = bmp;
		}

		private void pictureBox1_MouseEnter(object sender, System.EventArgs e)
		{
			this.Cursor = BelrevoCursors.CropCursor;
		}

		private void pictureBox1_MouseLeave(object sender, System.EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.Default;
		}

		#endregion


	}
}
