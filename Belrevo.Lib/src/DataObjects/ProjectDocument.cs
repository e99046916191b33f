using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security;
using System.Xml;

using Belrevo.Lib.Controls;
using Belrevo.Lib.Drawing;
using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.Drawing.Print;

namespace Belrevo.Lib.DataObjects
{
	/// <summary>
	/// An open stencil: its size and unit, its layers from the bottom up, the undo history, the
	/// materials it uses and its print settings.
	/// </summary>
	public class ProjectDocument
	{
		/// <summary>
		/// UpdateColorMaterialMap stops collecting colours at this many, so an imported photograph
		/// does not give a row for each of its colours.
		/// </summary>
		private const int MaxMapColors = 64;

		private string projectName;
		private int width;
		private int height;
		private ProjectMeasurementUnitType measurementUnit;
		private string saveFileName = "";
		private bool dirty;
		private MasterViewControl parentControl;

		private LayerCollection layers = new LayerCollection();
		private HistoryStack history = new HistoryStack();
		private MaterialLibrary materialLibrary = new MaterialLibrary();
		private MaterialItem bgMaterialBrush;
		private ColorMaterialMapCollection materialColorMap = new ColorMaterialMapCollection();
		private PrintData printData;

		#region Constructors
		/// <summary>
		/// A new stencil with one empty layer.
		/// </summary>
		public ProjectDocument(string projectName, int width, int height, ProjectMeasurementUnitType unit)
		{
			this.projectName = projectName;
			this.width = width;
			this.height = height;
			this.measurementUnit = unit;

			layers.Add(new RasterLayer(width, height, "Layer " + GetLayerNumber()));
			printData = new PrintData(this);
		}

		/// <summary>
		/// A stencil read from the XML that ToXmlString writes. images holds each raster layer's
		/// picture under its ImageStoreName, vectorImages each vector material's picture under
		/// its Id plus ".png".
		/// </summary>
		public ProjectDocument(string xml, Hashtable images, Hashtable vectorImages, string fileName)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml(xml);
			XmlElement root = xmlDoc["ProjectDocument"];

			projectName = root["ProjectName"].InnerText;
			width = int.Parse(root["Width"].InnerText);
			height = int.Parse(root["Height"].InnerText);
			measurementUnit = (ProjectMeasurementUnitType)int.Parse(root["MeasurementUnit"].InnerText);
			saveFileName = fileName;

			foreach(XmlElement layerXml in root["Layers"].GetElementsByTagName("Layer"))
			{
				string name = layerXml["LayerName"].InnerText;
				int order = int.Parse(layerXml["Order"].InnerText);
				bool visible = bool.Parse(layerXml["Visible"].InnerText);

				if(layerXml.GetAttribute("layerType") == "raster")
				{
					Bitmap img = (Bitmap)images[layerXml["ImageStoreName"].InnerText];
					layers.Add(new RasterLayer(width, height, name, order, visible, new Point(0, 0), img));
					continue;
				}

				XmlNodeList pathData = layerXml["Path"].GetElementsByTagName("PathData");
				PointF[] pts = new PointF[pathData.Count];
				byte[] types = new byte[pathData.Count];
				for(int i = 0; i < pathData.Count; i++)
				{
					pts[i] = new PointF(float.Parse(pathData[i]["PointX"].InnerText), float.Parse(pathData[i]["PointY"].InnerText));
					types[i] = byte.Parse(pathData[i]["Type"].InnerText);
				}
				int lineWidth = (int)float.Parse(layerXml["LineWidth"].InnerText);
				bool filled = bool.Parse(layerXml["Filled"].InnerText);

				if(layerXml["MaterialID"] == null)
				{
					int argb = int.Parse(layerXml["Color"].InnerText);
					layers.Add(new VectorLayer(width, height, name, order, visible, pts, types, argb, lineWidth, filled));
				}
				else
				{
					string id = layerXml["MaterialID"].InnerText;
					if(!materialLibrary.Contains(id))
						materialLibrary.Add(new MaterialItem(layerXml["MaterialName"].InnerText, (Bitmap)vectorImages[id + ".png"],
							bool.Parse(layerXml["MaterialRotated"].InnerText), bool.Parse(layerXml["MaterialStretched"].InnerText)));
					layers.Add(new VectorLayer(width, height, name, order, visible, pts, types, materialLibrary[id], lineWidth, filled));
				}
			}
			printData = new PrintData(this);
		}
		#endregion

		#region Properties
		public int Width
		{
			get { return width; }
			set { width = value; }
		}

		public int Height
		{
			get { return height; }
			set { height = value; }
		}

		public string ProjectName
		{
			get { return projectName; }
		}

		/// <summary>
		/// The size as the status bar shows it, in the document's unit, e.g. "640 x 480 pixels".
		/// </summary>
		public string SizeString
		{
			get { return MetricConverter.ConvertValue(width, ProjectMeasurementUnitType.PIXELS, measurementUnit).ToString("#0.####") + " x " + MetricConverter.GetSizeString(height, measurementUnit); }
		}

		public string SaveFileName
		{
			get { return saveFileName; }
			set { saveFileName = value; }
		}

		public bool Dirty
		{
			set { dirty = value; }
		}

		public ProjectMeasurementUnitType MeasurementUnit
		{
			get { return measurementUnit; }
		}

		/// <summary>
		/// The view that shows this document.
		/// </summary>
		public MasterViewControl ParentControl
		{
			set { parentControl = value; }
		}

		public LayerCollection Layers
		{
			get { return layers; }
		}

		public HistoryStack History
		{
			get { return history; }
		}

		public MaterialLibrary MaterialLibrary
		{
			get { return materialLibrary; }
		}

		/// <summary>
		/// The material behind the canvas, or null for none.
		/// </summary>
		public MaterialItem BgMaterialBrush
		{
			get { return bgMaterialBrush; }
		}

		public ColorMaterialMapCollection MaterialColorMap
		{
			get { return materialColorMap; }
		}

		public PrintData PrintData
		{
			get { return printData; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// One more than the highest number among the layers named "Layer N".
		/// </summary>
		public int GetLayerNumber()
		{
			int highest = 0;
			for(int i = 0; i < layers.Count; i++)
			{
				int n;
				if(layers[i].Name.StartsWith("Layer ") && int.TryParse(layers[i].Name.Substring("Layer ".Length), out n))
					highest = Math.Max(highest, n);
			}
			return highest + 1;
		}

		public void RemoveLayer(AbstractLayer layer)
		{
			layers.Remove(layer);
		}

		public void RefreshBgMaterial(MaterialItem material)
		{
			bgMaterialBrush = material;
		}

		/// <summary>
		/// Makes the colour map list the opaque colours the visible layers use, keeping the
		/// material of every colour that is still there.
		/// </summary>
		public void UpdateColorMaterialMap()
		{
			ArrayList oldItems = new ArrayList(materialColorMap);
			materialColorMap.Clear();

			foreach(int argb in UsedColors())
			{
				ColorMaterialMapItem item = null;
				foreach(ColorMaterialMapItem oldItem in oldItems)
					if(oldItem.Color.ToArgb() == argb) item = oldItem;
				materialColorMap.Add(item != null ? item : new ColorMaterialMapItem(Color.FromArgb(argb)));
			}
		}

		/// <summary>
		/// The stencil over a background material (white for null), with every colour shown in
		/// the material the colour map gives it.
		/// </summary>
		public Bitmap BuildMergedImage(MaterialItem bgMaterial)
		{
			Bitmap merged = NewBackground(bgMaterial);
			for(int i = 0; i < layers.Count; i++)
				if(layers[i].Visible) DrawMapped(merged, layers[i]);
			return merged;
		}

		/// <summary>
		/// The stencil as a cut sheet: sheetColor everywhere, and cutColor wherever a visible
		/// layer has a pixel that is not fully transparent.
		/// </summary>
		public Bitmap BuildMergedImage(Color sheetColor, Color cutColor)
		{
			Bitmap merged = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(merged);
			g.Clear(sheetColor);
			for(int i = 0; i < layers.Count; i++)
			{
				if(!layers[i].Visible) continue;
				Bitmap cut = (Bitmap)layers[i].Canvas.Clone();
				BitmapFiller.SetFgColor(cut, cutColor);
				g.DrawImage(cut, 0, 0, width, height);
				cut.Dispose();
			}
			g.Dispose();
			return merged;
		}

		/// <summary>
		/// The merged stencil for printing, over the background material chosen for the preview
		/// when printBgMaterial is set.
		/// </summary>
		public Bitmap BuildMergedImage(bool printBgMaterial)
		{
			return BuildMergedImage(printBgMaterial ? GlobalApplicationSettings.BgPreviewMat : null);
		}

		/// <summary>
		/// One printable picture per visible layer, each like the merged one but with that layer
		/// alone.
		/// </summary>
		public Bitmap[] BuildImageArray(bool printBgMaterial)
		{
			ArrayList images = new ArrayList();
			for(int i = 0; i < layers.Count; i++)
			{
				if(!layers[i].Visible) continue;
				Bitmap image = NewBackground(printBgMaterial ? GlobalApplicationSettings.BgPreviewMat : null);
				DrawMapped(image, layers[i]);
				images.Add(image);
			}
			return (Bitmap[])images.ToArray(typeof(Bitmap));
		}

		/// <summary>
		/// Saves the document as project XML; each raster layer names its picture img0.png,
		/// img1.png and so on, counting raster layers only, as SavePDO stores them.
		/// </summary>
		public string ToXmlString()
		{
			string s = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>" +
				"\r\n<ProjectDocument>" +
				"\r\n\t<ProjectName>" + SecurityElement.Escape(projectName) + "</ProjectName>" +
				"\r\n\t<Width>" + width.ToString() + "</Width>" +
				"\r\n\t<Height>" + height.ToString() + "</Height>" +
				"\r\n\t<MeasurementUnit>" + ((int)measurementUnit).ToString() + "</MeasurementUnit>" +
				"\r\n\t<Layers>";

			int j = 0;
			for(int i = 0; i < layers.Count; i++)
			{
				if(layers[i] is RasterLayer)
				{
					s += layers[i].ToXmlSubString("img" + j.ToString() + ".png");
					j++;
				}
				else
					s += layers[i].ToXmlSubString("");
			}

			s += "</Layers>" +
				"\r\n</ProjectDocument>\r\n";
			return s;
		}

		public void Dispose()
		{
			for(int i = 0; i < layers.Count; i++)
				layers[i].Dispose();
		}
		#endregion

		#region Private Methods
		private Bitmap NewBackground(MaterialItem bgMaterial)
		{
			Bitmap b = new Bitmap(width, height, PixelFormat.Format32bppArgb);
			Graphics g = Graphics.FromImage(b);
			if(bgMaterial == null)
				g.Clear(Color.White);
			else
			{
				TextureBrush brush = new TextureBrush(bgMaterial.Img, WrapMode.Tile);
				g.FillRectangle(brush, 0, 0, width, height);
				brush.Dispose();
			}
			g.Dispose();
			return b;
		}

		/// <summary>
		/// Draws the layer onto the image in the materials the colour map gives its colours.
		/// </summary>
		private void DrawMapped(Bitmap image, AbstractLayer layer)
		{
			Bitmap mapped = MapColors(layer.Canvas);
			Graphics g = Graphics.FromImage(image);
			g.DrawImage(mapped, 0, 0, width, height);
			g.Dispose();
			mapped.Dispose();
		}

		/// <summary>
		/// The opaque colours of the visible layers, as ARGB values, at most MaxMapColors of them.
		/// </summary>
		private List<int> UsedColors()
		{
			List<int> colors = new List<int>();
			for(int i = 0; i < layers.Count && colors.Count < MaxMapColors; i++)
			{
				if(!layers[i].Visible) continue;
				foreach(int argb in ReadPixels(layers[i].Canvas))
				{
					if((argb >> 24 & 0xFF) != 0xFF || colors.Contains(argb)) continue;
					colors.Add(argb);
					if(colors.Count == MaxMapColors) break;
				}
			}
			return colors;
		}

		/// <summary>
		/// A copy of a layer canvas in which each pixel that is not fully transparent takes the
		/// material the colour map gives its colour; pixels without one keep their colour.
		/// </summary>
		private Bitmap MapColors(Bitmap canvas)
		{
			int[] pixels = ReadPixels(canvas);
			List<MaterialItem> locked = new List<MaterialItem>();
			Dictionary<int, MaterialItem> materials = new Dictionary<int, MaterialItem>();

			for(int i = 0; i < pixels.Length; i++)
			{
				if(pixels[i] >> 24 == 0) continue;
				MaterialItem material;
				if(!materials.TryGetValue(pixels[i], out material))
				{
					material = materialColorMap.GetMaterial(Color.FromArgb(pixels[i]));
					materials[pixels[i]] = material;
					if(material != null && !locked.Contains(material))
					{
						material.Lock();
						locked.Add(material);
					}
				}
				if(material != null) pixels[i] = material.GetPixelBGRA(i % canvas.Width, i / canvas.Width);
			}

			foreach(MaterialItem material in locked)
				material.Unlock();

			Bitmap mapped = new Bitmap(canvas.Width, canvas.Height, PixelFormat.Format32bppArgb);
			BitmapData data = mapped.LockBits(new Rectangle(0, 0, mapped.Width, mapped.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
			for(int y = 0; y < mapped.Height; y++)
				Marshal.Copy(pixels, y * mapped.Width, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), mapped.Width);
			mapped.UnlockBits(data);
			return mapped;
		}

		private static int[] ReadPixels(Bitmap canvas)
		{
			int[] pixels = new int[canvas.Width * canvas.Height];
			BitmapData data = canvas.LockBits(new Rectangle(0, 0, canvas.Width, canvas.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
			for(int y = 0; y < canvas.Height; y++)
				Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * canvas.Width, canvas.Width);
			canvas.UnlockBits(data);
			return pixels;
		}
		#endregion
	}
}
