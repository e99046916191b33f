/*
 * Builds one settings control per tool, all hidden and stacked at nearly the same spot, and keeps
 * at most one visible for the current tool. The CurrentTool setter recomputes every control's
 * Visible flag on each assignment. For MODIFY it also checks the type of the current view's layer.
 * UpdateToolSettings copies the stored global settings into the child controls. PenSize and
 * RefreshVectorModifyTool pass straight through to a single child control.
 */
namespace Belrevo.Lib.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Belrevo.Lib.DataObjects;
	using Belrevo.Lib.Drawing;
	using Belrevo.Lib.Drawing.Layers;
	using Belrevo.Lib.DialogBoxes;
	using Belrevo.Lib.Drawing.Commands;

	/// <summary>
	/// Side panel that hosts one settings control per tool and shows only the one that matches
	/// CurrentTool.
	/// </summary>
	public class ToolSettingsControl : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label selLabel;
		private TSPenPlugInControl tsPenPlugInControl1;
		/// <summary>
		/// Building this control in InitializeComponent writes circle and size 8 into the global
		/// eraser settings. Stored eraser values reach it only when UpdateToolSettings runs
		/// afterwards.
		/// </summary>
		private TSEraserPlugInControl tsEraserPlugInControl1;
		private TSShapePlugInControl tsShapePlugInControl1;
		private TSSelectPlugInControl tsSelectPlugInControl1;
		private TSModifyPlugInControl tsModifyPlugInControl1;
		private TSModifyVectorPlugInControl tsModifyVectorPlugInControl1;
		private TSFillPlugInControl tsFillPlugInControl1;
		private TSPreviewMaterialPlugInControl tsPreviewMaterialPlugInControl1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Only the field is set here, not the CurrentTool setter, so every settings control stays
		/// hidden until CurrentTool is first assigned.
		/// </summary>
		private ToolType currentTool = ToolType.SELECT;

		public ToolSettingsControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();    
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.label1 = new System.Windows.Forms.Label();
			this.selLabel = new System.Windows.Forms.Label();
			this.tsPenPlugInControl1 = new Belrevo.Lib.Controls.TSPenPlugInControl();
			this.tsEraserPlugInControl1 = new Belrevo.Lib.Controls.TSEraserPlugInControl();
			this.tsShapePlugInControl1 = new Belrevo.Lib.Controls.TSShapePlugInControl();
			this.tsSelectPlugInControl1 = new Belrevo.Lib.Controls.TSSelectPlugInControl();
			this.tsModifyPlugInControl1 = new Belrevo.Lib.Controls.TSModifyPlugInControl();
			this.tsModifyVectorPlugInControl1 = new Belrevo.Lib.Controls.TSModifyVectorPlugInControl();
			this.tsFillPlugInControl1 = new Belrevo.Lib.Controls.TSFillPlugInControl();
			this.tsPreviewMaterialPlugInControl1 = new Belrevo.Lib.Controls.TSPreviewMaterialPlugInControl();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(198)), ((System.Byte)(190)), ((System.Byte)(181)));
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 16);
			this.label1.TabIndex = 7;
			this.label1.Text = " Tool Settings";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// selLabel
			// 
			this.selLabel.Enabled = false;
			this.selLabel.Location = new System.Drawing.Point(20, 16);
			this.selLabel.Name = "selLabel";
			this.selLabel.Size = new System.Drawing.Size(80, 23);
			this.selLabel.TabIndex = 8;
			this.selLabel.Text = "(Not Available)";
			this.selLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// tsPenPlugInControl1
			// 
			this.tsPenPlugInControl1.Location = new System.Drawing.Point(16, 16);
			this.tsPenPlugInControl1.Name = "tsPenPlugInControl1";
			this.tsPenPlugInControl1.PenSize = 1;
			this.tsPenPlugInControl1.Size = new System.Drawing.Size(88, 32);
			this.tsPenPlugInControl1.TabIndex = 9;
			this.tsPenPlugInControl1.TabStop = false;
			this.tsPenPlugInControl1.Visible = false;
			// 
			// tsEraserPlugInControl1
			// 
			this.tsEraserPlugInControl1.HeadType = 0;
			this.tsEraserPlugInControl1.Location = new System.Drawing.Point(16, 16);
			this.tsEraserPlugInControl1.Name = "tsEraserPlugInControl1";
			this.tsEraserPlugInControl1.Size = new System.Drawing.Size(88, 184);
			this.tsEraserPlugInControl1.TabIndex = 10;
			this.tsEraserPlugInControl1.TabStop = false;
			this.tsEraserPlugInControl1.ToolSize = 8;
			this.tsEraserPlugInControl1.Visible = false;
			// 
			// tsShapePlugInControl1
			// 
			this.tsShapePlugInControl1.Location = new System.Drawing.Point(8, 16);
			this.tsShapePlugInControl1.Name = "tsShapePlugInControl1";
			this.tsShapePlugInControl1.Size = new System.Drawing.Size(104, 120);
			this.tsShapePlugInControl1.TabIndex = 11;
			this.tsShapePlugInControl1.TabStop = false;
			this.tsShapePlugInControl1.Visible = false;
			// 
			// tsSelectPlugInControl1
			// 
			this.tsSelectPlugInControl1.Location = new System.Drawing.Point(8, 16);
			this.tsSelectPlugInControl1.Name = "tsSelectPlugInControl1";
			this.tsSelectPlugInControl1.Size = new System.Drawing.Size(104, 40);
			this.tsSelectPlugInControl1.TabIndex = 12;
			this.tsSelectPlugInControl1.TabStop = false;
			this.tsSelectPlugInControl1.Visible = false;
			// 
			// tsModifyPlugInControl1
			// 
			this.tsModifyPlugInControl1.Location = new System.Drawing.Point(8, 24);
			this.tsModifyPlugInControl1.Name = "tsModifyPlugInControl1";
			this.tsModifyPlugInControl1.Size = new System.Drawing.Size(104, 176);
			this.tsModifyPlugInControl1.TabIndex = 13;
			this.tsModifyPlugInControl1.TabStop = false;
			this.tsModifyPlugInControl1.Visible = false;
			// 
			// tsModifyVectorPlugInControl1
			// 
			this.tsModifyVectorPlugInControl1.Location = new System.Drawing.Point(8, 24);
			this.tsModifyVectorPlugInControl1.Name = "tsModifyVectorPlugInControl1";
			this.tsModifyVectorPlugInControl1.Size = new System.Drawing.Size(104, 152);
			this.tsModifyVectorPlugInControl1.TabIndex = 14;
			this.tsModifyVectorPlugInControl1.Visible = false;
			// 
			// tsFillPlugInControl1
			// 
			this.tsFillPlugInControl1.Location = new System.Drawing.Point(8, 24);
			this.tsFillPlugInControl1.Name = "tsFillPlugInControl1";
			this.tsFillPlugInControl1.Size = new System.Drawing.Size(104, 152);
			this.tsFillPlugInControl1.TabIndex = 15;
			this.tsFillPlugInControl1.TabStop = false;
			this.tsFillPlugInControl1.Visible = false;
			// 
			// tsPreviewMaterialPlugInControl1
			// 
			this.tsPreviewMaterialPlugInControl1.Location = new System.Drawing.Point(8, 24);
			this.tsPreviewMaterialPlugInControl1.Name = "tsPreviewMaterialPlugInControl1";
			this.tsPreviewMaterialPlugInControl1.Size = new System.Drawing.Size(120, 128);
			this.tsPreviewMaterialPlugInControl1.TabIndex = 16;
			this.tsPreviewMaterialPlugInControl1.TabStop = false;
			this.tsPreviewMaterialPlugInControl1.Visible = false;
			// 
			// ToolSettingsControl
			// 
			this.Controls.Add(this.tsPreviewMaterialPlugInControl1);
			this.Controls.Add(this.tsFillPlugInControl1);
			this.Controls.Add(this.tsModifyVectorPlugInControl1);
			this.Controls.Add(this.tsModifyPlugInControl1);
			this.Controls.Add(this.tsSelectPlugInControl1);
			this.Controls.Add(this.tsShapePlugInControl1);
			this.Controls.Add(this.tsEraserPlugInControl1);
			this.Controls.Add(this.tsPenPlugInControl1);
			this.Controls.Add(this.selLabel);
			this.Controls.Add(this.label1);
			this.Name = "ToolSettingsControl";
			this.Size = new System.Drawing.Size(120, 224);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Passed to the vector modify control even when that control is hidden.
		/// </summary>
		public void RefreshVectorModifyTool()
		{
			tsModifyVectorPlugInControl1.RefreshModifyVector();			
		}

		public ToolType CurrentTool
		{
			get {return currentTool; }
			set
			{
				// The checks run again on every assignment, even when the same tool is set twice,
				// so setting MODIFY again picks up a changed layer type. If MODIFY is set on a
				// layer that is neither RasterLayer nor VectorLayer, both modify controls and
				// selLabel stay hidden, and only the title label shows.
				currentTool = value;
				// MOVE and NONE have no settings control, so they show the "(Not Available)" label
				// instead.
				selLabel.Visible = ((currentTool == ToolType.MOVE) || (currentTool == ToolType.NONE));
				tsSelectPlugInControl1.Visible = (currentTool == ToolType.SELECT);
				tsEraserPlugInControl1.Visible = (currentTool == ToolType.ERASER);
				tsPenPlugInControl1.Visible = (currentTool == ToolType.PEN);
				tsShapePlugInControl1.Visible = (currentTool == ToolType.SHAPE);
				// For MODIFY, the layer type decides which control appears. That choice is made
				// only when CurrentTool is set, and CurrentView must be non-null at that moment.
				tsModifyPlugInControl1.Visible = ((currentTool == ToolType.MODIFY) && (GlobalApplicationSettings.CurrentView.CurrentLayer is RasterLayer));
				tsModifyVectorPlugInControl1.Visible = ((currentTool == ToolType.MODIFY) && (GlobalApplicationSettings.CurrentView.CurrentLayer is VectorLayer));
				tsFillPlugInControl1.Visible = (currentTool == ToolType.FILL);
				tsPreviewMaterialPlugInControl1.Visible = (currentTool == ToolType.PREVIEW);
			}
		}

		public int PenSize
		{
			// Nothing is stored here: the value lives only in the pen control.
			get {return tsPenPlugInControl1.PenSize;}
			set {tsPenPlugInControl1.PenSize = value;}
		}

		/// <summary>
		/// Pushes the stored global settings into the pen, select, eraser and shape controls. The
		/// fill, modify and preview controls are not refreshed here.
		/// </summary>
		public void UpdateToolSettings()
		{
			// The pen size goes through the PenSize property, while the other three controls each
			// read their own values from the global settings.
			PenSize = GlobalApplicationSettings.PenSize;
			tsSelectPlugInControl1.UpdateToolSettings();
			tsEraserPlugInControl1.UpdateToolSettings();
			tsShapePlugInControl1.UpdateToolSettings();
		}

	}
}
