/*
 * Selection outlines, from fixed shapes to freehand and automatic modes.
 */
namespace Belrevo.Lib.DataObjects
{
	public enum SelectShapeType
	{
		SQUARE,
		RECTANGLE,
		CIRCLE,
		ELLIPSE,
		FREEHAND,
		AUTOMATIC
	}
}
