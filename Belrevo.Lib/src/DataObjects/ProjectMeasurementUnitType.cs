/*
 * Units a project can be measured in: pixels, inches or metric.
 */
namespace Belrevo.Lib.DataObjects
{
	public enum ProjectMeasurementUnitType
	{
		PIXELS,
		INCHES,
		METRIC
	}
}
