namespace Belrevo.Lib.DataObjects
{
	/// <summary>
	/// selcts the type of modify action to perform
	/// </summary>
	public enum ModifyActionType
	{
		/// <summary>
		/// The modify action applied to a layer.
		/// </summary>
		FLIP,
		MIRROR,
		ROTATE
	} // end enum
}
