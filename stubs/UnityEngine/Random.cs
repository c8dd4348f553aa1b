// Stand-in for the Unity engine: Random (one shared generator).
using System;

namespace UnityEngine
{
	public partial class Random
	{
		static readonly System.Random s_Generator = new System.Random();

		static double Next()
		{
			lock (s_Generator)
				return s_Generator.NextDouble();
		}

		// 0..1 (rounding to float can reach 1).
		public static float value { get { return (float)Next(); } }

		// The float form includes max.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// The int form excludes max; an empty range gives min.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return min + (int)Math.Min((long)(Next() * ((long)max - min)), (long)max - min - 1);
		}

		// A uniformly distributed rotation.
		public static Quaternion rotation
		{
			get
			{
				double u1 = Next(), u2 = Next() * 2 * Math.PI, u3 = Next() * 2 * Math.PI;
				double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}
	}
}
