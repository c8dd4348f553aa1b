// Stand-in for the Unity engine: RuntimeAnimatorController (the animator controller asset).
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class RuntimeAnimatorController : Object
	{
		// The StateMachineBehaviours on the controller's states (asset data, which the start fills); every Animator
		// using the controller gets its own copies of them.
		public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
	}
}
