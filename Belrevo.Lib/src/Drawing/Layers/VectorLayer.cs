#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Security;
using System.Drawing.Drawing2D;

using Belrevo.Lib.DataObjects;
using Belrevo.Lib.Drawing.Commands;
using Belrevo.Lib.Drawing.Materials;
using Belrevo.Lib.Utilities;

#endregion

namespace Belrevo.Lib.Drawing.Layers
{
	/// <summary>
	/// This class creates a vector graphics layer of edit markers with lines connecting them.
	/// </summary>
	public class VectorLayer : AbstractLayer
	{
		// The current path being displayed.
		private GraphicsPath currentPath = null;

		// Info for the current path.
		private Pen pen = null;
		private BelrevoBrush brush = null;

		private bool filled = false;

		#region Constructors

		/// <summary>
		/// Empty image constructor.
		/// </summary>
		public VectorLayer(int width, int height, string name) : base(width, height, name)
		{}

		/// <summary>
		/// Empty image constructor.
		/// </summary>
		public VectorLayer(int width, int height, string name, int order) : base(width, height, name, order)
		{}

		/// <summary>
		/// Empty image constructor.
		/// </summary>
		public VectorLayer(int width, int height, string name, int order, bool visible) : base(width, height, name, order, visible)
		{}

		/// <summary>
		/// Create a VectorLayer from a passed path.  Used in project duplication.
		/// </summary>
		public VectorLayer(int width, int height, string name, int order, bool visible, PointF[] pts, byte[] types, int argb, int lineWidth, bool filled) : base(width, height, name, order, visible)
		{
			// The point and type arrays must be the same length; each type byte pairs with the
			// point at the same index.
			GraphicsPath gp = new GraphicsPath(pts, types);
			PathRenderingCommand cmd = null;

			// The command is given this brush and the brush is disposed right after, so the
			// command is expected to keep its own copy.
			BelrevoBrush brush = new BelrevoBrush(Color.FromArgb(argb));

			// Both branches differ only in the filled flag passed on.
			if (filled)
				cmd = new PathRenderingCommand(gp, lineWidth, brush, true, false, null);
			else
				cmd = new PathRenderingCommand(gp, lineWidth, brush, false, false, null);

			brush.Dispose();

			AddRenderingCommand(cmd);
		}

		/// <summary>
		/// Create a VectorLayer from a passed path.  Used in project duplication.
		/// </summary>
		public VectorLayer(int width, int height, string name, int order, bool visible, 
			PointF[] pts, byte[] types, MaterialItem material, int lineWidth, bool filled) 
			: base(width, height, name, order, visible)
		{
			GraphicsPath gp = new GraphicsPath(pts, types);
			PathRenderingCommand cmd = null;

			// As with the colour constructor, the brush is disposed once the command holds it.
			BelrevoBrush brush = new BelrevoBrush(material);

			cmd = new PathRenderingCommand(gp, lineWidth, brush, filled, false, null);

			brush.Dispose();

			AddRenderingCommand(cmd);
		}

		/// <summary>
		/// Create a vector layer from a submitted canvas.
		/// </summary>
		public VectorLayer(int width, int height, string name, int order, bool visible, Point startingCanvasLocation, Bitmap startingCanvas) 
			: base(width, height, name, order, visible, startingCanvasLocation, startingCanvas)
		{}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		public VectorLayer(VectorLayer copy)
		{
			width = copy.width;
			height = copy.height;

			// A name already containing "Copy of" anywhere is kept as is, so repeated copies do
			// not stack the prefix.
			if (copy.name.IndexOf("Copy of") >= 0)
				name = copy.name;
			else
				name = "Copy of " + copy.name;

			order = 0;
			visible = true;

			// The copy starts with no clip region rather than inheriting the source's.
			currentClipRegion.MakeEmpty();

			// Buffers must exist before the command is added, because adding it renders straight
			// into the local buffer.
			SetupBuffersAndDevices();

			// Path and brush are cloned so the copy can be disposed without affecting the source
			// layer.
			if (copy.filled == true)
				AddRenderingCommand(new PathRenderingCommand((GraphicsPath)copy.currentPath.Clone(), (int)copy.pen.Width, copy.brush.Clone(), true, false, null));
			else
				AddRenderingCommand(new PathRenderingCommand((GraphicsPath)copy.currentPath.Clone(), (int)copy.pen.Width, copy.brush.Clone(), false, false, null));
		}
		
		/// <summary>
		/// Sets up this VectorLayer based on the Path Rendering Command submitted
		/// </summary>
		private void SetupFromCommand(PathRenderingCommand cmd)
		{
			// Path, pen and brush are cloned so this layer owns them and can dispose them
			// independently of the command.
			currentPath = (GraphicsPath)cmd.Path.Clone();
			pen = (Pen)cmd.Pen.Clone();
			brush = cmd.Brush.Clone();

			filled = cmd.Filled;

			Render(cmd);
		}

		#endregion

		#region Methods
		/// <summary>
		/// A layer made empty or from a canvas has no path, pen or brush to dispose.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			if (currentPath != null)
				currentPath.Dispose();
			if (pen != null)
				pen.Dispose();

			if (brush != null)
				brush.Dispose();
		}

		public override string ToXmlSubString(string imageStoreName)
		{
			string s = "";
			// A textured brush is saved by material reference instead of a colour, so the two
			// forms carry different elements.
			if (!brush.IsMaterial)
			{
				// Start the xml string.
				s = "\r\n<Layer layerType='vector'>" +
					"\r\n\t<LayerName>" + SecurityElement.Escape(name) + "</LayerName>" +
					"\r\n\t<Order>" + order.ToString() + "</Order>" +
					"\r\n\t<Visible>" + visible.ToString() + "</Visible>" +
					"\r\n\t<Color>" + pen.Color.ToArgb().ToString() + "</Color>" +
					"\r\n\t<LineWidth>" + pen.Width.ToString() + "</LineWidth>" +
					"\r\n\t<Filled>" + filled.ToString() + "</Filled>" +
					"\r\n\t<Path pointCount='" + currentPath.PointCount + "'>";
            
				// PathPoints and PathTypes each return a new array on every access, so this loop
				// copies both arrays twice per point.
				GraphicsPath gp = currentPath;

				// Iterate over the array.
				for(int i=0; i < gp.PointCount; i++)
				{
					s += "\t\t<PathData>" +
						"\r\n\t\t\t<PointX>" + gp.PathPoints[i].X.ToString() + "</PointX>" +
						"\r\n\t\t\t<PointY>" + gp.PathPoints[i].Y.ToString() + "</PointY>" +
						"\r\n\t\t\t<Type>" + gp.PathTypes[i].ToString() + "</Type>" +
						"\r\n\t\t</PathData>";
				}

				// The colour form ends with an extra newline and tabs that the material form does
				// not write.
				s += "\t</Path>" +
					"\r\n</Layer>" +
					"\r\n\t\t\t";
			}
			else
			{
				// Start the xml string.
				s = "\r\n<Layer layerType='vector'>" +
					"\r\n\t<LayerName>" + SecurityElement.Escape(name) + "</LayerName>" +
					"\r\n\t<Order>" + order.ToString() + "</Order>" +
					"\r\n\t<Visible>" + visible.ToString() + "</Visible>" +
					"\r\n\t<LineWidth>" + pen.Width.ToString() + "</LineWidth>" +
					"\r\n    <MaterialID>" + SecurityElement.Escape(brush.Material.Id) + "</MaterialID>" +
					"\r\n\t<MaterialName>" + SecurityElement.Escape(brush.Material.Name) + "</MaterialName>" +
					"\r\n\t<MaterialStretched>" + brush.Material.Stretched.ToString() + "</MaterialStretched>" +
					"\r\n\t<MaterialRotated>" + brush.Material.Rotated.ToString() + "</MaterialRotated>" +
					"\r\n\t<Filled>" + filled.ToString() + "</Filled>" +
					"\r\n\t<Path pointCount='" + currentPath.PointCount + "'>";
            
				GraphicsPath gp = currentPath;

				// Iterate over the array.
				for(int i=0; i < gp.PointCount; i++)
				{
					s += "\t\t<PathData>" +
						"\r\n\t\t\t<PointX>" + gp.PathPoints[i].X.ToString() + "</PointX>" +
						"\r\n\t\t\t<PointY>" + gp.PathPoints[i].Y.ToString() + "</PointY>" +
						"\r\n\t\t\t<Type>" + gp.PathTypes[i].ToString() + "</Type>" +
						"\r\n\t\t</PathData>";
				}

				s += "\t</Path>" +
					"\r\n</Layer>";
			}

			return s;
		}
		#endregion

		#region Properties

		public PointF[] Markers
		{
			get
			{
				if (currentPath == null)
					return null;
				else
					return currentPath.PathPoints;
			}
		}

		public byte[] Types
		{
			get
			{
				if (currentPath == null)
					return null;
				else
					return currentPath.PathTypes;
			}
		}

		public GraphicsPath CurrentPath
		{
			get { return currentPath; }
		}

		public Pen Pen
		{
			get { return pen; }
		}

		public BelrevoBrush Brush
		{
			get { return brush; }
		}

		public bool Filled
		{
			get { return filled; }
		}
	    
		public bool Closed
		{
			// Reads the type of the last point only; a path with no points would index out of
			// range.
			get { return (currentPath.PathTypes[currentPath.PointCount - 1] & (byte)PathPointType.CloseSubpath) == (byte)PathPointType.CloseSubpath; }
		}
		#endregion

		#region Command Methods
		/// <summary>
		/// Perform a RenderingCommand on this layer.  AddRenderingCommand runs Render() on the command submitted.
		/// </summary>
		public override void AddRenderingCommand(AbstractRenderingCommand cmd)
		{
			// Records the command first, then applies it, so a rebuild replays the same commands
			// in the same order.
			base.AddRenderingCommand(cmd);

			DoRenderingCommand(cmd);
		}

		/// <summary>
		/// Visit the Command subsubmitted based on it's type.
		/// </summary>
		public override void Render(AbstractRenderingCommand cmd)
		{
			if (cmd is PathRenderingCommand)
			{
				// SourceCopy makes the clear replace pixels instead of blending with what was
				// drawn before.
				localBuffer.CompositingMode = CompositingMode.SourceCopy;
				localBuffer.Clear(Color.Transparent);

				PathRenderingCommand vCmd = (PathRenderingCommand)cmd;

				// Fill comes before the outline so the outline stays visible on top of the fill.
				if (vCmd.Filled) 
					localBuffer.FillPath(vCmd.Brush.Brush, vCmd.Path);
                
				localBuffer.DrawPath(vCmd.Pen, vCmd.Path);
                
				// Restores normal blending for anything drawn into the buffer afterwards.
				localBuffer.CompositingMode = CompositingMode.SourceOver;
			}
			else
			{
				// Any other command type redraws the layer's own stored path, pen and brush.
				localBuffer.CompositingMode = CompositingMode.SourceCopy;

				localBuffer.Clear(Color.Transparent);

				if (filled) 
					localBuffer.FillPath(brush.Brush, currentPath);
                
				localBuffer.DrawPath(pen, currentPath);
                
				localBuffer.CompositingMode = CompositingMode.SourceOver;
			}
		}

		/// <summary>
		/// Rebuild the layer from its internal rendering commands.  Used when drawing at a new sized canvas.
		/// </summary>
		public override void RebuildFromCommands(int newWidth, int newHeight)
		{
			// Update the canvas size. The replay starts at the size the first command met, so the
			// size commands among them end at the new size.
			width = commands.Count > 0 ? startSize.Width : newWidth;
			// The buffers are rebuilt at the new size before the commands are replayed into them.
			height = commands.Count > 0 ? startSize.Height : newHeight;

			// Re-make the buffer and graphics device.
			SetupBuffersAndDevices();

			// Clear the previous path.
			if (currentPath != null)
				currentPath.Dispose();
			if (pen != null)
				pen.Dispose();
			if (brush != null)
				brush.Dispose();

			// Fields are nulled so a replayed command sets them up from scratch.
			currentPath = null;
			pen = null;
			brush = null;

			// Loop through and rebuild the path through the commands.
			for (int i = 0; i < commands.Count; i++)
				DoRenderingCommand(commands[i]);
		}

		/// <summary>
		/// Rebuilds at the current size.
		/// </summary>
		public override void RebuildFromCommands()
		{
			RebuildFromCommands(width, height);
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Determine the distance between two given points
		/// </summary>
		public static float CalcLineDistance(PointF pt1, PointF pt2)
		{
			float dx = pt2.X - pt1.X;
			float dy = pt2.Y - pt1.Y;
			return (float)Math.Sqrt( dx*dx + dy*dy );
		}
		
		/// <summary>
		/// Adds one point to the outline. An index equal to the point count appends a closing line;
		/// otherwise the point goes before insertIdx.
		/// </summary>
		private void InsertLine(int insertIdx, PointF insertPt)
		{
			PointF[] newMarkers = new PointF[currentPath.PathPoints.Length + 1];
			byte[] newTypes = new byte[currentPath.PathPoints.Length + 1];

			bool changedIndex = false;

			// If final line add at end to polygon.
			if (insertIdx == currentPath.PathPoints.Length)
			{
				// Copy over the all of the marker and type data to the new arrays.
				for (int i = 0; i < insertIdx; i++)
				{
					newMarkers[i] = currentPath.PathPoints[i];
					newTypes[i] = currentPath.PathTypes[i];
				}

				// Remove the close subpath bit from the previously last marker.
				newTypes[currentPath.PathPoints.Length - 1] = Convert.ToByte(newTypes[currentPath.PathPoints.Length - 1] & ~(int)PathPointType.CloseSubpath);

				// Close the shape by adding the line back to the beginning.
				newTypes[insertIdx] = ((byte)PathPointType.Line | (byte)PathPointType.CloseSubpath);

				// Adjust the insertion point.  No end check needed in most recent version of code.
				newMarkers[insertIdx] = insertPt;
			}
			else
			{
				// Check if we are inserting a line in the middle of a bezier.
				if ((currentPath.PathTypes[insertIdx] & (byte)PathPointType.Bezier3) == (byte)PathPointType.Bezier3)
				{
					// Determine where the insertion point is in relation to the end of the bezier.
					float startDistance = CalcLineDistance(currentPath.PathPoints[insertIdx - 1], insertPt);
					// Assumes a Bezier3 segment runs over three points, insertIdx to insertIdx+2,
					// with insertIdx-1 as its start.
					float endDistance = CalcLineDistance(currentPath.PathPoints[insertIdx + 2], insertPt);

					// Insertion point is close to end of bezier.  Make it the line marker.
					if (endDistance < startDistance)
					{
						// Moving two points on places the new point at the bezier's end point.
						insertIdx += 2;
						changedIndex = true;
					}
				}

				// Copy over the all of the marker and type data to the new arrays before the insertion.
				for (int i = 0; i < insertIdx; i++)
				{
					newMarkers[i] = currentPath.PathPoints[i];
					newTypes[i] = currentPath.PathTypes[i];
				}

				// Check if this conversion was necessary.
				if (changedIndex)
				{
					// Insert a line at the end of a bezier.
					newMarkers[insertIdx] = insertPt;
					// The new point takes over as the bezier's end point, and the old end is kept
					// after it as the start of a straight line.
					newTypes[insertIdx] = (byte)PathPointType.Bezier3;

					// Mark where the old bezier would have ended.  Move along.
					insertIdx++;
					// The old end point sits at insertIdx-1 in the source arrays.
					newMarkers[insertIdx] = currentPath.PathPoints[insertIdx - 1];

					// Make sure the previous point was not the end of the polygon.  If so we need to close it.
					if ((currentPath.PathTypes[insertIdx - 1] & (byte)PathPointType.CloseSubpath) == (byte)PathPointType.CloseSubpath)
						newTypes[insertIdx] = ((byte)PathPointType.Line | (byte)PathPointType.CloseSubpath);
					else
						newTypes[insertIdx] = (byte)PathPointType.Line;
				}
				else
				{
					// Insert a line at the end of a bezier.
					newMarkers[insertIdx] = insertPt;
					newTypes[insertIdx] = (byte)PathPointType.Line;
				}


				// Copy over the post line insertion data.
				for (int i = insertIdx; i < currentPath.PathPoints.Length; i++)
				{
					newMarkers[i + 1] = currentPath.PathPoints[i];
					newTypes[i + 1] = currentPath.PathTypes[i];
				}
			}

			// Create the GraphicsPath to replace current path with.
			GraphicsPath newPath = new GraphicsPath(newMarkers, newTypes);

			currentPath.Dispose();
			currentPath = null;

			currentPath = newPath; // Replace the path with the path.
		}

		/// <summary>
		/// Replaces the three bezier points starting at insertIdx with one line to the bezier's end
		/// point, so the path gets two points shorter.
		/// </summary>
		private void ConvertToLine(int insertIdx, PointF insertPt)
		{
			if (insertIdx < currentPath.PathTypes.Length)
			{
				// Prepare for path copying.
				PointF[] newMarkers = new PointF[currentPath.PathPoints.Length - 2];
				byte[] newTypes = new byte[currentPath.PathPoints.Length - 2];

				// Perform basic check.
				if ((currentPath.PathTypes[insertIdx] & (byte)PathPointType.Bezier3) != (byte)PathPointType.Bezier3)
					return;

				// Copy over the all of the marker and type data to the new arrays before the insertion.
				for (int i = 0; i < insertIdx; i++)
				{
					newMarkers[i] = currentPath.PathPoints[i];
					newTypes[i] = currentPath.PathTypes[i];
				}

				// Insert a line at the end of a bezier.
				newMarkers[insertIdx] = currentPath.PathPoints[insertIdx + 2];
				// Keeps the close flag of the old end point so a closed figure stays closed.
				newTypes[insertIdx] = (byte)( (byte)PathPointType.Line | ((byte)PathPointType.CloseSubpath & currentPath.PathTypes[insertIdx+2]));

				// Copy over the post line insertion data.
				for (int i = insertIdx + 1; i < newMarkers.Length; i++)
				{
					// Source indices run two ahead because two control points were dropped.
					newMarkers[i] = currentPath.PathPoints[i + 2];
					newTypes[i] = currentPath.PathTypes[i + 2];
				}

				// Create the GraphicsPath to replace current path with.
				GraphicsPath newPath = new GraphicsPath(newMarkers, newTypes);

				// Clean Graphic Datas.
				currentPath.Dispose();

				currentPath = newPath; // Replace the path with the path.
			}
		}

		/// <summary>
		/// Applies a command to the path, pen, brush and fill of this layer, then draws the layer
		/// again. A command that does not change the shape only redraws it.
		/// </summary>
		private void DoRenderingCommand(AbstractRenderingCommand cmd)
		{
			if (cmd is PathRenderingCommand)
			{
				SetupFromCommand((PathRenderingCommand)cmd);
				return;
			}

			if (cmd is ModifyVectorRenderingCommand)
			{
				ModifyVectorRenderingCommand mCmd = (ModifyVectorRenderingCommand)cmd;
				if (mCmd.Action == ModifyVectorRenderingCommand.INSERT_LINE) InsertLine(mCmd.Index, mCmd.Point);
				else if (mCmd.Action == ModifyVectorRenderingCommand.INSERT_CURVE) InsertCurve(mCmd.Index, mCmd.Point);
				else if (mCmd.Action == ModifyVectorRenderingCommand.CONVERT_TO_LINE) ConvertToLine(mCmd.Index, mCmd.Point);
				else if (mCmd.Action == ModifyVectorRenderingCommand.CONVERT_TO_CURVE) ConvertToCurve(mCmd.Index);
				else if (mCmd.Action == ModifyVectorRenderingCommand.DELETE_POINT) DeletePoint(mCmd.Point);
				else ReplacePath(mCmd.Path.PathPoints, mCmd.Path.PathTypes);
			}
			else if (cmd is MatrixVectorCommand)
				currentPath.Transform(((MatrixVectorCommand)cmd).Matrix);
			else if (cmd is VectorAttributesCommand)
			{
				VectorAttributesCommand aCmd = (VectorAttributesCommand)cmd;
				if (aCmd.LineWidth > 0) pen.Width = aCmd.LineWidth;
				if (aCmd.Brush != null) SetBrush(aCmd.Brush);
				filled = aCmd.Filled;
				SetClosed(aCmd.Closed);
			}
			else if (cmd is FillVectorRenderingCommand)
			{
				SetBrush(((FillVectorRenderingCommand)cmd).Brush);
				filled = true;
			}
			else if (cmd is FlipMirrorRasterRenderingCommand)
				TransformPath(FlipMirrorMatrix((FlipMirrorRasterRenderingCommand)cmd));
			else if (cmd is ChangeCanvasSizeCommand)
			{
				ChangeCanvasSizeCommand sCmd = (ChangeCanvasSizeCommand)cmd;
				Matrix m = new Matrix();
				m.Translate(sCmd.Offset.X, sCmd.Offset.Y);
				TransformPath(m);
				Resize(sCmd.NewWidth, sCmd.NewHeight);
			}
			else if (cmd is ResizeCanvasCommand)
			{
				ResizeCanvasCommand sCmd = (ResizeCanvasCommand)cmd;
				Matrix m = new Matrix();
				m.Scale((float)sCmd.NewWidth / width, (float)sCmd.NewHeight / height);
				TransformPath(m);
				Resize(sCmd.NewWidth, sCmd.NewHeight);
			}
			else if (cmd is ResizeLayerCommand)
			{
				// Scaled about the canvas centre, as a raster layer scales its content.
				ResizeLayerCommand sCmd = (ResizeLayerCommand)cmd;
				Matrix m = new Matrix();
				m.Translate(width / 2f, height / 2f);
				m.Scale((float)sCmd.NewWidth / width, (float)sCmd.NewHeight / height);
				m.Translate(-width / 2f, -height / 2f);
				TransformPath(m);
			}

			Render(cmd);
		}

		/// <summary>
		/// Flip and mirror turn the shape over about the middle of the command's region, or of the
		/// shape itself when the command has none; rotation turns it about the canvas centre.
		/// </summary>
		private Matrix FlipMirrorMatrix(FlipMirrorRasterRenderingCommand cmd)
		{
			Matrix m = new Matrix();
			if (cmd.ModifyActionType == ModifyActionType.ROTATE)
			{
				m.RotateAt((float)cmd.Degrees, new PointF(width / 2, height / 2));
				return m;
			}

			Region r = cmd.GenerateClip();
			RectangleF bounds = (r == null) ? currentPath.GetBounds() : r.GetBounds(localBuffer);
			if (r != null) r.Dispose();

			PointF centre = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
			m.Translate(centre.X, centre.Y);
			if (cmd.ModifyActionType == ModifyActionType.FLIP) m.Scale(1, -1);
			else m.Scale(-1, 1);
			m.Translate(-centre.X, -centre.Y);
			return m;
		}

		private void TransformPath(Matrix m)
		{
			currentPath.Transform(m);
			m.Dispose();
		}

		/// <summary>
		/// Gives the layer a canvas of a new size.
		/// </summary>
		private void Resize(int newWidth, int newHeight)
		{
			width = newWidth;
			height = newHeight;
			SetupBuffersAndDevices();
		}

		/// <summary>
		/// The pen takes the brush's colour, or its texture, at the pen's width.
		/// </summary>
		private void SetBrush(BelrevoBrush newBrush)
		{
			float lineWidth = pen.Width;
			brush.Dispose();
			brush = newBrush.Clone();
			pen.Dispose();
			pen = PathRenderingCommand.MakePen(brush, lineWidth);
		}

		/// <summary>
		/// Sets or clears the close flag of the last point.
		/// </summary>
		private void SetClosed(bool closed)
		{
			byte[] types = currentPath.PathTypes;
			int last = types.Length - 1;
			if (closed) types[last] = (byte)(types[last] | (byte)PathPointType.CloseSubpath);
			else types[last] = (byte)(types[last] & ~(byte)PathPointType.CloseSubpath);
			ReplacePath(currentPath.PathPoints, types);
		}

		private static bool IsCurve(byte type)
		{
			return (type & (byte)PathPointType.PathTypeMask) == (byte)PathPointType.Bezier3;
		}

		private void ReplacePath(PointF[] points, byte[] types)
		{
			currentPath.Dispose();
			currentPath = new GraphicsPath(points, types);
		}

		/// <summary>
		/// The two control points of a curve that starts as the straight line from p1 to p2, a
		/// third and two thirds along it.
		/// </summary>
		private static PointF[] StraightCurve(PointF p1, PointF p2)
		{
			return new PointF[] {
				new PointF(p1.X + (p2.X - p1.X) / 3, p1.Y + (p2.Y - p1.Y) / 3),
				new PointF(p1.X + 2 * (p2.X - p1.X) / 3, p1.Y + 2 * (p2.Y - p1.Y) / 3) };
		}

		/// <summary>
		/// Adds a curve to insertPt before insertIdx, so the segment there runs from the point
		/// before it to insertPt and goes on as it was. An index equal to the point count adds it
		/// after the last point and closes the shape from there.
		/// </summary>
		private void InsertCurve(int insertIdx, PointF insertPt)
		{
			List<PointF> points = new List<PointF>(currentPath.PathPoints);
			List<byte> types = new List<byte>(currentPath.PathTypes);
			byte endType = (byte)PathPointType.Bezier3;
			if (insertIdx >= points.Count)
			{
				insertIdx = points.Count;
				types[insertIdx - 1] = (byte)(types[insertIdx - 1] & ~(byte)PathPointType.CloseSubpath);
				endType |= (byte)PathPointType.CloseSubpath;
			}

			PointF[] control = StraightCurve(points[insertIdx - 1], insertPt);
			points.InsertRange(insertIdx, new PointF[] { control[0], control[1], insertPt });
			types.InsertRange(insertIdx, new byte[] { (byte)PathPointType.Bezier3, (byte)PathPointType.Bezier3, endType });
			ReplacePath(points.ToArray(), types.ToArray());
		}

		/// <summary>
		/// Makes the line that ends at insertIdx a curve, still straight until its control points
		/// are moved. The closing line of a closed shape (an index equal to the point count)
		/// becomes a curve back to the first point.
		/// </summary>
		private void ConvertToCurve(int insertIdx)
		{
			List<PointF> points = new List<PointF>(currentPath.PathPoints);
			List<byte> types = new List<byte>(currentPath.PathTypes);
			if (insertIdx >= points.Count)
			{
				int last = points.Count - 1;
				types[last] = (byte)(types[last] & ~(byte)PathPointType.CloseSubpath);
				PointF[] closing = StraightCurve(points[last], points[0]);
				points.AddRange(new PointF[] { closing[0], closing[1], points[0] });
				types.AddRange(new byte[] { (byte)PathPointType.Bezier3, (byte)PathPointType.Bezier3, (byte)PathPointType.Bezier3 | (byte)PathPointType.CloseSubpath });
			}
			else
			{
				if ((types[insertIdx] & (byte)PathPointType.PathTypeMask) != (byte)PathPointType.Line)
					return;
				PointF[] control = StraightCurve(points[insertIdx - 1], points[insertIdx]);
				types[insertIdx] = (byte)((byte)PathPointType.Bezier3 | (types[insertIdx] & (byte)PathPointType.CloseSubpath));
				points.InsertRange(insertIdx, control);
				types.InsertRange(insertIdx, new byte[] { (byte)PathPointType.Bezier3, (byte)PathPointType.Bezier3 });
			}
			ReplacePath(points.ToArray(), types.ToArray());
		}

		/// <summary>
		/// Removes the point whose marker (a 6 x 6 square on it) holds pt. A point of a curve takes
		/// its whole curve with it. The close flag moves to the new last point, and a removed first
		/// point makes the next one the start.
		/// </summary>
		private void DeletePoint(PointF pt)
		{
			List<PointF> points = new List<PointF>(currentPath.PathPoints);
			List<byte> types = new List<byte>(currentPath.PathTypes);

			int idx = -1;
			for (int i = 0; i < points.Count && idx < 0; i++)
				if (new RectangleF((int)points[i].X - 3, (int)points[i].Y - 3, 6, 6).Contains(pt)) idx = i;
			if (idx < 0) return;

			// Curves follow the start point in threes; the start point takes the control points
			// of a curve after it along.
			int first = 0;
			int count = ((types.Count > 1) && IsCurve(types[1])) ? 3 : 1;
			for (int i = 1; i < types.Count && first == 0 && idx > 0; i += IsCurve(types[i]) ? 3 : 1)
			{
				if (idx >= i && idx < i + (IsCurve(types[i]) ? 3 : 1))
				{
					first = i;
					count = IsCurve(types[i]) ? 3 : 1;
				}
			}

			byte closeFlag = (byte)(types[types.Count - 1] & (byte)PathPointType.CloseSubpath);
			points.RemoveRange(first, count);
			types.RemoveRange(first, count);
			if (points.Count == 0) return;

			types[0] = (byte)PathPointType.Start;
			types[types.Count - 1] = (byte)(types[types.Count - 1] | closeFlag);
			ReplacePath(points.ToArray(), types.ToArray());
		}
		#endregion
	}
}
