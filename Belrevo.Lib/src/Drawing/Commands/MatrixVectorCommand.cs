using System.Drawing;
using System.Drawing.Drawing2D;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Transforms a vector layer's path by a matrix, as dragging a size handle scales it. The
	/// command owns the matrix.
	/// </summary>
	public class MatrixVectorCommand : AbstractRenderingCommand
	{
		private Matrix matrix;

		public MatrixVectorCommand(Matrix matrix)
		{
			this.matrix = matrix;
		}

		public override void Dispose()
		{
			matrix.Dispose();
		}

		public Matrix Matrix
		{
			get { return matrix; }
		}

		public override bool HasClipRegion => false;
		public override bool IsExclusionClip => false;

		public override Region GenerateClip()
		{
			return null;
		}
	}
}
