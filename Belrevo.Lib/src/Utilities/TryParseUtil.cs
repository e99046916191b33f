/*
 * Reports whether a string parses as a double or Int32 by attempting the parse; any exception,
 * including null or overflow, yields false.
 */
using System;

namespace Belrevo.Lib.Utilities
{
	public class TryParseUtil
	{
		private TryParseUtil()
		{
		}

		public static bool CanParseDouble(string val)
		{
			try
			{
				double.Parse(val);
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool CanParseInt32(string val)
		{
			try
			{
				Int32.Parse(val);
				return true;
			}
			catch
			{
				return false;
			}
		}
	}
}
