using System.Collections;

using Belrevo.Lib.Drawing.Commands;

namespace Belrevo.Lib.DataObjects
{
	/// <summary>
	/// A document's undo history, newest command on top.
	/// </summary>
	public class HistoryStack
	{
		private Stack commands = new Stack();

		public int Count
		{
			get { return commands.Count; }
		}

		public void Add(IDocCmd cmd)
		{
			commands.Push(cmd);
		}

		public IDocCmd Pop()
		{
			return (IDocCmd)commands.Pop();
		}
	}
}
