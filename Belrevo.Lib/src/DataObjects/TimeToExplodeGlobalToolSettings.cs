using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Belrevo.Lib.Drawing;
using Belrevo.Lib.Controls;
using Belrevo.Lib.Drawing.Materials;

namespace Belrevo.Lib.DataObjects
{
    /// <summary>
    /// This class is a index container for every material used in the application.
    /// It may be a cause of great confusion, but the materials with PNG icons of
    /// some description, with voxmap attachment, with name being the filename,
    /// we'll call a 'MaterialItem'.  Please keep this in mind when you are using
    /// this class for reference.
    /// </summary>
    public class TimeToExplodeGlobalToolSettings
    {
        /// <summary>
        /// These statics are separate from the same-named members of GlobalApplicationSettings;
        /// setting one does not change the other.
        /// </summary>
        public static MaterialCollection Materials = new MaterialCollection();
        public static ToolSettingsControl ToolSettings = null;
        public static MaterialsControl MaterialControl = null;


        /// <summary>
        /// gets or sets the current grid width for the CurrentView
        /// </summary>
        public static int GridWidth = 96;
        /// <summary>
        /// gets or sets the current grid height for the CurrentView
        /// </summary>
        public static int GridHeight = 96;
        /// <summary>
        /// gets or sets the current app ShowGrid so layered form can know about showing grids or not
        /// </summary>
        public static bool ShowGrid = true;

        // the color list being stored
        public static Color[] RecentColors = new Color[14];
        public static int RecentColorIdx = 0;
        /// <summary>
        /// Created when the type is initialised, so ResetCurrentBrush can dispose it without an
        /// earlier assignment.
        /// </summary>
        public static BelrevoBrush CurrentBrush = new BelrevoBrush(Color.Black);
        public static int PenSize = 1;
        public static int EraserHeadType = 0; // first as active on start-up
        public static int EraserHeadSize = 0;

        public static ProjectDocument CurrentDocument = null;//gets or sets the current document

        //starts at 1, counted as a 'user' number, but minus 1 internally
        public static int LayerNumber = 1;

        public static int UntitledNumber = 1;

        //the toolscontrol in the app
        public static ToolsControl ToolControl = null;

        // The master view that is always being shown currently
        public static MasterViewControl CurrentView = null;

        // The layer control that is always visible..
        public static LayerViewControl LayerControl = null;

        // the layer infor control for outputing specific extended data
        public static LayerInfoControl LayerInfo = null;

        public static ColorControl ColorWheelControl = null;

        public static DrawingShapeType DrawingShape = DrawingShapeType.LINE;

        public static int DrawingShapePenSize = 1;
        public static bool DrawingShapeFill = false;
        public static bool DrawingShapeCreateAsLayer = false;

        public static SelectShapeType SelectShape = SelectShapeType.SQUARE;

        public static int VectorModifyValue = 0;

        public static bool CanvasResize = true;

        //just so forms can set stuff
        public static StatusBar AppStatusBar = null;

        private TimeToExplodeGlobalToolSettings()
        {
        }


        /// <summary>
        /// Called to load the materials list.
        /// </summary>
        /// <param name="startupPath">the path for the application, used to laod the materials list</param>
        public static void Init(string startupPath)
        {
            // Same path rule as GlobalApplicationSettings.Init: the last segment of startupPath is
            // dropped before appending Materials.
            string _matPath = System.IO.Path.GetDirectoryName(startupPath) + "\\Materials";
            if (Directory.Exists(_matPath))
            {
                string[] strFiles = Directory.GetFiles(_matPath, "*.png");

                int i;
                for (i = 0; i < strFiles.Length; i++)
                {
                    MaterialItem mat = new MaterialItem(strFiles[i]);
                    Materials.Add(mat);
                }
            }

            // Runs even when the Materials folder is missing; MaterialControl starts as null and
            // must be assigned before Init.
            MaterialControl.LoadMaterialList();
        }

        /// <summary>
        /// Refresh the global brush.
        /// </summary>
        public static void RefreshCurrentBrush()
        {
            if (CurrentBrush != null)
                CurrentBrush.Refresh();


            // MaterialControl must be set whenever the current document has a background material
            // brush.
            if (CurrentDocument != null)
                if (CurrentDocument.BgMaterialBrush != null)
                    MaterialControl.RefreshBgMaterialImg();
        }

        /// <summary>
        /// Clear the global brush and re-initialize it with the given color.
        /// </summary>
        public static void ResetCurrentBrush(Color c)
        {
            // Disposes the old brush before replacing it; anything still holding the old reference
            // keeps a disposed brush.
            TimeToExplodeGlobalToolSettings.CurrentBrush.Dispose();
            TimeToExplodeGlobalToolSettings.CurrentBrush = new BelrevoBrush(c);
        }


        /// <summary>
        /// Clear the global brush and re-initialize it with the given material.
        /// </summary>
        public static void ResetCurrentBrush(MaterialItem material)
        {
            TimeToExplodeGlobalToolSettings.CurrentBrush.Dispose();
            TimeToExplodeGlobalToolSettings.CurrentBrush = new BelrevoBrush(material);
        }
    }
}
