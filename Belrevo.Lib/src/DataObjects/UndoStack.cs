/*
 * Keeps the three most recent bitmaps in a ring buffer for undo, plus an original held apart. Push
 * takes ownership and disposes whatever the wrapped-onto slot held; Pop hands the head bitmap to
 * the caller and steps back.
 */
using System.Drawing;

namespace Belrevo.Lib.DataObjects
{
	public class UndoStack
	{
		private Bitmap  original   = null;

		private Bitmap [] stack    = new Bitmap[3];
		private int     headIdx    = -1;


		public UndoStack()
		{
		}

		public Bitmap Original
		{
			get { return this.original; }
			set { this.original = value; }
		}

		public void Clear()
		{
			this.headIdx = -1;
			for (int i=0; i< stack.Length; i++)
			{
				if (stack[i] != null)
					stack[i].Dispose();
				
				stack[i] = null;
			}

			if (original != null)
			{
				original.Dispose();
				original = null;
			}
		}

		public void Push(Bitmap bm)
		{
			this.headIdx++;
			if (this.headIdx > (stack.Length-1))
				this.headIdx = 0;

			if (stack[headIdx] != null)
				stack[headIdx].Dispose();

			stack[headIdx] = bm;
		}

		/// <summary>
		/// After pushes A, B, C, D (A disposed), pops return D, C, B, then null.
		/// </summary>
		public Bitmap Pop()
		{
			if (this.headIdx < 0)
				return null;

			Bitmap retVal = stack[headIdx];
			if (retVal == null)
				return null;

			stack[headIdx] = null;
			if (headIdx == 0)
				this.headIdx = stack.Length - 1;
			else
				this.headIdx--;
			return retVal;
		}
	}
}
