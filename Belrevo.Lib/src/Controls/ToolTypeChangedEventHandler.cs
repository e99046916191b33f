/*
 * Delegate signature for events carrying a sender and a ToolType.
 */
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Controls 
{
	public delegate void ToolTypeChangedEventHandler(object sender, ToolType tool);

} // end namespace
