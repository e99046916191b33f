namespace Belrevo.Lib.DataObjects 
{
	/// <summary>
	/// DoucumentObjectType identifies a the current
	/// active DOcument object.  Raster, Vector, Text are the
	/// three major types.
	/// </summary>
	public enum DoucumentObjectType 
	{
		/// <summary>
		/// The three major kinds of document object.
		/// </summary>
		RASTER,
		VECTOR,
		TEXT
	}  // end enum 

} // end namespace
