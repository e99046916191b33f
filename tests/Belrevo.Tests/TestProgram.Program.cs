using System;
using System.Reflection;
using System.Windows.Forms;

using Belrevo.UI;

namespace Belrevo.Tests
{
	public static partial class TestProgram
	{
		private static readonly Type messageBoxForm = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic);

		/// <summary>
		/// Runs action and returns the text of the message box it shows (pressing its OK), or null
		/// when it shows none.
		/// </summary>
		public static string MessageOf(Action action)
		{
			string text = null;
			answers[messageBoxForm] = new Action<Form>(f =>
			{
				text = (string)Field(f, "msgbox_text");
				f.DialogResult = DialogResult.OK;
			});
			action();
			answers.Remove(messageBoxForm);
			return text;
		}

		/// <summary>
		/// Window > Close All.
		/// </summary>
		public static void CloseAll(SMI smi)
		{
			Click(smi, "closeAllMenuItem");
			Application.DoEvents();
		}

		/// <summary>
		/// Shows the Launch Pad as the program does on its first paint, and answers it with choose.
		/// </summary>
		public static void LaunchPad(SMI smi, Action<LaunchPad> choose)
		{
			Answer<LaunchPad>(choose);
			typeof(SMI).GetField("showStartup", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(smi, true);
			Call(smi, "SMI_Paint", smi, null);
			Application.DoEvents();
		}
	}
}
