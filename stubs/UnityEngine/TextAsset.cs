// Stand-in for the Unity engine: TextAsset, a data file loaded through Resources.
using System.Text;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text); }

		internal TextAsset(byte[] bytes) { m_bytes = bytes; }

		public byte[] bytes { get { return m_bytes; } }

		// UTF-8, without a byte order mark.
		public string text { get { return new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF'); } }
	}
}
