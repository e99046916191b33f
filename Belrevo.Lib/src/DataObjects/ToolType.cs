namespace Belrevo.Lib.DataObjects 
{
	/// <summary>
	/// ToolType represents the present tool working on a given document
	/// </summary>
	public enum ToolType 
	{
		/// <summary>
		/// The tool currently working on the document.
		/// </summary>
		SELECT,
		PEN,
		ERASER,
		FILL,
		PATH,
		SHAPE,
		TEXT,
		MOVE,
		NONE,
		MODIFY,
		DROPPER,
		PREVIEW
	}  // end enum

} // end namespace
