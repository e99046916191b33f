using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// A change to the points of a vector layer's path: one of the four actions of the modify
	/// menu on a segment, deleting the point at a position, or replacing the path by an edited
	/// copy. The vector layer carries it out.
	/// </summary>
	public class ModifyVectorRenderingCommand : AbstractRenderingCommand
	{
		// The menu actions, in the order of the modify menu.
		public const int INSERT_LINE = 0;
		public const int INSERT_CURVE = 1;
		public const int CONVERT_TO_LINE = 2;
		public const int CONVERT_TO_CURVE = 3;
		public const int DELETE_POINT = 4;
		public const int REPLACE_PATH = 5;

		private int action;
		private int index;
		private PointF point;
		private GraphicsPath path;

		/// <summary>
		/// A menu action on the segment that index belongs to, at point.
		/// </summary>
		public ModifyVectorRenderingCommand(int index, PointF point, int action)
		{
			this.index = index;
			this.point = point;
			this.action = action;
		}

		/// <summary>
		/// Deletes the point whose marker contains point.
		/// </summary>
		public ModifyVectorRenderingCommand(PointF point)
		{
			this.point = point;
			this.action = DELETE_POINT;
		}

		/// <summary>
		/// Replaces the layer's path by a copy of path.
		/// </summary>
		public ModifyVectorRenderingCommand(GraphicsPath path)
		{
			this.path = (GraphicsPath)path.Clone();
			this.action = REPLACE_PATH;
		}

		public override void Dispose()
		{
			if(path != null) path.Dispose();
		}

		public int Action
		{
			get { return action; }
		}

		public int Index
		{
			get { return index; }
		}

		public PointF Point
		{
			get { return point; }
		}

		public GraphicsPath Path
		{
			get { return path; }
		}

		public override bool HasClipRegion => false;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return null;
		}
	}
}
