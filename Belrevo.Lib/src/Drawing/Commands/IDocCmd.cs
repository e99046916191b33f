using Belrevo.Lib.Drawing.Layers;
using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Drawing.Commands
{
	/// <summary>
	/// Command Objects consist of a collection of commands which can be applied
	/// to progressively build an image.
	/// </summary>
	public interface IDocCmd
	{
		//get/set the parent
		AbstractLayer Parent
		{
			// The layer that owns this command.
			get; set;
		} 

		
		//kills the object, frees up memory
		void Kill();

	} // end IDocCmd

} // end namespace
