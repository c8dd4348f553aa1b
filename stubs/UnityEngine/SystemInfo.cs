// Stand-in for the Unity engine: SystemInfo, answered from this machine. There is no graphics device.
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public partial class SystemInfo
	{
		/// <summary>
		/// Gives the machine name, which Unity exposes as deviceName; Unity's deviceModel is the
		/// hardware model.
		/// </summary>
		public static string deviceModel { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// This and graphicsMemorySize are fixed whatever the hardware, while Unity describes the
		/// graphics device actually in use.
		/// </summary>
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static int graphicsMemorySize { get { return 0; } }

		// Megabytes.
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

		public static string processorType
		{
			get
			{
				string name = CpuInfo("model name");
				return name ?? RuntimeInformation.ProcessArchitecture.ToString();
			}
		}

		// MHz, 0 when the system does not tell.
		public static int processorFrequency
		{
			get
			{
				double mhz;
				return double.TryParse(CpuInfo("cpu MHz"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out mhz) ? (int)mhz : 0;
			}
		}

		static string CpuInfo(string key)
		{
			if (!File.Exists("/proc/cpuinfo"))
				return null;
			string line = File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith(key));
			return line == null ? null : line.Substring(line.IndexOf(':') + 1).Trim();
		}
	}
}
