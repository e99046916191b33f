using System;
using System.Drawing;

using Belrevo.Lib.DataObjects;

namespace Belrevo.Lib.Drawing
{
	/// <summary>
	/// Converts sizes between pixels and the document's measurement units. A stencil pixel is
	/// 1/96 inch; METRIC sizes are in centimetres.
	/// </summary>
	public class MetricConverter
	{
		public const double PixelsPerInch = 96.0;
		private const double CentimetresPerInch = 2.54;

		private MetricConverter()
		{
		}

		/// <summary>
		/// How many pixels one unit holds.
		/// </summary>
		private static double PixelsPerUnit(ProjectMeasurementUnitType unit)
		{
			if(unit == ProjectMeasurementUnitType.INCHES) return PixelsPerInch;
			if(unit == ProjectMeasurementUnitType.METRIC) return PixelsPerInch / CentimetresPerInch;
			return 1.0;
		}

		/// <summary>
		/// A size in the unit with its unit name, e.g. 192 pixels in INCHES gives "2 in".
		/// </summary>
		public static string GetSizeString(int pixels, ProjectMeasurementUnitType unit)
		{
			string value = ConvertValue(pixels, ProjectMeasurementUnitType.PIXELS, unit).ToString("#0.####");
			if(unit == ProjectMeasurementUnitType.INCHES) return value + " in";
			if(unit == ProjectMeasurementUnitType.METRIC) return value + " cm";
			return value + " pixels";
		}

		/// <summary>
		/// A value in the unit, rounded to whole pixels.
		/// </summary>
		public static int ConvertValueToPixels(double value, ProjectMeasurementUnitType unit)
		{
			return (int)Math.Round(value * PixelsPerUnit(unit));
		}

		public static double ConvertValue(int value, ProjectMeasurementUnitType fromUnit, ProjectMeasurementUnitType toUnit)
		{
			return value * PixelsPerUnit(fromUnit) / PixelsPerUnit(toUnit);
		}

		/// <summary>
		/// Shrinks a size that exceeds the maximum until it fits, keeping its height-to-width
		/// ratio; a size that fits is returned as it is.
		/// </summary>
		public static Size ValidateSizesInPixels(int width, int height, int maxWidth, int maxHeight)
		{
			double w = width;
			double h = height;
			if(w > maxWidth)
			{
				h = h * maxWidth / w;
				w = maxWidth;
			}
			if(h > maxHeight)
			{
				w = w * maxHeight / h;
				h = maxHeight;
			}
			return new Size((int)Math.Round(w), (int)Math.Round(h));
		}
	}
}
