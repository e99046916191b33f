namespace Belrevo.Lib.DataObjects {
	/// <summary>
	/// Says which kind of layer placement or canvas change a command stands for.
	/// </summary>
	public enum DrawingCommandLayerPlacementType {
		//initial layer placement
		INITIAL,
		//moving the layer
		PLACEMENT,
		//chaning the canvas size
		CANVAS_SIZE,
		//streching a layer
		CANVAS_STRETCH,
		//flipping a layer
		CANVAS_FLIP,
		//mirroring a layer
		CANVAS_MIRROR,
		CANVAS_ROTATE
	}
}
