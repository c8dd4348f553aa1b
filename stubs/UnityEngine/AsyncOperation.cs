// Stand-in for the Unity engine: AsyncOperation, the handle of SceneManager.LoadSceneAsync.
namespace UnityEngine
{
	public partial class AsyncOperation : YieldInstruction
	{
		internal readonly string m_sceneName;

		internal AsyncOperation(string sceneName) { m_sceneName = sceneName; }

		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;
	}
}
