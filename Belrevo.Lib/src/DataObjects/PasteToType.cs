namespace Belrevo.Lib.DataObjects
{
	/// <summary>
	/// Where MasterViewControl.PasteAs puts the clipboard image.
	/// </summary>
	public class PasteToType
	{
		/// <summary>
		/// Floats under the mouse until a click places it on the current layer.
		/// </summary>
		public const int Selection = 0;

		/// <summary>
		/// Goes into a new layer, centred.
		/// </summary>
		public const int NewLayer = 1;

		private PasteToType()
		{
		}
	}
}
