using System.Windows.Forms;
using Xunit;

using Belrevo.Lib.Controls;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void NewStencilOpensAWindowOfTheChosenSize()
		{
			TestProgram.Run(smi =>
			{
				MasterViewControl view = TestProgram.NewStencil(smi, 120, 90);
				Assert.Equal(120, view.Document.Width);
				Assert.Equal(90, view.Document.Height);
				Assert.Same(view.Document, GlobalApplicationSettings.CurrentDocument);
			});
		}
	}
}
