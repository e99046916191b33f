/*
 * Seven shape kinds from LINE to ELLIPSE, including rounded variants.
 */
namespace Belrevo.Lib.DataObjects {
	public enum DrawingShapeType {
		LINE,
		SQUARE,
		ROUNDED_SQUARE,
		RECTANGLE,
		ROUNDED_RECTANGLE,
		CIRCLE,
		ELLIPSE
	} // end enum
}
