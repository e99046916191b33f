using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Belrevo.UI
{
	/// <summary>
	/// Summary description for splash.
	/// </summary>
    public class splash : Form
    {
        private System.ComponentModel.Container components = null;

        //! Constructor
        /*! Initializes the dialog. */
        public splash()
        {
            InitializeComponent();

            // The timed close hangs off Activated rather than Load so that the form is already on
            // screen when the wait begins.
            Activated += new EventHandler(splash_Activated);
        }

        //! Dispose
        /*! Just to make sure that all resources allocated by the dialog are
            destroyed at Dispose() time. */
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) 	components.Dispose();

            base.Dispose(disposing);
        }

        //! Visual Studio editor support.
        /*! This function handles the Visual Studio Editor's dialog event bindings, and
            only needs to be re-generated when controls are added or subtracted. */

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(splash));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackgroundImage = (System.Drawing.Image)(resources.GetObject("$this.BackgroundImage"));
            this.ClientSize = new System.Drawing.Size(474, 464);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "splash";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "splash";
            this.Load += new System.EventHandler(this.splash_Load);
        }

        private void splash_Load(object sender, System.EventArgs e)
        {
        }

        private void splash_Activated(object sender, System.EventArgs e)
        {
            // The loop below keeps the UI thread busy, so no paint message is handled until Close;
            // Refresh draws the background image first.
            Refresh();

            // Pause for 3.5 seconds
            DateTime endTime = DateTime.Now;
            endTime = endTime.AddSeconds(3.5);

            while (true)
            {
                if (endTime < DateTime.Now)
                    break;
            }


            Close();
        }
    }
}
