/*
 * Twelve named kinds of drawing command set, LAYER through PATH.
 */
namespace Belrevo.Lib.DataObjects {
	public enum DrawingCommandSetType {
		LAYER,
		IMAGE_IMPORT,
		PEN,
		ERASER,
		FILL,
		TEXT,
		SHAPE,
		DELETE,
		FLIP_MIRROR,
		ROTATE,
		LAYER_PLACEMENT,
		PATH
	}
}
