// Stand-in for the Unity engine: Text (holds its string; nothing is drawn).
namespace UnityEngine.UI
{
	public partial class Text : Graphic
	{
		[SerializeField] string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}
}
