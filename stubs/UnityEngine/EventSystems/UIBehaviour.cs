// Stand-in for the Unity engine: UIBehaviour, the base of the UI components.
namespace UnityEngine.EventSystems
{
	public abstract partial class UIBehaviour : MonoBehaviour
	{
		// Unity's test for whether a UI component takes part: enabled on an object active in the hierarchy.
		public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
	}
}
