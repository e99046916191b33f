namespace Belrevo.Lib.DataObjects 
{
	/// <summary>
	/// Applicaiton state is used to determine what type of
	/// document is presently being worked on.
	/// </summary>
	public enum ApplicationState 
	{
		/// <summary>
		/// NONE means no project is open.
		/// </summary>
		NONE,
		PROJECT
	}  // end enum

} // end namespace
