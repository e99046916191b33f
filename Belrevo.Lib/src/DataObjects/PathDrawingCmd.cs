/*
 * Ten path operations: building, splitting, curving, filling and transforming paths.
 */
namespace Belrevo.Lib.DataObjects {
	public enum PathDrawingCmd {
		CREATE,
		ADD_LINE,
		ADD_CIRCLE,
		CLOSE_PATH,
		SPLIT_LINE,
		LINE_TO_CURVE,
		FILL_PATH,
		FLIP,
		MIRROR,
		ROTATE
	}
}
