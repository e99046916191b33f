/*
 * Four one-byte channels laid out in blue, green, red, alpha order.
 */
namespace Belrevo.Lib.DataObjects {
	public struct PixelData {
		public byte blue;
		public byte green;
		public byte red;
		public byte alpha;
	}

}
