// Stand-in for the Unity engine: CanvasGroup (holds its values; nothing is drawn).
namespace UnityEngine
{
	public partial class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}
}
