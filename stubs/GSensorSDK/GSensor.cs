// Stand-in for the phone's gravity sensor SDK (a device, not rebuilt here). It holds only the
// members that BAM.cs calls. Each reading comes from the text file gsensor.txt in the program's
// folder: three numbers "X Y Z". While there is no file the phone stands upright at rest.
using System;
using System.Globalization;
using System.IO;

namespace GSensorSDK
{
	public struct GVector
	{
		public double X;
		public double Y;
		public double Z;

		public GVector(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		/// <summary>
		/// The same vector scaled to length 1.
		/// </summary>
		public GVector Normalize()
		{
			double length = Math.Sqrt(X*X + Y*Y + Z*Z);
			return new GVector(X/length, Y/length, Z/length);
		}
	}

	public class HTCGSensor
	{
		GVector last = new GVector(0, 1, 0);

		public GVector GetGVector()
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gsensor.txt");
			if(!File.Exists(path))
			{
				return new GVector(0, 1, 0);
			}

			// A file caught half rewritten keeps the last whole reading.
			string[] parts = File.ReadAllText(path).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			double x, y, z;
			if(parts.Length == 3
				&& double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
				&& double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
			{
				last = new GVector(x, y, z);
			}
			return last;
		}
	}
}
