// Stand-in for the Unity engine: RectTransform, the Transform of a UI object (its size is held; nothing
// is laid out). Adding it to an object replaces the object's Transform, as in Unity.
namespace UnityEngine
{
	public partial class RectTransform : Transform
	{
		Vector2 m_sizeDelta = new Vector2(100f, 100f);

		public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }

		internal static RectTransform Replace(Transform old)
		{
			RectTransform rt = new RectTransform();
			GameObject go = old.gameObject;
			rt.m_gameObject = go;
			rt.m_localPosition = old.m_localPosition;
			rt.m_localRotation = old.m_localRotation;
			rt.m_localScale = old.m_localScale;
			rt.m_parent = old.m_parent;
			if (old.m_parent != null)
				old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
			rt.m_children = old.m_children;
			foreach (Transform child in rt.m_children)
				child.m_parent = rt;
			go.m_components[0] = rt;
			go.m_transform = rt;
			old.m_destroyed = true;
			return rt;
		}
	}
}
