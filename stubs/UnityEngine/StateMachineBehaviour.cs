// Stand-in for the Unity engine: StateMachineBehaviour (a script on an animator state).
namespace UnityEngine
{
	public abstract partial class StateMachineBehaviour : ScriptableObject
	{
	}
}
