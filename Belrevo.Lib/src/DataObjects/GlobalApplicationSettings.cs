using System;
using System.Drawing;
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Xml;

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
    public class GlobalApplicationSettings
    {
        /// <summary>
        /// Gets the version id..  This is displayed with the window Title name.
        /// </summary>
        public const string VERSION = "E";

        /// <summary>
        /// The status bar panels, in the order the main window adds them.
        /// </summary>
        public enum PANELS
        {
            MSG,
            SIZE,
            POSN
        }


        /// <summary>
        /// Gets or sets the collection of MaterialItem's that are viewable in the application.
        /// </summary>
        public static MaterialCollection Materials = new MaterialCollection();

        /// <summary>
        /// Gets or sets the material used for the foreground preview.
        /// </summary>
        public static MaterialItem FgPreviewMat;

        /// <summary>
        /// Gets or sets the material used for the background preview.
        /// </summary>
        public static MaterialItem BgPreviewMat;

        /// <summary>
        /// A control exposing the color wheel view to anywhere it's neccessary to have it's handle.
        /// </summary>
        public static ColorControl ColorWheelControl;

        /// <summary>
        /// A control exposing the tool panel with the tool options to anywhere it's neccessary to have it's handle.
        /// </summary>
        public static ToolsControl ToolControl;

        /// <summary>
        /// A control exposing the tool settings to anywhere it's neccessary to have it's handle.
        /// </summary>
        public static ToolSettingsControl ToolSettings;

        /// <summary>
        /// Stores the current view.
        /// </summary>
        public static MasterViewControl CurrentView;

        /// <summary>
        /// Gets or sets the LayerControl.
        /// </summary>
        public static LayerViewControl LayerControl;

        /// <summary>
        /// Gets or sets the LayerInfoControl.
        /// </summary>
        public static LayerInfoControl LayerInfo;

        /// <summary>
        /// Gets or sets the current grid width for the <see cref="CurrentView"/>.
        /// </summary>
        public static int GridWidth = 96;

        /// <summary>
        /// Gets or sets the current grid height for the <see cref="CurrentView"/>.
        /// </summary>
        public static int GridHeight = 96;

        /// <summary>
        /// Gets or sets the current app ShowGrid so layered form can know about showing grids or not.
        /// </summary>
        public static bool ShowGrid = true;

        /// <summary>
        /// The application's Status Bar, sometimes it'll not be visible.
        /// </summary>
        public static StatusBar AppStatusBar;

        /// <summary>
        /// the RecentColors is a list of 14 recently selected colors
        /// </summary>
        public static Color[] RecentColors = new Color[14];

        /// <summary>
        /// Gets or sets the index for the most recent color selected in the
        /// <see cref="BelrevoColorWheel"/>.
        /// </summary>
        public static int RecentColorIdx;

        /// <summary>
        /// Gets or Set the pen size the user had.
        /// </summary>
        public static int PenSize = 1;

        /// <summary>
        /// Gets or sets the eraser head type user last had.
        /// </summary>
        public static int EraserHeadType;

        /// <summary>
        /// Gets or sets the eraser head size user last had.
        /// </summary>
        public static int EraserHeadSize;

        /// <summary>
        /// Gets or sets the current set brush
        /// that the painter uses to paint with.
        /// </summary>
        public static BelrevoBrush CurrentBrush = new BelrevoBrush(Color.Black);

        /// <summary>
        /// Gets or sets the current document referrence.
        /// </summary>
        public static ProjectDocument CurrentDocument;

        /// <summary>
        /// Gets or sets a DocumentSize currently being viewed/edited.
        /// </summary>
        public static Size DocumentSize = new Size(640, 480);

        /// <summary>
        /// Gets or Sets the default DrawingShapeType.
        /// </summary>
        public static DrawingShapeType DrawingShape;

        /// <summary>
        /// Gets or sets the default SelectShapeType.
        /// </summary>
        public static SelectShapeType SelectShape;

        /// <summary>
        /// Gets or sets the default Drawing Shape Pen Size.
        /// </summary>
        public static int DrawingShapePenSize = 1;

        /// <summary>
        /// Gets or sets whether or not we are filling Drawing Shapes.
        /// </summary>
        public static bool DrawingShapeFill;

        /// <summary>
        /// Gets or sets whether or not we are creating a new Layer for each Drawing Shape.
        /// </summary>
        public static bool DrawingShapeCreateAsLayer;

        /// <summary>
        /// The 4 most recently accessed files.
        /// </summary>
        public static string[] RecentFiles = new string[4];

        /// <summary>
        /// Gets or sets the recorded main window rectangle.
        /// </summary>
        public static Rectangle WindowRect = new Rectangle(0, 0, 1024, 728);

        /// <summary>
        /// Gets or sets whether or not the window was maximized before storing <see cref="WindowRect"/>.
        /// </summary>
        public static bool Maximized;

        /// <summary>
        /// Written to and read from app_config.xml as a plain int.
        /// </summary>
        public static int VectorModifyValue;

        /// <summary>
        /// Gets or sets whether or not canvas can adjust canvas size when you want to drag canvas outside the window.
        /// </summary>
        public static bool CanvasResize = true;

        /// <summary>
        /// The collection of projects open by the application.
        /// </summary>
        public static ProjectDocumentCollection ProjectObjects = new ProjectDocumentCollection();


        /// <summary>
        /// All members are static; the private constructor keeps the class from being instantiated.
        /// </summary>
        private GlobalApplicationSettings()
        {
        }


        /// <summary>
        /// Called to load the materials found in the Materials folder.
        /// </summary>
        /// <param name="startupPath">the path for the application, used to laod the materials list</param>
        public static void Init(string startupPath)
        {
            // GetDirectoryName drops the last segment of startupPath, so Materials is looked up
            // beside it, whereas the settings methods append to startupPath as is.
            string _matPath = Path.GetDirectoryName(startupPath) + "\\Materials";
            if (Directory.Exists(_matPath))
            {
                // Only *.png files directly in the folder, in the order GetFiles returns them,
                // which is not guaranteed to be sorted.
                string[] strFiles = Directory.GetFiles(_matPath, "*.png");

                int i;
                for (i = 0; i < strFiles.Length; i++)
                {
                    MaterialItem mat = new MaterialItem(strFiles[i]);
                    // Materials is not cleared first, so a second Init call adds every file again.
                    Materials.Add(mat);
                }
            }
        }

        /// <summary>
        /// Refresh the global brush.
        /// </summary>
        public static void RefreshCurrentBrush()
        {
            // RefreshCurrentBrush tolerates a null brush; the ResetCurrentBrush overloads call
            // Dispose without a check, so CurrentBrush must already be set before either is
            // called.
            if (CurrentBrush != null)
                CurrentBrush.Refresh();
        }

        /// <summary>
        /// Clear the global brush and re-initialize it with the given color.
        /// </summary>
        public static void ResetCurrentBrush(Color c)
        {
            CurrentBrush.Dispose();
            CurrentBrush = new BelrevoBrush(c);
        }

        /// <summary>
        /// Clear the global brush and re-initialize it with the given material.
        /// </summary>
        public static void ResetCurrentBrush(MaterialItem material)
        {
            CurrentBrush.Dispose();
            CurrentBrush = new BelrevoBrush(material);
        }


        /// <summary>
        /// Called to load information in the app_config.xml in the exe directory.
        /// </summary>
        public static void LoadAppSettingsFile(string startupPath)
        {
            string path = startupPath + "\\app_config.xml";
            if (!File.Exists(path))//create one with default settings
            {
                // Without a file only the recent lists get defaults; every other setting keeps its
                // current value and UpdateToolSettings is not called.
                for (int i = 0; i < RecentColors.Length; i++)
                    RecentColors[i] = Color.White;

                for (int i = 0; i < RecentFiles.Length; i++)
                    RecentFiles[i] = "";

                RecentColors[0] = Color.Black;
                return;
            }

            XmlDocument doc = new XmlDocument();
            // No resolver, so the file's DTDs and external entities are not fetched.
            doc.XmlResolver = null;
            doc.Load(path);

            // Every element read here must exist: a missing one makes the indexer return null and
            // the access throws. Values are parsed with the current culture, the same one ToString
            // uses when saving.
            DocumentSize.Width = int.Parse(doc["BelrevoAppSettings"]["DocumentWidth"].InnerText);
            DocumentSize.Height = int.Parse(doc["BelrevoAppSettings"]["DocumentHeight"].InnerText);

            PenSize = int.Parse(doc["BelrevoAppSettings"]["PenSize"].InnerText);
            EraserHeadType = int.Parse(doc["BelrevoAppSettings"]["EraserHeadType"].InnerText);
            EraserHeadSize = int.Parse(doc["BelrevoAppSettings"]["EraserHeadSize"].InnerText);
            DrawingShapePenSize = int.Parse(doc["BelrevoAppSettings"]["DrawingShapePenSize"].InnerText);
            DrawingShapeFill = bool.Parse(doc["BelrevoAppSettings"]["DrawingShapeFill"].InnerText);
            // Any setting added to this list must also be written by SaveAppSettingsFile, and the
            // reverse.
            VectorModifyValue = int.Parse(doc["BelrevoAppSettings"]["VectorModifyValue"].InnerText);

            //recent colors
            RecentColorIdx = int.Parse(doc["BelrevoAppSettings"]["RecentColors"].GetAttribute("idx"));
            // Colours are read by child position, so the file needs at least RecentColors.Length
            // children; extras are ignored. FromArgb gives an unnamed colour, so a saved
            // Color.Black reloads with the same ARGB but does not compare equal to Color.Black.
            for (int i = 0; i < RecentColors.Length; i++)
                RecentColors[i] =
                    Color.FromArgb(int.Parse(doc["BelrevoAppSettings"]["RecentColors"].ChildNodes[i].InnerText));

            for (int i = 0; i < RecentFiles.Length; i++)
                RecentFiles[i] = doc["BelrevoAppSettings"]["RecentFiles"].ChildNodes[i].InnerText;


            ShowGrid = bool.Parse(doc["BelrevoAppSettings"]["ShowGrid"].InnerText);
            // The casts do not check that the number is a defined enum value.
            DrawingShape = (DrawingShapeType) int.Parse(doc["BelrevoAppSettings"]["DrawingShape"].InnerText);
            SelectShape = (SelectShapeType) int.Parse(doc["BelrevoAppSettings"]["SelectShape"].InnerText);

            WindowRect.X = int.Parse(doc["BelrevoAppSettings"]["WindowX"].InnerText);
            WindowRect.Y = int.Parse(doc["BelrevoAppSettings"]["WindowY"].InnerText);
            WindowRect.Width = int.Parse(doc["BelrevoAppSettings"]["WindowWidth"].InnerText);
            WindowRect.Height = int.Parse(doc["BelrevoAppSettings"]["WindowHeight"].InnerText);

            Maximized = bool.Parse(doc["BelrevoAppSettings"]["Maximized"].InnerText);

            // Called last so the tool settings see every loaded value; ToolSettings must be
            // non-null by then.
            GlobalApplicationSettings.ToolSettings.UpdateToolSettings();
        }

        /// <summary>
        /// Called to save changes to application settings to the XML file in the exe directory.
        /// </summary>
        public static void SaveAppSettingsFile(string startupPath)
        {
            string path = startupPath + "\\app_config.xml";

            // bool.ToString writes "True"/"False", which bool.Parse reads back.
            string strXML = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
                            "\r\n<BelrevoAppSettings>" +
                            "\r\n\t<DocumentWidth>" + DocumentSize.Width.ToString() + "</DocumentWidth>" +
                            "\r\n\t<DocumentHeight>" + DocumentSize.Height.ToString() + "</DocumentHeight>" +
                            "\r\n\t<PenSize>" + PenSize.ToString() + "</PenSize>" +
                            "\r\n\t<EraserHeadType>" + EraserHeadType.ToString() + "</EraserHeadType>" +
                            "\r\n\t<EraserHeadSize>" + EraserHeadSize.ToString() + "</EraserHeadSize>" +
                            "\r\n\t<DrawingShapePenSize>" + DrawingShapePenSize.ToString() + "</DrawingShapePenSize>" +
                            "\r\n\t<DrawingShapeFill>" + DrawingShapeFill.ToString() + "</DrawingShapeFill>" +
                            "\r\n\t<VectorModifyValue>" + VectorModifyValue.ToString() + "</VectorModifyValue>" +
                            "\r\n\t<RecentColors idx='" + RecentColorIdx.ToString() + "'>";
            //Start color list
            int x;
            for (x = 0; x < RecentColors.Length; x++)
                strXML += "<Color>" + RecentColors[x].ToArgb().ToString() + "</Color>";
            strXML += "</RecentColors>" +
                      "\r\n" +
                      "\r\n\t<RecentFiles>";

            int y;
            for (y = 0; y < RecentFiles.Length; y++)
                strXML += "<Filename>" + SecurityElement.Escape(RecentFiles[y]) + "</Filename>";

            strXML += "</RecentFiles>" +
                      "\r\n" +
                      "\r\n\t<ShowGrid>" + ShowGrid.ToString() + "</ShowGrid>" +
                      "\r\n\t<DrawingShape>" + ((int) DrawingShape).ToString() + "</DrawingShape>" +
                      "\r\n\t<SelectShape>" + ((int) SelectShape).ToString() + "</SelectShape>" +
                      "\r\n\t<WindowX>" + WindowRect.X.ToString() + "</WindowX>" +
                      "\r\n\t<WindowY>" + WindowRect.Y.ToString() + "</WindowY>" +
                      "\r\n\t<WindowWidth>" + WindowRect.Width.ToString() + "</WindowWidth>" +
                      "\r\n\t<WindowHeight>" + WindowRect.Height.ToString() + "</WindowHeight>" +
                      "\r\n\t<Maximized>" + Maximized.ToString() + "</Maximized>" +
                      "\r\n</BelrevoAppSettings>\r\n";

            XmlDocument doc = new XmlDocument();
            // The string is parsed before saving, so a malformed document throws before the
            // existing file is overwritten.
            doc.LoadXml(strXML);

            doc.Save(path);
        }

        /// <summary>
        /// Get the lowest available Untitled number.
        /// </summary>
        public static int GetUntitledNumber()
        {
            bool[] foundNum = new bool[256];
            // only allow 256 untitleds anyway.  to keep things quick and sane

            int count = 0;
            // Only the first 256 open projects are examined.
            for (count = 0; count < Math.Min(GlobalApplicationSettings.ProjectObjects.Count, 256); count++)
            {
                if (GlobalApplicationSettings.ProjectObjects[count].ProjectName.StartsWith("Untitled ") &&
                    GlobalApplicationSettings.ProjectObjects[count].ProjectName.Length > ("Untitled ".Length))
                {
                    // The substring starts one character early, so "Untitled 3" yields " 3";
                    // int.Parse accepts the leading space.
                    string numStr =
                        GlobalApplicationSettings.ProjectObjects[count].ProjectName.Substring(
                            ("Untitled ".Length) - 1);
                    try
                    {
                        // Non-numeric suffixes, and 0 or negative numbers (whose index is out of
                        // range), throw and are swallowed by the empty catch.
                        int num = int.Parse(numStr);
                        // Numbers above 256 have no slot and are skipped.
                        if (num > 256)
                        {
                            continue;
                        }
                        foundNum[num - 1] = true;
                    }
                    catch
                    {
                    }
                }
            }

            int unusedNum = 0;
            for (int i = 0; i < foundNum.Length; i++)
            {
                if (foundNum[i] == false)
                {
                    unusedNum = i + 1;
                    break;
                }
            }
            // Lowest free number from 1 upward. Example: "Untitled 1" and "Untitled 3" open gives
            // 2.
            return unusedNum;
        }

        /// <summary>
        /// Add a filename to the most recently used file list.
        /// </summary>
        public static void AddRecentFile(string filename)
        {
            int j;
            for (j = 0; j < RecentFiles.Length; j++)
            {
                // An empty entry ends the search; entries must not be null. Comparison is ordinal
                // and case-sensitive.
                if (RecentFiles[j].Length == 0)
                {
                    break;
                }
                if (RecentFiles[j] == filename)
                {
                    // Removes the existing entry by shifting later ones left; the duplicated last
                    // slot is dropped by the right shift below.
                    for (int k = j; k < RecentFiles.Length - 1; k++)
                        RecentFiles[k] = RecentFiles[k + 1];

                    break;
                }
            }
            // Shifting right drops the last entry. Example: [A,B,C,D] plus B gives [B,A,C,D]; plus
            // E gives [E,A,B,C].
            for (int i = (RecentFiles.Length) - 1; i >= 1; i--)
                RecentFiles[i] = RecentFiles[i - 1];
            RecentFiles[0] = filename;
        }
    }
}
