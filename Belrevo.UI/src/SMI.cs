/*
 * This code is the main window of a stencil editor. It is an MDI container that holds one
 * ProjectDocumentView per open stencil, with color, tool, tool-settings and layer panels docked
 * around the child area. Main shows the evaluation dialog and then runs the form. The constructors
 * publish the panels into the static GlobalApplicationSettings and load the settings file.
 * SMI_Load applies the saved window bounds and opens any command-line file, and the first paint
 * after loading may show the LaunchPad. Menu and toolbar handlers mostly forward to
 * GlobalApplicationSettings.CurrentView or CurrentDocument, and SetMenus turns those commands on
 * or off from the number of open child windows. Tool changes travel from the tools panel through
 * this form's ToolTypeChanged event to every view that CreateView subscribed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;
using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Utilities;

namespace Belrevo.UI
{
	/// <summary>
	/// Summary description for SMI.
	/// </summary>
	public class SMI : System.Windows.Forms.Form
	{
		/// <summary>
		/// Only the one-argument constructor sets this. SMI_Load tests its Length, so an empty
		/// string means no file was given and the value must never be null.
		/// </summary>
		private string filenameToLoadOnOpen = "" ;
		/// <summary>
		/// Set by SMI_Load only when no file was given on the command line. SMI_Paint reads it and
		/// clears it, so the LaunchPad is shown at most once.
		/// </summary>
		private bool showStartup = false ;
		/// <summary>
		/// Stays true until the end of SMI_Load, so the Resize, LocationChanged and OnActivated
		/// handlers do not store the bounds that are applied while the form is still hidden and
		/// loading.
		/// </summary>
		private bool suspendResize = true ; // reset after load, used so that window isn't resized and declared as resized/maximized during load

		/// <summary>
		/// Raised by OnToolTypeChanged. CreateView subscribes each new view and view_Closed
		/// unsubscribes it, so the listeners are exactly the stencil windows that are still open.
		/// </summary>
		public event ToolTypeChangedEventHandler ToolTypeChanged ;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem fileMenu;
		private System.Windows.Forms.MenuItem newProjectMenuItem;
		private System.Windows.Forms.MenuItem openProjectMenuItem;
		private System.Windows.Forms.MenuItem menuSep8;
		private System.Windows.Forms.MenuItem closeProjectMenuItem;
		private System.Windows.Forms.MenuItem exitMenuItem;
		private System.Windows.Forms.MenuItem editMenu;
		private System.Windows.Forms.MenuItem undoMenuItem;
		private System.Windows.Forms.MenuItem menuSep6;
		private System.Windows.Forms.MenuItem cutMenuItem;
		private System.Windows.Forms.MenuItem copyMenuItem;
		private System.Windows.Forms.MenuItem pasteMenuItem;
		private System.Windows.Forms.MenuItem deleteMenuItem;
		private System.Windows.Forms.MenuItem viewMenu;
		private System.Windows.Forms.MenuItem zoomInMenuItem;
		private System.Windows.Forms.MenuItem zoomOutMenuItem;
		private System.Windows.Forms.MenuItem zoomMenuItem;
		private System.Windows.Forms.MenuItem printMenuItem;
		private System.Windows.Forms.MenuItem menuSep4;
		private System.Windows.Forms.MenuItem pageSetupMenuItem;
		private System.Windows.Forms.MenuItem printPreviewMenuItem;
		private System.Windows.Forms.MenuItem menuSep3;
		private System.Windows.Forms.MenuItem importImageMenuItem;
		private System.Windows.Forms.MenuItem menuSep2;
		private System.Windows.Forms.MenuItem menuSep1;
		private System.Windows.Forms.MenuItem helpMenu;
		private System.Windows.Forms.MenuItem aboutMenuItem;
		private System.Windows.Forms.MenuItem stencilMenu;
		private System.Windows.Forms.MenuItem newLayerMenuItem;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.ToolBarButton newToolBarButton;
		private System.Windows.Forms.ToolBarButton saveToolBarButton;
		private System.Windows.Forms.ToolBarButton openToolBarButton;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton printToolBarButton;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton undoToolBarButton;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.Panel panel1;
		private ToolsControl toolsControl1;
		private ToolSettingsControl toolSettingsControl1;
		private System.Windows.Forms.StatusBarPanel infoPanel;
		private System.Windows.Forms.StatusBarPanel messagePanel;
		private ColorControl colorControl1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ToolBarButton toolBarButton5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem selectionMenu;
		private System.Windows.Forms.MenuItem selectAllMenuItem;
		private System.Windows.Forms.MenuItem deselectMenuItem;
		private System.Windows.Forms.MenuItem makeLayerMenuItem;
		private System.Windows.Forms.MenuItem saveStencilMenuItem;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolBarButton zoomInToolBarButton;
		private System.Windows.Forms.ToolBarButton zoomOutToolBarButton;
		private LayerInfoControl layerInfoControl1;
		private System.Windows.Forms.Panel panel3;
		private LayerViewControl layerViewControl1;
		private System.Windows.Forms.MenuItem normalZoomMenuItem;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem windowMenu;
		private System.Windows.Forms.MenuItem closeAllMenuItem;
		private System.Windows.Forms.MenuItem pasteAsNewStencilMenuItem;
		private System.Windows.Forms.MenuItem pasteAsSelectionMenuItem;
		private System.Windows.Forms.MenuItem pasteAsNewLayerMenuItem;
		private System.Windows.Forms.MenuItem canvasSizeMenuItem;
		private System.Windows.Forms.MenuItem resizeMenuItem;
		private System.Windows.Forms.MenuItem stencilResizeMenuItem;
		private System.Windows.Forms.MenuItem layerResizeMenuItem;
		private System.Windows.Forms.MenuItem showGridMenuItem;
		private System.Windows.Forms.StatusBarPanel positionPanel;
		private System.Windows.Forms.MenuItem saveStencilAsMenuItem;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem exportMenuItem;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		#region Constructors and Destructors
		/// <summary>
		/// Used by Main when there are no command-line arguments. It wires the form and publishes
		/// its panels, and it leaves all window placement to SMI_Load.
		/// </summary>
		public SMI()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The tools panel reports a new selection here, and toolsControl1_ToolTypeChanged
			// passes it on to the views and to the settings panel.
			toolsControl1.ToolTypeChanged += new ToolTypeChangedEventHandler( toolsControl1_ToolTypeChanged );

			// These shared references are how the rest of the code reaches the panels. For
			// example, SetMenus resets LayerControl and LayerInfo through them, and OnKeyDown uses
			// ToolControl and ColorWheelControl.
			GlobalApplicationSettings.LayerControl = layerViewControl1 ;
			GlobalApplicationSettings.ToolControl = this.toolsControl1 ;
			GlobalApplicationSettings.ToolSettings = this.toolSettingsControl1 ;
			GlobalApplicationSettings.ColorWheelControl = colorControl1 ;
			GlobalApplicationSettings.LayerInfo = layerInfoControl1 ;
			GlobalApplicationSettings.AppStatusBar = this.statusBar1 ;
			// The settings file is read from the executable's folder, and OnClosing writes it back
			// to the same folder. WindowRect, Maximized, ShowGrid and DocumentSize are read from
			// these settings later.
			GlobalApplicationSettings.LoadAppSettingsFile(Application.StartupPath);
			GlobalApplicationSettings.Init( Application.ExecutablePath ) ;
				
			// The Load handler is attached in InitializeComponent. These four events are attached
			// here, after the settings have been loaded.
			this.MdiChildActivate+=new EventHandler(SMI_MdiChildActivate);
			this.Resize+=new EventHandler(SMI_Resize);
			this.LocationChanged+=new EventHandler(SMI_LocationChanged);
			this.Paint+=new PaintEventHandler(SMI_Paint);

			// The form stays hidden until SMI_Load has applied the saved bounds.
			Visible = false ;
			toolsControl1.Focus();
			this.toolSettingsControl1.Focus();
			this.Text += " - EVALUATION";
			// The warning appears only when both the width is below 1024 and the height is below
			// 768.
			if (Screen.PrimaryScreen.WorkingArea.Width<1024)
				if (Screen.PrimaryScreen.WorkingArea.Height<768)
					MessageBox.Show(this, "Your screen resolution is set below 1024x768.  Belrevo Stencil Shop works best at or above 1024x768.\nYou can continue to work, but certain features will not be available until your screen resolution is adjusted.", "Screen Resolution to Low", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		/// <summary>
		/// Used by Main when a first argument is present. The wiring is the same as in the other
		/// constructor, and the file is only stored here so that SMI_Load can open it.
		/// </summary>
		public SMI( string filename )
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			toolsControl1.ToolTypeChanged += new ToolTypeChangedEventHandler( toolsControl1_ToolTypeChanged );

			GlobalApplicationSettings.LayerControl = layerViewControl1 ;
			GlobalApplicationSettings.ToolControl = this.toolsControl1 ;
			GlobalApplicationSettings.ToolSettings = this.toolSettingsControl1 ;
			GlobalApplicationSettings.ColorWheelControl = colorControl1 ;
			GlobalApplicationSettings.LayerInfo = layerInfoControl1 ;
			GlobalApplicationSettings.AppStatusBar = this.statusBar1 ;
			GlobalApplicationSettings.LoadAppSettingsFile(Application.StartupPath);
			GlobalApplicationSettings.Init( Application.ExecutablePath ) ;

			this.MdiChildActivate+=new EventHandler(SMI_MdiChildActivate);
			this.Resize+=new EventHandler(SMI_Resize);
			this.LocationChanged+=new EventHandler(SMI_LocationChanged);
			this.Paint+=new PaintEventHandler(SMI_Paint);

			// Nothing is opened yet. SMI_Load opens the file after SetMenus has run and the
			// settings panel has been set to the Select tool.
			this.filenameToLoadOnOpen = filename ; // if files passed when started

			Visible = false ;
			toolsControl1.Focus();
			this.toolSettingsControl1.Focus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {

				if(components != null) 
					components.Dispose();
			}
			// The shared cursors are released whether or not disposing is true.
			Belrevo.Lib.Controls.Cursors.BelrevoCursors.Dispose();
			base.Dispose( disposing );
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SMI));
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.fileMenu = new System.Windows.Forms.MenuItem();
			this.newProjectMenuItem = new System.Windows.Forms.MenuItem();
			this.openProjectMenuItem = new System.Windows.Forms.MenuItem();
			this.saveStencilMenuItem = new System.Windows.Forms.MenuItem();
			this.saveStencilAsMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSep8 = new System.Windows.Forms.MenuItem();
			this.closeProjectMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSep2 = new System.Windows.Forms.MenuItem();
			this.pageSetupMenuItem = new System.Windows.Forms.MenuItem();
			this.printPreviewMenuItem = new System.Windows.Forms.MenuItem();
			this.printMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSep4 = new System.Windows.Forms.MenuItem();
			this.exportMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.exitMenuItem = new System.Windows.Forms.MenuItem();
			this.editMenu = new System.Windows.Forms.MenuItem();
			this.undoMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSep6 = new System.Windows.Forms.MenuItem();
			this.cutMenuItem = new System.Windows.Forms.MenuItem();
			this.copyMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteAsNewStencilMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteAsSelectionMenuItem = new System.Windows.Forms.MenuItem();
			this.pasteAsNewLayerMenuItem = new System.Windows.Forms.MenuItem();
			this.deleteMenuItem = new System.Windows.Forms.MenuItem();
			this.viewMenu = new System.Windows.Forms.MenuItem();
			this.normalZoomMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.zoomInMenuItem = new System.Windows.Forms.MenuItem();
			this.zoomOutMenuItem = new System.Windows.Forms.MenuItem();
			this.zoomMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSep1 = new System.Windows.Forms.MenuItem();
			this.showGridMenuItem = new System.Windows.Forms.MenuItem();
			this.stencilMenu = new System.Windows.Forms.MenuItem();
			this.newLayerMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.importImageMenuItem = new System.Windows.Forms.MenuItem();
			this.menuSep3 = new System.Windows.Forms.MenuItem();
			this.canvasSizeMenuItem = new System.Windows.Forms.MenuItem();
			this.resizeMenuItem = new System.Windows.Forms.MenuItem();
			this.stencilResizeMenuItem = new System.Windows.Forms.MenuItem();
			this.layerResizeMenuItem = new System.Windows.Forms.MenuItem();
			this.selectionMenu = new System.Windows.Forms.MenuItem();
			this.selectAllMenuItem = new System.Windows.Forms.MenuItem();
			this.deselectMenuItem = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.makeLayerMenuItem = new System.Windows.Forms.MenuItem();
			this.windowMenu = new System.Windows.Forms.MenuItem();
			this.closeAllMenuItem = new System.Windows.Forms.MenuItem();
			this.helpMenu = new System.Windows.Forms.MenuItem();
			this.aboutMenuItem = new System.Windows.Forms.MenuItem();
			this.toolBar1 = new System.Windows.Forms.ToolBar();
			this.newToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.openToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.saveToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.printToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton2 = new System.Windows.Forms.ToolBarButton();
			this.undoToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton5 = new System.Windows.Forms.ToolBarButton();
			this.zoomInToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.zoomOutToolBarButton = new System.Windows.Forms.ToolBarButton();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.statusBar1 = new System.Windows.Forms.StatusBar();
			this.messagePanel = new System.Windows.Forms.StatusBarPanel();
			this.infoPanel = new System.Windows.Forms.StatusBarPanel();
			this.positionPanel = new System.Windows.Forms.StatusBarPanel();
			this.panel1 = new System.Windows.Forms.Panel();
			this.colorControl1 = new Belrevo.Lib.Controls.ColorControl();
			this.toolsControl1 = new Belrevo.Lib.Controls.ToolsControl();
			this.toolSettingsControl1 = new Belrevo.Lib.Controls.ToolSettingsControl();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel3 = new System.Windows.Forms.Panel();
			this.layerViewControl1 = new Belrevo.Lib.Controls.LayerViewControl();
			this.layerInfoControl1 = new Belrevo.Lib.Controls.LayerInfoControl();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			((System.ComponentModel.ISupportInitialize)(this.messagePanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.infoPanel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.positionPanel)).BeginInit();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.fileMenu,
																					  this.editMenu,
																					  this.viewMenu,
																					  this.stencilMenu,
																					  this.selectionMenu,
																					  this.windowMenu,
																					  this.helpMenu});
			// 
			// fileMenu
			// 
			this.fileMenu.Index = 0;
			this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.newProjectMenuItem,
																					 this.openProjectMenuItem,
																					 this.saveStencilMenuItem,
																					 this.saveStencilAsMenuItem,
																					 this.menuSep8,
																					 this.closeProjectMenuItem,
																					 this.menuSep2,
																					 this.pageSetupMenuItem,
																					 this.printPreviewMenuItem,
																					 this.printMenuItem,
																					 this.menuSep4,
																					 this.exportMenuItem,
																					 this.menuItem1,
																					 this.exitMenuItem});
			this.fileMenu.Text = "&File";
			// 
			// newProjectMenuItem
			// 
			this.newProjectMenuItem.Index = 0;
			this.newProjectMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
			this.newProjectMenuItem.Text = "&New Stencil...";
			this.newProjectMenuItem.Click += new System.EventHandler(this.newProjectMenuItem_Click);
			// 
			// openProjectMenuItem
			// 
			this.openProjectMenuItem.Index = 1;
			this.openProjectMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlO;
			this.openProjectMenuItem.Text = "&Open Stencil...";
			this.openProjectMenuItem.Click += new System.EventHandler(this.openProjectMenuItem_Click);
			// 
			// saveStencilMenuItem
			// 
			this.saveStencilMenuItem.Enabled = false;
			this.saveStencilMenuItem.Index = 2;
			this.saveStencilMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlS;
			this.saveStencilMenuItem.Text = "&Save Stencil...";
			this.saveStencilMenuItem.Click += new System.EventHandler(this.saveStencilMenuItem_Click);
			// 
			// saveStencilAsMenuItem
			// 
			this.saveStencilAsMenuItem.Enabled = false;
			this.saveStencilAsMenuItem.Index = 3;
			this.saveStencilAsMenuItem.Text = "Save Stencil &As...";
			this.saveStencilAsMenuItem.Click += new System.EventHandler(this.saveStencilAsMenuItem_Click);
			// 
			// menuSep8
			// 
			this.menuSep8.Index = 4;
			this.menuSep8.Text = "-";
			// 
			// closeProjectMenuItem
			// 
			this.closeProjectMenuItem.Enabled = false;
			this.closeProjectMenuItem.Index = 5;
			this.closeProjectMenuItem.Text = "&Close Stencil";
			this.closeProjectMenuItem.Click += new System.EventHandler(this.closeProjectMenuItem_Click);
			// 
			// menuSep2
			// 
			this.menuSep2.Index = 6;
			this.menuSep2.Text = "-";
			// 
			// pageSetupMenuItem
			// 
			this.pageSetupMenuItem.Enabled = false;
			this.pageSetupMenuItem.Index = 7;
			this.pageSetupMenuItem.Text = "Pa&ge Setup...";
			this.pageSetupMenuItem.Click += new System.EventHandler(this.pageSetupMenuItem_Click);
			// 
			// printPreviewMenuItem
			// 
			this.printPreviewMenuItem.Enabled = false;
			this.printPreviewMenuItem.Index = 8;
			this.printPreviewMenuItem.Text = "Print Pre&view...";
			this.printPreviewMenuItem.Click += new System.EventHandler(this.printPreviewMenuItem_Click);
			// 
			// printMenuItem
			// 
			this.printMenuItem.Enabled = false;
			this.printMenuItem.Index = 9;
			this.printMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
			this.printMenuItem.Text = "&Print...";
			this.printMenuItem.Click += new System.EventHandler(this.printMenuItem_Click);
			// 
			// menuSep4
			// 
			this.menuSep4.Index = 10;
			this.menuSep4.Text = "-";
			// 
			// exportMenuItem
			// 
			this.exportMenuItem.Enabled = false;
			this.exportMenuItem.Index = 11;
			this.exportMenuItem.Text = "E&xport...";
			this.exportMenuItem.Click += new System.EventHandler(this.exportMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 12;
			this.menuItem1.Text = "-";
			// 
			// exitMenuItem
			// 
			this.exitMenuItem.Index = 13;
			this.exitMenuItem.Text = "E&xit";
			this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
			// 
			// editMenu
			// 
			this.editMenu.Index = 1;
			this.editMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.undoMenuItem,
																					 this.menuSep6,
																					 this.cutMenuItem,
																					 this.copyMenuItem,
																					 this.pasteMenuItem,
																					 this.deleteMenuItem});
			this.editMenu.Text = "&Edit";
			// 
			// undoMenuItem
			// 
			this.undoMenuItem.Enabled = false;
			this.undoMenuItem.Index = 0;
			this.undoMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlZ;
			this.undoMenuItem.Text = "&Undo";
			this.undoMenuItem.Click += new System.EventHandler(this.undoMenuItem_Click);
			// 
			// menuSep6
			// 
			this.menuSep6.Index = 1;
			this.menuSep6.Text = "-";
			// 
			// cutMenuItem
			// 
			this.cutMenuItem.Enabled = false;
			this.cutMenuItem.Index = 2;
			this.cutMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
			this.cutMenuItem.Text = "Cu&t";
			this.cutMenuItem.Click += new System.EventHandler(this.cutMenuItem_Click);
			// 
			// copyMenuItem
			// 
			this.copyMenuItem.Enabled = false;
			this.copyMenuItem.Index = 3;
			this.copyMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.copyMenuItem.Text = "&Copy";
			this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
			// 
			// pasteMenuItem
			// 
			this.pasteMenuItem.Enabled = false;
			this.pasteMenuItem.Index = 4;
			this.pasteMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.pasteAsNewStencilMenuItem,
																						  this.pasteAsSelectionMenuItem,
																						  this.pasteAsNewLayerMenuItem});
			this.pasteMenuItem.Text = "&Paste";
			// 
			// pasteAsNewStencilMenuItem
			// 
			this.pasteAsNewStencilMenuItem.Enabled = false;
			this.pasteAsNewStencilMenuItem.Index = 0;
			this.pasteAsNewStencilMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlE;
			this.pasteAsNewStencilMenuItem.Text = "Paste As New Stencil";
			this.pasteAsNewStencilMenuItem.Click += new System.EventHandler(this.pasteAsNewStencilMenuItem_Click);
			// 
			// pasteAsSelectionMenuItem
			// 
			this.pasteAsSelectionMenuItem.Enabled = false;
			this.pasteAsSelectionMenuItem.Index = 1;
			this.pasteAsSelectionMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
			this.pasteAsSelectionMenuItem.Text = "Paste As Selection";
			this.pasteAsSelectionMenuItem.Click += new System.EventHandler(this.pasteAsSelectionMenuItem_Click);
			// 
			// pasteAsNewLayerMenuItem
			// 
			this.pasteAsNewLayerMenuItem.Enabled = false;
			this.pasteAsNewLayerMenuItem.Index = 2;
			this.pasteAsNewLayerMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlL;
			this.pasteAsNewLayerMenuItem.Text = "Paste As Layer";
			this.pasteAsNewLayerMenuItem.Click += new System.EventHandler(this.pasteAsNewLayerMenuItem_Click);
			// 
			// deleteMenuItem
			// 
			this.deleteMenuItem.Enabled = false;
			this.deleteMenuItem.Index = 5;
			this.deleteMenuItem.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.deleteMenuItem.Text = "&Delete";
			this.deleteMenuItem.Click += new System.EventHandler(this.deleteMenuItem_Click);
			// 
			// viewMenu
			// 
			this.viewMenu.Index = 2;
			this.viewMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.normalZoomMenuItem,
																					 this.menuItem3,
																					 this.zoomInMenuItem,
																					 this.zoomOutMenuItem,
																					 this.zoomMenuItem,
																					 this.menuSep1,
																					 this.showGridMenuItem});
			this.viewMenu.Text = "&View";
			// 
			// normalZoomMenuItem
			// 
			this.normalZoomMenuItem.Index = 0;
			this.normalZoomMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftN;
			this.normalZoomMenuItem.Text = "&Normal Zoom";
			this.normalZoomMenuItem.Click += new System.EventHandler(this.normalZoomMenuItem_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// zoomInMenuItem
			// 
			this.zoomInMenuItem.Index = 2;
			this.zoomInMenuItem.Text = "Zoom &In";
			this.zoomInMenuItem.Click += new System.EventHandler(this.zoomInMenuItem_Click);
			// 
			// zoomOutMenuItem
			// 
			this.zoomOutMenuItem.Index = 3;
			this.zoomOutMenuItem.Text = "Zoom &Out";
			this.zoomOutMenuItem.Click += new System.EventHandler(this.zoomOutMenuItem_Click);
			// 
			// zoomMenuItem
			// 
			this.zoomMenuItem.Index = 4;
			this.zoomMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftZ;
			this.zoomMenuItem.Text = "&Zoom...";
			this.zoomMenuItem.Click += new System.EventHandler(this.zoomMenuItem_Click);
			// 
			// menuSep1
			// 
			this.menuSep1.Index = 5;
			this.menuSep1.Text = "-";
			// 
			// showGridMenuItem
			// 
			this.showGridMenuItem.Checked = true;
			this.showGridMenuItem.Index = 6;
			this.showGridMenuItem.Text = "&Show Grid";
			this.showGridMenuItem.Click += new System.EventHandler(this.showGridMenuItem_Click);
			// 
			// stencilMenu
			// 
			this.stencilMenu.Index = 3;
			this.stencilMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.newLayerMenuItem,
																						this.menuItem2,
																						this.importImageMenuItem,
																						this.menuSep3,
																						this.canvasSizeMenuItem,
																						this.resizeMenuItem});
			this.stencilMenu.Text = "&Stencil";
			// 
			// newLayerMenuItem
			// 
			this.newLayerMenuItem.Index = 0;
			this.newLayerMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlShiftL;
			this.newLayerMenuItem.Text = "&New Layer";
			this.newLayerMenuItem.Click += new System.EventHandler(this.newLayerMenuItem_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "-";
			// 
			// importImageMenuItem
			// 
			this.importImageMenuItem.Enabled = false;
			this.importImageMenuItem.Index = 2;
			this.importImageMenuItem.Text = "&Import Image...";
			this.importImageMenuItem.Click += new System.EventHandler(this.importImageMenuItem_Click);
			// 
			// menuSep3
			// 
			this.menuSep3.Index = 3;
			this.menuSep3.Text = "-";
			// 
			// canvasSizeMenuItem
			// 
			this.canvasSizeMenuItem.Index = 4;
			this.canvasSizeMenuItem.Text = "&Canvas Size...";
			this.canvasSizeMenuItem.Click += new System.EventHandler(this.canvasSizeMenuItem_Click);
			// 
			// resizeMenuItem
			// 
			this.resizeMenuItem.Index = 5;
			this.resizeMenuItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.stencilResizeMenuItem,
																						   this.layerResizeMenuItem});
			this.resizeMenuItem.Text = "&Resize";
			// 
			// stencilResizeMenuItem
			// 
			this.stencilResizeMenuItem.Index = 0;
			this.stencilResizeMenuItem.Text = "&Stencil...";
			this.stencilResizeMenuItem.Click += new System.EventHandler(this.stencilResizeMenuItem_Click);
			// 
			// layerResizeMenuItem
			// 
			this.layerResizeMenuItem.Index = 1;
			this.layerResizeMenuItem.Text = "&Layer...";
			this.layerResizeMenuItem.Click += new System.EventHandler(this.layerResizeMenuItem_Click);
			// 
			// selectionMenu
			// 
			this.selectionMenu.Index = 4;
			this.selectionMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						  this.selectAllMenuItem,
																						  this.deselectMenuItem,
																						  this.menuItem6,
																						  this.makeLayerMenuItem});
			this.selectionMenu.Text = "S&election";
			// 
			// selectAllMenuItem
			// 
			this.selectAllMenuItem.Index = 0;
			this.selectAllMenuItem.Text = "&Select Layer";
			this.selectAllMenuItem.Click += new System.EventHandler(this.selectAllMenuItem_Click);
			// 
			// deselectMenuItem
			// 
			this.deselectMenuItem.Index = 1;
			this.deselectMenuItem.Text = "&De-select";
			this.deselectMenuItem.Click += new System.EventHandler(this.deselectMenuItem_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			// 
			// makeLayerMenuItem
			// 
			this.makeLayerMenuItem.Index = 3;
			this.makeLayerMenuItem.Text = "Promote to &Layer";
			this.makeLayerMenuItem.Click += new System.EventHandler(this.makeLayerMenuItem_Click);
			// 
			// windowMenu
			// 
			this.windowMenu.Index = 5;
			this.windowMenu.MdiList = true;
			this.windowMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.closeAllMenuItem});
			this.windowMenu.Text = "&Window";
			// 
			// closeAllMenuItem
			// 
			this.closeAllMenuItem.Index = 0;
			this.closeAllMenuItem.Text = "&Close All";
			this.closeAllMenuItem.Click += new System.EventHandler(this.closeAllMenuItem_Click);
			// 
			// helpMenu
			// 
			this.helpMenu.Index = 6;
			this.helpMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					 this.aboutMenuItem,
																					 this.menuItem4,
																					 this.menuItem5});
			this.helpMenu.Text = "&Help";
			// 
			// aboutMenuItem
			// 
			this.aboutMenuItem.Index = 0;
			this.aboutMenuItem.Text = "&About...";
			this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
			// 
			// toolBar1
			// 
			this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
			this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
																						this.newToolBarButton,
																						this.openToolBarButton,
																						this.saveToolBarButton,
																						this.toolBarButton1,
																						this.printToolBarButton,
																						this.toolBarButton2,
																						this.undoToolBarButton,
																						this.toolBarButton5,
																						this.zoomInToolBarButton,
																						this.zoomOutToolBarButton});
			this.toolBar1.DropDownArrows = true;
			this.toolBar1.ImageList = this.imageList1;
			this.toolBar1.Location = new System.Drawing.Point(0, 0);
			this.toolBar1.Name = "toolBar1";
			this.toolBar1.ShowToolTips = true;
			this.toolBar1.Size = new System.Drawing.Size(1016, 28);
			this.toolBar1.TabIndex = 8;
			this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
			this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
			// 
			// newToolBarButton
			// 
			this.newToolBarButton.ImageIndex = 0;
			this.newToolBarButton.ToolTipText = "New Stencil";
			// 
			// openToolBarButton
			// 
			this.openToolBarButton.ImageIndex = 1;
			this.openToolBarButton.ToolTipText = "Open";
			// 
			// saveToolBarButton
			// 
			this.saveToolBarButton.ImageIndex = 3;
			this.saveToolBarButton.ToolTipText = "Save";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// printToolBarButton
			// 
			this.printToolBarButton.ImageIndex = 2;
			this.printToolBarButton.ToolTipText = "Print";
			// 
			// toolBarButton2
			// 
			this.toolBarButton2.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// undoToolBarButton
			// 
			this.undoToolBarButton.ImageIndex = 5;
			this.undoToolBarButton.ToolTipText = "Undo";
			// 
			// toolBarButton5
			// 
			this.toolBarButton5.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// zoomInToolBarButton
			// 
			this.zoomInToolBarButton.ImageIndex = 13;
			this.zoomInToolBarButton.Text = " Zoom In";
			this.zoomInToolBarButton.ToolTipText = "Zoom In";
			// 
			// zoomOutToolBarButton
			// 
			this.zoomOutToolBarButton.ImageIndex = 14;
			this.zoomOutToolBarButton.Text = " Zoom Out";
			this.zoomOutToolBarButton.ToolTipText = "Zoom Out";
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Red;
			// 
			// statusBar1
			// 
			this.statusBar1.Location = new System.Drawing.Point(0, 679);
			this.statusBar1.Name = "statusBar1";
			this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this.messagePanel,
																						  this.infoPanel,
																						  this.positionPanel});
			this.statusBar1.ShowPanels = true;
			this.statusBar1.Size = new System.Drawing.Size(1016, 22);
			this.statusBar1.SizingGrip = false;
			this.statusBar1.TabIndex = 12;
			this.statusBar1.Text = "Ready";
			// 
			// messagePanel
			// 
			this.messagePanel.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			this.messagePanel.Text = "Ready";
			this.messagePanel.Width = 716;
			// 
			// infoPanel
			// 
			this.infoPanel.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.infoPanel.Width = 150;
			// 
			// positionPanel
			// 
			this.positionPanel.Alignment = System.Windows.Forms.HorizontalAlignment.Center;
			this.positionPanel.Width = 150;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.colorControl1,
																				 this.toolsControl1,
																				 this.toolSettingsControl1});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.DockPadding.All = 4;
			this.panel1.Location = new System.Drawing.Point(0, 28);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(128, 651);
			this.panel1.TabIndex = 14;
			// 
			// colorControl1
			// 
			this.colorControl1.Location = new System.Drawing.Point(4, 0);
			this.colorControl1.Name = "colorControl1";
			this.colorControl1.Size = new System.Drawing.Size(120, 176);
			this.colorControl1.TabIndex = 4;
			// 
			// toolsControl1
			// 
			this.toolsControl1.CurrentTool = Belrevo.Lib.DataObjects.ToolType.SELECT;
			this.toolsControl1.Location = new System.Drawing.Point(4, 176);
			this.toolsControl1.Name = "toolsControl1";
			this.toolsControl1.Size = new System.Drawing.Size(120, 264);
			this.toolsControl1.TabIndex = 1;
			// 
			// toolSettingsControl1
			// 
			this.toolSettingsControl1.CurrentTool = Belrevo.Lib.DataObjects.ToolType.SELECT;
			this.toolSettingsControl1.Location = new System.Drawing.Point(4, 448);
			this.toolSettingsControl1.Name = "toolSettingsControl1";
			this.toolSettingsControl1.PenSize = 1;
			this.toolSettingsControl1.Size = new System.Drawing.Size(120, 360);
			this.toolSettingsControl1.TabIndex = 3;
			// 
			// panel2
			// 
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.panel3,
																				 this.layerInfoControl1});
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.DockPadding.Left = 2;
			this.panel2.DockPadding.Right = 2;
			this.panel2.Location = new System.Drawing.Point(864, 28);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(152, 651);
			this.panel2.TabIndex = 16;
			// 
			// panel3
			// 
			this.panel3.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.layerViewControl1});
			this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel3.DockPadding.Bottom = 6;
			this.panel3.Location = new System.Drawing.Point(2, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new System.Drawing.Size(148, 459);
			this.panel3.TabIndex = 15;
			// 
			// layerViewControl1
			// 
			this.layerViewControl1.AllowDrop = true;
			this.layerViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layerViewControl1.Location = new System.Drawing.Point(0, 0);
			this.layerViewControl1.Name = "layerViewControl1";
			this.layerViewControl1.Size = new System.Drawing.Size(148, 453);
			this.layerViewControl1.TabIndex = 14;
			// 
			// layerInfoControl1
			// 
			this.layerInfoControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.layerInfoControl1.Location = new System.Drawing.Point(2, 459);
			this.layerInfoControl1.Name = "layerInfoControl1";
			this.layerInfoControl1.Size = new System.Drawing.Size(148, 192);
			this.layerInfoControl1.TabIndex = 14;
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 1;
			this.menuItem4.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "Software Manual...";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
			// SMI
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(1016, 701);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.panel2,
																		  this.panel1,
																		  this.statusBar1,
																		  this.toolBar1});
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.IsMdiContainer = true;
			this.Menu = this.mainMenu1;
			this.MinimumSize = new System.Drawing.Size(1024, 728);
			this.Name = "SMI";
			this.Text = "Belrevo Stencil Shop";
			this.Load += new System.EventHandler(this.SMI_Load);
			((System.ComponentModel.ISupportInitialize)(this.messagePanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.infoPanel)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.positionPanel)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Main
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args) {
			// The evaluation dialog is shown before the main form is created.
			EvalDlg mdlg = new EvalDlg() ;
			// ShowDialog blocks until the evaluation dialog closes. Its result is not checked, so
			// the main form starts however the dialog is dismissed.
			mdlg.ShowDialog();

			// Only the first command-line argument is used as a file to open.
			if (args.Length > 0)
				Application.Run( new SMI(args[0]) );
			else
				Application.Run( new SMI() );
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The tool currently pressed in the tools panel. OnToolTypeChanged sends this value to its
		/// listeners.
		/// </summary>
		public ToolType CurrentTool
		{
			get {
				return this.toolsControl1.CurrentTool;
			}
		}

		/// <summary>
		/// Gives other code the same settings panel instance that the constructors register as
		/// GlobalApplicationSettings.ToolSettings.
		/// </summary>
		public ToolSettingsControl ToolSettings
		{
			get {
				return this.toolSettingsControl1 ;
			}
		}
		#endregion
		
		#region Event Handlers
		/// <summary>
		/// Runs once while the form is still hidden. The steps are: reset the menus, select the
		/// tool, open any command-line file, show the splash, decide on the LaunchPad, apply the
		/// saved placement, and then show the form.
		/// </summary>
		private void SMI_Load(object sender, System.EventArgs e)
		{
			// No child window exists yet, so this takes the disabled path: commands are turned
			// off, the layer panels are emptied and the tool buttons are disabled.
			SetMenus();

			this.toolSettingsControl1.CurrentTool = ToolType.SELECT;

			// A successful open creates a view through CreateView, which calls SetMenus again. A
			// failed open shows the error box and leaves the form with no stencil.
			if (filenameToLoadOnOpen.Length > 0)
				OpenDocument(filenameToLoadOnOpen);

			// The splash is modal and owned by this still-hidden form. Loading continues only
			// after it closes.
			splash splashscreen = new splash();
			splashscreen.ShowDialog(this);

			// The start dialog is wanted only when no file was given on the command line. It is
			// shown from SMI_Paint, so it appears over the main window once that window is
			// visible.
			if (filenameToLoadOnOpen.Length == 0)
				showStartup = true;

			if (GlobalApplicationSettings.Maximized)
			{
				// The saved rectangle is applied before maximizing, so restoring the window later
				// returns it to the remembered normal bounds rather than to the designer size.
				this.Bounds = GlobalApplicationSettings.WindowRect ;
				this.WindowState = FormWindowState.Maximized;
			}
			else
				this.Bounds = GlobalApplicationSettings.WindowRect ;

			// Cleared only after the saved bounds and window state are applied, so those
			// assignments are not written back as if the user had moved or resized the window.
			suspendResize = false ;
			// Making the form visible leads to its first Paint, where SMI_Paint shows the
			// LaunchPad if showStartup was set above.
			Visible = true ;

			// The check mark follows the stored setting. showGridMenuItem_Click later changes both
			// the mark and the setting together.
			showGridMenuItem.Checked = GlobalApplicationSettings.ShowGrid;
		}

		/// <summary>
		/// Only calls the base, so the Paint event still reaches SMI_Paint.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);
		}

		/// <summary>
		/// Runs on every activation of the main form. It includes returns from modal dialogs,
		/// because activation comes back to this form when they close.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated (e);
			
			// hack to keep tool settings visible since layerinfo/layerview has dock = fill, and they get to the top
			SetMenus();

			if (!suspendResize)
			{
				// Activation also records the current bounds and maximized state once loading is
				// finished. As in SMI_Resize, the bounds are kept only when not maximized, so
				// WindowRect keeps the last normal bounds for restoring.
				if (this.WindowState != FormWindowState.Maximized)
					GlobalApplicationSettings.WindowRect = this.Bounds ;
				// The maximized flag is written on every activation after loading, even when the
				// bounds are left alone.
				GlobalApplicationSettings.Maximized = this.WindowState == FormWindowState.Maximized;
			}
		}

		/// <summary>
		/// The tool argument is not used. CurrentTool is read back from the tools panel instead.
		/// </summary>
		private void toolsControl1_ToolTypeChanged(object sender, Belrevo.Lib.DataObjects.ToolType tool)
		{
			OnToolTypeChanged() ;
			// The settings panel follows the newly chosen tool after listeners have been notified.
			toolSettingsControl1.CurrentTool = this.CurrentTool;
		}

		/// <summary>
		/// Sends the tool currently selected in the tools panel, so a call from outside
		/// re-announces the present tool to every open view.
		/// </summary>
		public void OnToolTypeChanged()
		{
			// There are no subscribers until the first view is created, so the event can be null.
			if( ToolTypeChanged != null )
				ToolTypeChanged( this, CurrentTool ) ;
		}

		/// <summary>
		/// The base handler runs first. Escape is the only key acted on, and only while the dropper
		/// tool is active.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);
			// Escape while the eyedropper is active discards the test color and returns to the
			// previous tool.
			if (e.KeyCode == Keys.Escape)
			{
				// GlobalApplicationSettings.ToolControl is the toolsControl1 instance registered
				// in the constructor.
				if (GlobalApplicationSettings.ToolControl.CurrentTool == ToolType.DROPPER)
				{
					GlobalApplicationSettings.ColorWheelControl.ResetTestColor() ;
					// LastTool is restored before the buttons are re-enabled.
					GlobalApplicationSettings.ToolControl.CurrentTool = GlobalApplicationSettings.ToolControl.LastTool ;
					GlobalApplicationSettings.ToolControl.EnableButtons(true);
				}
			}
		}

		private void view_Activated(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Only views built by CreateView get this handler, so sender is a ProjectDocumentView.
		/// Removing a newly made delegate works because delegates match on target and method.
		/// </summary>
		private void view_Closed(object sender, System.EventArgs e)
		{
			// The closed view no longer follows tool changes, so it is not kept referenced.
			ToolTypeChanged -= new ToolTypeChangedEventHandler( ((ProjectDocumentView) sender).ProjectDocumentView_ToolTypeChanged );

			// The last stencil window is going away when no child but the closing one is left
			// (Mono has already taken the closing child out of MdiChildren when Closed fires).
			// Only then are the current document and the menus cleared.
			if( Array.TrueForAll( MdiChildren, child => child == sender ) )
			{
				// Only the document that is current when the last window closes is disposed here.
				// SetMenus(false) then clears the panels and disables the tools.
				if( GlobalApplicationSettings.CurrentDocument != null )
					GlobalApplicationSettings.CurrentDocument.Dispose();

				GlobalApplicationSettings.CurrentDocument = null ;
				SetMenus( false );
			}
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// The case numbers are positions in toolBar1.Buttons. Positions 3, 5 and 7 are
			// separators, which is why they have no case. SetMenus enables buttons by the same
			// positions, so both must change if the button order changes.
			switch( toolBar1.Buttons.IndexOf( e.Button ) )
			{
				// The same path as the New menu item, with an extra RefreshList so the layer panel
				// shows the new stencil's layers.
				case 0: // new
					// LoadNewProjectDlg returns false when the dialog is cancelled, and then no
					// document or view is created.
					if( !LoadNewProjectDlg() ) return ;
					CreateView( GlobalApplicationSettings.ProjectObjects.CurrentDocument ).Show();
					this.layerViewControl1.RefreshList();
					break ;
				case 1 : // open
					OpenDocument();
					break ;
				case 2 : // save
					break ;
				case 4 : // print
					break ;
				case 6 : // undo
					// Undo does nothing when there is no current view. The button is also disabled
					// by SetMenus while no stencil is open.
					if (GlobalApplicationSettings.CurrentView != null)
						GlobalApplicationSettings.CurrentView.Undo();
					break ;
				// Zoom in and zoom out use the current view directly. They rely on SetMenus having
				// disabled buttons 8 and 9 while no child window is open.
				case 8:
					GlobalApplicationSettings.CurrentView.ZoomIn();
					break ;
				case 9 :
					GlobalApplicationSettings.CurrentView.ZoomOut();
					break ;
			}
		}

		/// <summary>
		/// The view is built from ProjectObjects.CurrentDocument, which LoadNewProjectDlg has just
		/// set through Add(doc, true).
		/// </summary>
		private void newProjectMenuItem_Click(object sender, System.EventArgs e)
		{
			if( !LoadNewProjectDlg() ) return ;
			CreateView( GlobalApplicationSettings.ProjectObjects.CurrentDocument ).Show();
		}

		private void openProjectMenuItem_Click(object sender, System.EventArgs e)
		{
			OpenDocument();
		}

		private void saveStencilMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Closing the child runs view_Closed, which unsubscribes the view and, when it was the
		/// last one, disposes the document and disables the menus.
		/// </summary>
		private void closeProjectMenuItem_Click(object sender, System.EventArgs e)
		{
			if( this.ActiveMdiChild == null ) return ;
			// Close can be cancelled by the child's own Closing handlers, so the child count is
			// checked afterwards instead of being assumed.
			this.ActiveMdiChild.Close();
			// A recheck is needed here because closing the window may leave no children.
			if( this.MdiChildren.Length == 0 )
				SetMenus();
		}

		/// <summary>
		/// Closing the main form runs OnClosing, which saves the settings file.
		/// </summary>
		private void exitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// This item is enabled only while a child window is open, which is when CurrentView is
		/// expected to be set.
		/// </summary>
		private void undoMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Undo();
		}

		private void zoomInMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.ZoomIn();
		}

		private void zoomOutMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.ZoomOut();
		}

		private void zoomMenuItem_Click(object sender, System.EventArgs e)
		{
			// The dialog starts at the current zoom. Cancel leaves the zoom unchanged.
			ZoomDlg mDlg = new ZoomDlg( GlobalApplicationSettings.CurrentView.ZoomRatio );
			if( mDlg.ShowDialog() == System.Windows.Forms.DialogResult.Cancel ) return ;
			GlobalApplicationSettings.CurrentView.SetZoom( mDlg.ZoomRatio );
		}

		/// <summary>
		/// A ratio of 1.0 shows the stencil at its actual size. ZoomIn and ZoomOut change the ratio
		/// in steps chosen by the view.
		/// </summary>
		private void normalZoomMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.SetZoom( 1.0 ) ;
		}

		private void selectAllMenuItem_Click(object sender, System.EventArgs e)
		{
			// The menu text reads Select Layer, and the view's SelectAll carries it out.
			GlobalApplicationSettings.CurrentView.SelectAll();
		}

		private void deselectMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Deselect();
		}

		/// <summary>
		/// Promote to Layer hands the current selection to the view, which turns it into a layer.
		/// </summary>
		private void makeLayerMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.PromoteCurrentSelection();
		}

		private void closeAllMenuItem_Click(object sender, System.EventArgs e)
		{
			// Each window is closed from the last to the first. MdiChildren is read again on every
			// pass, so the count drops as windows close.
			for (int i=MdiChildren.Length-1;i>=0;i--)
			{			
				MdiChildren[i].Close();
			}
			// Recomputes from the children that remain. If a child cancelled its close, the menus
			// stay enabled.
			SetMenus();
		}
		#endregion
		
		#region Utilities
		/// <summary>
		/// Builds an MDI child view for the document and links its close handler, which clears
		/// state when the last view closes.
		/// </summary>
		private ProjectDocumentView CreateView( ProjectDocument doc )
		{
			// Any number of views may exist, each an MDI child of this form. The view is returned
			// unshown, and every caller here calls Show on it.
			ProjectDocumentView view = new ProjectDocumentView();
			view.MdiParent = this ;
			view.Document = doc ;
			// view_Activated has an empty body. Cleanup depends on the Closed handler alone.
			view.Activated += new EventHandler(view_Activated);
			view.Closed+=new EventHandler(view_Closed);
			
			// Menus are refreshed before the view is shown by the caller.
			SetMenus();
			// Each new view subscribes to tool changes so it follows the tool chosen in the tools
			// panel.
			ToolTypeChanged += new ToolTypeChangedEventHandler( view.ProjectDocumentView_ToolTypeChanged );
			
			// The view already listens to ToolTypeChanged, so a tool change made after Show
			// reaches it.
			return view ;
		}

		/// <summary>
		/// Returns true only when a new document was created and made current. Callers must then
		/// build its view themselves.
		/// </summary>
		private bool LoadNewProjectDlg()
		{
			NewProjectDlg mdlg = new NewProjectDlg() ;
			// Pixels is only the starting unit. The document is built with whatever unit the
			// dialog returns.
			mdlg.MeasurementUnit = ProjectMeasurementUnitType.PIXELS ;
			// The dialog starts with the size used last time, and the chosen size is stored back
			// below for the next new stencil.
			mdlg.Width = GlobalApplicationSettings.DocumentSize.Width ;
			mdlg.Height = GlobalApplicationSettings.DocumentSize.Height ;
			// Only Cancel aborts. Any other result goes on to build the document.
			if( mdlg.ShowDialog() == DialogResult.Cancel ) return false ;

			// For example, if the user enters 800 by 600, the stencil is 800 by 600 in the chosen
			// unit, and DocumentSize becomes 800 by 600 for the next new stencil.
			ProjectDocument doc = new ProjectDocument( mdlg.ProjectName, mdlg.Width, mdlg.Height, mdlg.MeasurementUnit ) ;
			
			// The new document is added as current, and callers then build the view from
			// ProjectObjects.CurrentDocument.
			GlobalApplicationSettings.ProjectObjects.Add( doc, true ) ;
			GlobalApplicationSettings.DocumentSize.Width = mdlg.Width ;
			GlobalApplicationSettings.DocumentSize.Height = mdlg.Height ;
						
			// A new stencil turns the tool buttons back on and syncs the settings panel to the
			// tool that is still selected.
			toolsControl1.EnableButtons(true);
			toolSettingsControl1.CurrentTool = toolsControl1.CurrentTool;
			return true ;
		}

		/// <summary>
		/// Returns Cancel when the user dismisses the file dialog and OK after a save, so a caller
		/// can tell whether the document was written. An existing file is overwritten without a
		/// dialog.
		/// </summary>
		private System.Windows.Forms.DialogResult SaveDocument()
		{
			ProjectDocument doc = GlobalApplicationSettings.CurrentDocument ;
			// When the stored file name does not exist on disk, the user is asked for a name
			// first. Cancelling returns Cancel without saving.
			if( !System.IO.File.Exists( doc.SaveFileName ) ) 
			{
				System.Windows.Forms.SaveFileDialog mdlg = new System.Windows.Forms.SaveFileDialog() ;
				mdlg.FileName = doc.SaveFileName ;
				mdlg.Filter = "Belrevo Files (*.cyt)|*.cyt" ;
				if( mdlg.ShowDialog( this ) == DialogResult.Cancel )
					return System.Windows.Forms.DialogResult.Cancel ;

				doc.SaveFileName = mdlg.FileName ;
			}

			// The recent-files list is updated only after SavePDO returns.
			OpenSaveUtility.SavePDO( doc ) ;
			GlobalApplicationSettings.AddRecentFile( doc.SaveFileName ) ;
			return DialogResult.OK ;
		}

		/// <summary>
		/// Always asks for a name, starting with the stored one. Cancel returns Cancel without
		/// changing SaveFileName.
		/// </summary>
		private System.Windows.Forms.DialogResult SaveDocumentAs()
		{
			ProjectDocument doc = GlobalApplicationSettings.CurrentDocument ;
			System.Windows.Forms.SaveFileDialog mdlg = new System.Windows.Forms.SaveFileDialog() ;
			mdlg.FileName = doc.SaveFileName ;
			mdlg.Filter = "Belrevo Files (*.cyt)|*.cyt" ;

			if( mdlg.ShowDialog( this ) == DialogResult.Cancel )
				return System.Windows.Forms.DialogResult.Cancel ;

			// The chosen name is kept on the document, so a later SaveDocument writes to this file
			// without asking.
			doc.SaveFileName = mdlg.FileName ;
			OpenSaveUtility.SavePDO( doc ) ;
			GlobalApplicationSettings.AddRecentFile( mdlg.FileName ) ;
			return DialogResult.OK ;
		}

		/// <summary>
		/// Asks for a .cyt file and hands it to the one-argument overload. Cancel opens nothing.
		/// </summary>
		private void OpenDocument()
		{
			System.Windows.Forms.OpenFileDialog mdlg = new System.Windows.Forms.OpenFileDialog() ;
			mdlg.Filter = "Belrevo Files (*.cyt)|*.cyt" ;
			if( mdlg.ShowDialog( this ) == DialogResult.Cancel ) return ;
			OpenDocument( mdlg.FileName );
			// The overload also records the file in the recent list when it opens.
			GlobalApplicationSettings.AddRecentFile( mdlg.FileName ) ;
		}

		private void OpenDocument(string filename)
		{
			// The document is added as current before CreateView reads
			// ProjectObjects.CurrentDocument. A file that is missing or is no stencil is reported
			// and nothing is opened.
			ProjectDocument doc ;
			try
			{
				// Any exception from OpenPDO leads to the message below, so a partly read file
				// produces no document.
				doc = OpenSaveUtility.OpenPDO( filename ) ;
			}
			catch ( Exception )
			{
				MessageBox.Show(this, filename + " could not be opened as a stencil.  Please select a different file and try again.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return ;
			}
			// Passing true makes the document current, which CreateView below reads through
			// ProjectObjects.CurrentDocument.
			GlobalApplicationSettings.ProjectObjects.Add( doc, true ) ;
			// The tool buttons are disabled while no stencil is open, so they are turned back on
			// here.
			toolsControl1.EnableButtons(true);
			toolSettingsControl1.CurrentTool = toolsControl1.CurrentTool;
			// The view's Closed handler is attached in CreateView, so closing this window later
			// takes part in the last-window cleanup.
			CreateView( GlobalApplicationSettings.ProjectObjects.CurrentDocument ).Show();	
			GlobalApplicationSettings.AddRecentFile( filename ) ;
		}

		private void SetMenus()
		{
			// Menus are enabled exactly when at least one MDI child window is open.
			SetMenus( this.MdiChildren.Length != 0 ) ;
		}

		/// <summary>
		/// enable is true while at least one stencil window is open. The toolbar indices further
		/// down must follow the button order in InitializeComponent.
		/// </summary>
		private void SetMenus( bool enable )
		{
			// Save, save as, export and print stay disabled whatever the value of enable.
			saveStencilMenuItem.Enabled = false ;
			saveStencilAsMenuItem.Enabled = false ;
			exportMenuItem.Enabled = false ;
			printMenuItem.Enabled = false ;
			// Close Stencil needs only an open window. A printer is not required for it.
			closeProjectMenuItem.Enabled = enable ;
			// Page setup, print preview and the print button also need at least one installed
			// printer, even when a stencil is open.
			pageSetupMenuItem.Enabled = enable && System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count>0;
			printPreviewMenuItem.Enabled = enable  && System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count>0;
			undoMenuItem.Enabled = enable ;
			copyMenuItem.Enabled = enable ;
			cutMenuItem.Enabled = enable ;
			pasteMenuItem.Enabled = enable ;
				// The Paste submenu items follow their parent, so each one changes together with
				// pasteMenuItem.
				pasteAsNewLayerMenuItem.Enabled = enable ;
				pasteAsNewStencilMenuItem.Enabled = enable ;
				pasteAsSelectionMenuItem.Enabled = enable ;
			deleteMenuItem.Enabled = enable ;
			zoomInMenuItem.Enabled = enable ;
			zoomOutMenuItem.Enabled = enable ;
			normalZoomMenuItem.Enabled = enable ;
			zoomMenuItem.Enabled = enable ;
			showGridMenuItem.Enabled = enable ;
			newLayerMenuItem.Enabled = enable ;
			importImageMenuItem.Enabled = enable ;
			canvasSizeMenuItem.Enabled = enable ;
			resizeMenuItem.Enabled = enable ;
				stencilResizeMenuItem.Enabled = enable ;
				layerResizeMenuItem.Enabled = enable ;
			selectAllMenuItem.Enabled = enable ;
			deselectMenuItem.Enabled = enable ;
			makeLayerMenuItem.Enabled = enable ;

			// These indices match the button order set in InitializeComponent: 2 save, 4 print, 6
			// undo, 8 zoom in, 9 zoom out.
			toolBar1.Buttons[2].Enabled = enable ;
			// For example, with one stencil open and no printers installed, the print button stays
			// off while save, undo and zoom are on.
			toolBar1.Buttons[4].Enabled = enable && System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count>0;
			toolBar1.Buttons[6].Enabled = enable ;
			toolBar1.Buttons[8].Enabled = enable ;
			toolBar1.Buttons[9].Enabled = enable ;

			closeAllMenuItem.Enabled = enable ;

			// With no stencil open, the layer panels are emptied and the tools are disabled. The
			// tool falls back to Select so the tool settings panel keeps a valid tool.
			if (!enable)
			{
				GlobalApplicationSettings.LayerControl.Reset();
				GlobalApplicationSettings.LayerInfo.Reset();
				GlobalApplicationSettings.ToolControl.EnableButtons(false);
				
				// hack to keep tool settings visible since layerinfo/layerview has dock 
				// = fill, and they get to the top
				GlobalApplicationSettings.ToolControl.CurrentTool = ToolType.SELECT;
			}
		}

		private void exportMenuItem_Click(object sender, System.EventArgs e)
		{
		}
		#endregion

		private void SMI_MdiChildActivate(object sender, System.EventArgs e)
		{
			// Only the case where no children remain is handled here. Enabling happens in
			// CreateView.
			if (MdiChildren.Length==0)
				SetMenus();
		}

		private void cutMenuItem_Click(object sender, System.EventArgs e)
		{
			// Cut, copy, delete and the paste variants all act on
			// GlobalApplicationSettings.CurrentView. These items are enabled only while a stencil
			// window is open.
			GlobalApplicationSettings.CurrentView.Cut();
		}

		private void copyMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Copy();
		}

		private void pasteAsNewStencilMenuItem_Click(object sender, System.EventArgs e)
		{
			IDataObject objData;
			// This reads the system clipboard. Other formats such as text are ignored by the
			// bitmap check below.
			objData=Clipboard.GetDataObject();
			// Nothing happens when the clipboard holds no bitmap. The new stencil takes the
			// bitmap's pixel size.
			if(!objData.GetDataPresent(typeof(System.Drawing.Bitmap)))
				return;

			Bitmap bitmap = (Bitmap)objData.GetData(typeof(System.Drawing.Bitmap));

			// create new document
			ProjectDocument doc = new ProjectDocument( "Untitled " + GlobalApplicationSettings.GetUntitledNumber(), 
				bitmap.Width, bitmap.Height, ProjectMeasurementUnitType.PIXELS) ;
			// Added with the one-argument Add, while New and Open pass true. The view below is
			// built from doc directly, not from ProjectObjects.CurrentDocument.
			GlobalApplicationSettings.ProjectObjects.Add( doc ) ;

			// draw intil layer first
			doc.Layers[0].AddRenderingCommand( new ImageRenderingCommand(bitmap, new System.Drawing.Point(0,0) ) );
			// For example, a 640 by 480 clipboard bitmap gives a 640 by 480 pixel stencil whose
			// first layer draws that bitmap at 0,0.
			this.CreateView( doc ).Show() ;
			// The layer panel is refreshed after the new view is shown.
			this.layerViewControl1.RefreshList();
		}

		private void pasteAsSelectionMenuItem_Click(object sender, System.EventArgs e)
		{
			// Unlike Paste As New Stencil, these two paste modes are left entirely to the current
			// view.
			GlobalApplicationSettings.CurrentView.PasteAs( PasteToType.Selection );
		}

		private void pasteAsNewLayerMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.PasteAs( PasteToType.NewLayer );
		}

		private void deleteMenuItem_Click(object sender, System.EventArgs e)
		{
			GlobalApplicationSettings.CurrentView.Delete();
		}

		private void newLayerMenuItem_Click(object sender, System.EventArgs e)
		{
			// New layers are made by the layer panel, which is the same instance as
			// layerViewControl1.
			GlobalApplicationSettings.LayerControl.NewLayer();
		}

		/// <summary>
		/// The base runs first, so Closing handlers run before the settings are written.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing (e);
			// Stores the window bounds, the maximized flag and the grid setting kept by the
			// handlers above, in the folder where the constructor read them.
			GlobalApplicationSettings.SaveAppSettingsFile(Application.StartupPath);
		}

		/// <summary>
		/// Scales the whole stencil. The dialog shows the current size as text in the document's
		/// unit, and the numeric width and height are passed separately.
		/// </summary>
		private void stencilResizeMenuItem_Click(object sender, System.EventArgs e)
		{
			ResizeDlg resize=new ResizeDlg();
			// For example, a 1000 by 500 pixel stencil shows its original size text as produced by
			// GetSizeString for pixels.
			resize.OriginalWidthText = Belrevo.Lib.Drawing.MetricConverter.GetSizeString( GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			resize.OriginalHeightText = Belrevo.Lib.Drawing.MetricConverter.GetSizeString( GlobalApplicationSettings.CurrentDocument.Height, GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			resize.MeasurementUnit = GlobalApplicationSettings.CurrentDocument.MeasurementUnit;
			resize.OrigWidth = GlobalApplicationSettings.CurrentDocument.Width;
			resize.OrigHeight = GlobalApplicationSettings.CurrentDocument.Height;
			if (resize.ShowDialog(this)!=System.Windows.Forms.DialogResult.OK)
				return;

			// The command records the width and height from before the change, so it must be built
			// before the document size is overwritten below.
			ResizeCanvasDocCmd cmd=new ResizeCanvasDocCmd(GlobalApplicationSettings.CurrentDocument.Width,GlobalApplicationSettings.CurrentDocument.Height);

			GlobalApplicationSettings.CurrentDocument.Width=resize.Width;
			GlobalApplicationSettings.CurrentDocument.Height=resize.Height;
			// The material library images are stretched to the new size before the current brush
			// is refreshed, so the brush is built from the resized images.
			GlobalApplicationSettings.CurrentDocument.MaterialLibrary.RestretchImgs(resize.Width,resize.Height);

			// This runs after the document size has changed, so the brush is rebuilt for the new
			// dimensions.
			GlobalApplicationSettings.RefreshCurrentBrush();

			// Each layer gets its own resize command, and each is also added to the group command.
			// The whole resize therefore goes into History as a single entry.
			for (int i=0;i<GlobalApplicationSettings.CurrentDocument.Layers.Count;i++)
			{
				ResizeCanvasCommand rcmd=new ResizeCanvasCommand(resize.Width,resize.Height);
				GlobalApplicationSettings.CurrentDocument.Layers[i].AddRenderingCommand(rcmd);
				cmd.Add(rcmd);
			}

			GlobalApplicationSettings.CurrentDocument.History.Add(cmd);

			// Back brushes and the view are rebuilt after every layer has its command, so the view
			// draws at the new size.
			GlobalApplicationSettings.CurrentView.UpdateBackBrushes( true );
			GlobalApplicationSettings.CurrentView.Rebuild();
		}

		/// <summary>
		/// The dialog is prefilled with the document's size, not the layer's own size.
		/// </summary>
		private void layerResizeMenuItem_Click(object sender, System.EventArgs e)
		{
			ResizeDlg resize=new ResizeDlg();
			resize.OriginalWidthText = Belrevo.Lib.Drawing.MetricConverter.GetSizeString( GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			resize.OriginalHeightText = Belrevo.Lib.Drawing.MetricConverter.GetSizeString( GlobalApplicationSettings.CurrentDocument.Height, GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			resize.MeasurementUnit = GlobalApplicationSettings.CurrentDocument.MeasurementUnit;
			resize.OrigWidth = GlobalApplicationSettings.CurrentDocument.Width;
			resize.OrigHeight = GlobalApplicationSettings.CurrentDocument.Height;
			if (resize.ShowDialog(this)!=System.Windows.Forms.DialogResult.OK)
				return;

			// Only the current layer of the current view is resized. The document width and height
			// are left unchanged.
			ResizeLayerCommand cmd=new ResizeLayerCommand(resize.Width,resize.Height);
			// The command goes into History before it is added to the layer, so it is a single
			// undo entry holding one layer's change.
			GlobalApplicationSettings.CurrentDocument.History.Add(cmd);

			// Refresh(true) redraws the view. Back brushes and the rebuild used by the stencil
			// resize are not needed because the document size is unchanged.
			GlobalApplicationSettings.CurrentView.CurrentLayer.AddRenderingCommand(cmd);
			GlobalApplicationSettings.CurrentView.Refresh(true);
		}

		private void showGridMenuItem_Click(object sender, System.EventArgs e)
		{
			// The check mark is toggled first and then stored in settings before the view redraws
			// its grid.
			showGridMenuItem.Checked = !showGridMenuItem.Checked;
			// The stored setting is written to the settings file in OnClosing and read back in
			// SMI_Load.
			GlobalApplicationSettings.ShowGrid = showGridMenuItem.Checked;
			GlobalApplicationSettings.CurrentView.ShowGrid();
		}

		/// <summary>
		/// Changes the canvas without scaling the content. Compared with the stencil resize, each
		/// layer command also gets the dialog's Offset to place the existing content.
		/// </summary>
		private void canvasSizeMenuItem_Click(object sender, System.EventArgs e)
		{
			CanvasSizeDlg csize=new CanvasSizeDlg();
			csize.OriginalWidthText = Belrevo.Lib.Drawing.MetricConverter.GetSizeString( GlobalApplicationSettings.CurrentDocument.Width, GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			csize.OriginalHeightText = Belrevo.Lib.Drawing.MetricConverter.GetSizeString( GlobalApplicationSettings.CurrentDocument.Height, GlobalApplicationSettings.CurrentDocument.MeasurementUnit);
			csize.MeasurementUnit = GlobalApplicationSettings.CurrentDocument.MeasurementUnit;
			csize.OrigWidth = GlobalApplicationSettings.CurrentDocument.Width;
			csize.OrigHeight = GlobalApplicationSettings.CurrentDocument.Height;
			if (csize.ShowDialog(this) != System.Windows.Forms.DialogResult.OK)
				return;

			// As with the stencil resize, the old size is captured before the document is changed.
			// The offset from the dialog is passed to every layer's command.
			ChangeCanvasDocCmd cmd=new ChangeCanvasDocCmd(GlobalApplicationSettings.CurrentDocument.Width,GlobalApplicationSettings.CurrentDocument.Height);
			GlobalApplicationSettings.CurrentDocument.Width = csize.Width;
			GlobalApplicationSettings.CurrentDocument.Height = csize.Height;
			GlobalApplicationSettings.CurrentDocument.MaterialLibrary.RestretchImgs(csize.Width,csize.Height);

			GlobalApplicationSettings.RefreshCurrentBrush();

			for (int i=0;i<GlobalApplicationSettings.CurrentDocument.Layers.Count;i++)
			{
				// Each layer gets a new command object built from the same offset and size. The
				// group command holds them all so one History entry covers them.
				ChangeCanvasSizeCommand acmd=new ChangeCanvasSizeCommand(csize.Offset,csize.Width,csize.Height);
				GlobalApplicationSettings.CurrentDocument.Layers[i].AddRenderingCommand(acmd);
				cmd.Add(acmd);
			}
			GlobalApplicationSettings.CurrentDocument.History.Add(cmd);

			GlobalApplicationSettings.CurrentView.UpdateBackBrushes( true );
			GlobalApplicationSettings.CurrentView.Rebuild();
		}

		/// <summary>
		/// The page and printer settings are stored on the document's PrintData, so they stay with
		/// that stencil between uses.
		/// </summary>
		private void pageSetupMenuItem_Click(object sender, System.EventArgs e)
		{
			System.Windows.Forms.PageSetupDialog setupDlg=new PageSetupDialog();
			
			// The dialog edits the settings of the document's PrintDocument, which print preview
			// and printing also use.
			setupDlg.Document = GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument;

			// Printer settings saved with the document are reused. On the first use the dialog's
			// defaults are kept in the document instead.
			if (GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings==null)
				GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings=setupDlg.Document.PrinterSettings;
			else
				GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.PrinterSettings = GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings;

			// Page settings are created from the printer settings when the document has none yet.
			if (GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings==null)
				GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings=new PageSettings(GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.PrinterSettings);
			
			// The dialog opens on the document's own page settings, either the ones just created
			// or ones kept from an earlier use.
			setupDlg.PageSettings = GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings;
			
			// Showing the dialog can throw when no usable printer driver is found. The error is
			// reported instead of ending the application.
			try {
				setupDlg.ShowDialog(this);
				// The dialog result is not checked. The dialog's page and printer settings are
				// stored back after it closes either way.
				GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings=setupDlg.PageSettings;
				GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings=setupDlg.PrinterSettings;
			}
			catch(Exception) {
				// printer driver not setup probably
				MessageBox.Show(this,"There was an error locating a printer.  Please insure a printer is installed and try again.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Reconciles the printer and page settings in the same way as page setup, then opens a
		/// modal preview of the document's PrintData.
		/// </summary>
		private void printPreviewMenuItem_Click(object sender, System.EventArgs e)
		{
			// The preview is built from PrintData before Prepare runs, and it is shown only after
			// the settings below are in place.
			Belrevo.Lib.Controls.PrintPreview preview=new Belrevo.Lib.Controls.PrintPreview(GlobalApplicationSettings.CurrentDocument.PrintData);
			
			Cursor=Cursors.WaitCursor;

			// Preparing the print data can take time, so this work runs under the wait cursor.
			GlobalApplicationSettings.CurrentDocument.PrintData.Prepare();
			// The preview window opens at 800 by 600 pixels.
			preview.Width=800;
			preview.Height=600;
			if (GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings==null)
				GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings=GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.PrinterSettings;
			else
				GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.PrinterSettings = GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings;

			if (GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings==null)
				GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings=new PageSettings(GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.PrinterSettings);

			// The document's page settings become the defaults of the print document, so the
			// preview uses them.
			GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.DefaultPageSettings=GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings;
			try{
				// The cursor is reset before the modal preview opens, so the wait cursor covers
				// only the preparation.
				Cursor=Cursors.Default;
				preview.ShowDialog(this);
			}
			catch(Exception) {
				Cursor=Cursors.Default;
				// printer driver not setup probably
				MessageBox.Show(this,"There was an error locating a printer.  Please insure a printer is installed and try again.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void printMenuItem_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Printing flow: bind a print dialog to the document's PrintDocument, reconcile the stored
		/// printer and page settings, then prepare and print only on OK.
		/// </summary>
		private void DoPrint()
		{
			System.Windows.Forms.PrintDialog printDlg=new PrintDialog();
			// The dialog edits the same PrintDocument that page setup and preview use, so their
			// settings carry over.
			printDlg.Document = GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument;

			if (GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings==null)
				GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings=printDlg.Document.PrinterSettings;
			else
				GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.PrinterSettings = GlobalApplicationSettings.CurrentDocument.PrintData.PrinterSettings;

			if (GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings==null)
				GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings=new PageSettings(GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.PrinterSettings);

			// The print data is prepared only after the user confirms the print dialog.
			GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.DefaultPageSettings=GlobalApplicationSettings.CurrentDocument.PrintData.PageSettings;
			try{
			// Cancel skips both Prepare and Print. Exceptions from the dialog, Prepare or Print
			// all lead to the message below.
			if (printDlg.ShowDialog(this)==DialogResult.OK)
			{
				GlobalApplicationSettings.CurrentDocument.PrintData.Prepare();

				// Print sends the document to the printer chosen in the dialog, using the page
				// settings set as defaults above.
				GlobalApplicationSettings.CurrentDocument.PrintData.PrintDocument.Print();
			}
			}
			catch(Exception) {
				// printer driver not setup probably
				MessageBox.Show(this,"There was an error locating a printer.  Please insure a printer is installed and try again.","Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void saveStencilAsMenuItem_Click(object sender, System.EventArgs e)
		{			
		}

		private void SMI_Resize(object sender, System.EventArgs e)
		{
			if (suspendResize)
				return ;

			// When maximized, only the flag is saved. WindowRect keeps the last normal bounds for
			// restoring.
			if (this.WindowState == FormWindowState.Maximized)
				GlobalApplicationSettings.Maximized = true ;
			else
			{
				GlobalApplicationSettings.WindowRect = this.Bounds ;
				GlobalApplicationSettings.Maximized = false ;
			}
		}

		/// <summary>
		/// Moving the window follows the same rule as resizing, so only moves made while not
		/// maximized change WindowRect.
		/// </summary>
		private void SMI_LocationChanged(object sender, System.EventArgs e)
		{
			if (suspendResize)
				return ;

			if (this.WindowState == FormWindowState.Maximized)
				GlobalApplicationSettings.Maximized = true ;
			else
			{
				GlobalApplicationSettings.WindowRect = this.Bounds ;
				GlobalApplicationSettings.Maximized = false ;
			}
		}

		/// <summary>
		/// Runs on every paint. Only the first paint after SMI_Load, and only when no command-line
		/// file was given, does any work.
		/// </summary>
		private void SMI_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (showStartup)
			{
				// Cleared before the dialog opens, because painting continues while the modal
				// LaunchPad is up and every later paint would otherwise open it again.
				showStartup = false;
				LaunchPad lp = new LaunchPad();
				// Any result other than OK closes the LaunchPad and leaves the empty main window.
				if (lp.ShowDialog(this) == DialogResult.OK)
					if (lp.NewStencil)
					{
						// Cancelling the new-stencil dialog here also leaves no stencil open.
						if (!LoadNewProjectDlg()) return ;
						CreateView( GlobalApplicationSettings.ProjectObjects.CurrentDocument ).Show();
						this.layerViewControl1.RefreshList();
					}
					else
					{
						// An empty filename from LaunchPad means the user asked to browse, so the
						// open-file dialog is shown instead.
						if (lp.Filename.Length == 0)
							OpenDocument();
						else
							OpenDocument(lp.Filename);
					}
			}
		}

		/// <summary>
		/// The import is done by the tool panel. It is skipped when no view is current.
		/// </summary>
		private void importImageMenuItem_Click(object sender, System.EventArgs e)
		{
			// hack to fix bug with imports not working properly
			if ( GlobalApplicationSettings.CurrentView != null )
				GlobalApplicationSettings.ToolControl.ImportImage();
		}

		/// <summary>
		/// Modal and shown without an owner, so it is not tied to this window.
		/// </summary>
		private void aboutMenuItem_Click(object sender, System.EventArgs e)
		{
			About ab = new About();
			ab.ShowDialog();
		}

		/// <summary>
		/// Opens the user guide stored beside the executable. Nothing checks first that the file
		/// exists.
		/// </summary>
		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			// The manual is expected next to the executable. Mono opens no document by itself, so
			// on Unix the desktop's xdg-open gets the path with the platform's separator.
			string manual = Path.Combine(Application.StartupPath, "User_guide.pdf");
			// On other platforms the path goes straight to Process.Start, which opens it with the
			// program associated with .pdf files.
			if(Environment.OSVersion.Platform == PlatformID.Unix)
				System.Diagnostics.Process.Start("xdg-open", "\"" + manual + "\"");
			else
				System.Diagnostics.Process.Start(manual);
		}
	}
}
