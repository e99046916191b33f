using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Belrevo.Lib.Drawing;

namespace Belrevo.Lib.Controls.Materials
{
	/// <summary>
	/// The list part of ColorLinkListControl: one ColorLinkControl row per colour of the map,
	/// stacked in listPanel and scrolled by vScrollBar1.
	/// </summary>
	public partial class ColorLinkListControl
	{
		public ColorLinkListControl()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The default row selects itself like the list rows do.
			colorLinkControl1.Click += new EventHandler(Click_ColorLinkHandler);
		}

		#region Public Methods
		/// <summary>
		/// Rebuilds the rows from materialColorMap: the old rows are removed and disposed, the
		/// default row shows the map's default item, and each entry gets a row of its own, in map
		/// order, below the one before. The list is scrolled back to the top and the default row
		/// is selected.
		/// </summary>
		public void UpdateControls()
		{
			for(int i=this.listPanel.Controls.Count-1;i>=0;i--)
			{
				Control c = this.listPanel.Controls[i];
				if(!(c is ColorLinkControl))
					continue;
				this.listPanel.Controls.RemoveAt(i);
				c.Dispose();
			}

			panelOffset = new Point(0,0);
			listSize = new Size(this.listPanel.ClientSize.Width - this.vScrollBar1.Width, 0);

			if(materialColorMap!=null)
			{
				this.colorLinkControl1.SetMapItem(materialColorMap.DefaultItem);

				// Rows are added in map order, so a row's position among the ColorLinkControl
				// children is its index in the map, as SelectedIndex expects.
				for(int i=0;i<materialColorMap.Count;i++)
				{
					ColorLinkControl clc = new ColorLinkControl(materialColorMap[i], materialColorMap.DefaultItem);
					clc.Location = new Point(0, listSize.Height);
					clc.Width = listSize.Width;
					clc.Click += new EventHandler(Click_ColorLinkHandler);
					this.listPanel.Controls.Add(clc);
					listSize.Height += clc.Height;
				}
			}

			// The thumb can travel over the part of the list that does not fit in the panel.
			this.vScrollBar1.Value = 0;
			this.vScrollBar1.Minimum = 0;
			this.vScrollBar1.Maximum = Math.Max(listSize.Height - 1, 0);
			this.vScrollBar1.LargeChange = Math.Max(this.listPanel.ClientSize.Height, 1);
			this.vScrollBar1.SmallChange = 16;
			this.vScrollBar1.Enabled = listSize.Height > this.listPanel.ClientSize.Height;

			SelectedIndex = -1;
		}
		#endregion

		#region Events and Delegates
		/// <summary>
		/// Moves the rows up by the scroll bar's value.
		/// </summary>
		private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
		{
			panelOffset.Y = e.NewValue;

			int top = -panelOffset.Y;
			for(int i=0;i<this.listPanel.Controls.Count;i++)
			{
				if(!(this.listPanel.Controls[i] is ColorLinkControl))
					continue;
				this.listPanel.Controls[i].Top = top;
				top += this.listPanel.Controls[i].Height;
			}
		}
		#endregion
	}
}
