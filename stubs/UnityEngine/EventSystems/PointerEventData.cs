// Stand-in for the Unity engine: BaseEventData and PointerEventData (position and delta in screen pixels).
namespace UnityEngine.EventSystems
{
	public partial class BaseEventData
	{
	}

	public partial class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}
}
