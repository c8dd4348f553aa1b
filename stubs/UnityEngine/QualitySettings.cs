// Stand-in for the Unity engine: QualitySettings (the default level list; nothing is rendered).
namespace UnityEngine
{
	public partial class QualitySettings
	{
		static int s_Level = 2;

		public static string[] names { get { return new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" }; } }

		public static int vSyncCount { get; set; } = 1;

		public static int GetQualityLevel() { return s_Level; }

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			s_Level = Mathf.Clamp(index, 0, names.Length - 1);
		}
	}
}
