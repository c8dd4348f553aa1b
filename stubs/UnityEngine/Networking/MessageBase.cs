// Stand-in for UNet: MessageBase, NetworkWriter and NetworkReader. The writer really encodes (strings as
// length-prefixed UTF-8, packed integers as 7-bit groups) and the reader decodes the same bytes.
using System.IO;

namespace UnityEngine.Networking
{
	public abstract partial class MessageBase
	{
		public virtual void Serialize(NetworkWriter writer) { }

		public virtual void Deserialize(NetworkReader reader) { }
	}

	public partial class NetworkWriter
	{
		readonly MemoryStream m_Stream = new MemoryStream();
		readonly BinaryWriter m_Writer;

		public NetworkWriter()
		{
			m_Writer = new BinaryWriter(m_Stream);
		}

		// A null string goes out empty, as in UNet.
		public void Write(string value) { m_Writer.Write(value ?? ""); }

		public void WritePackedUInt32(uint value) { m_Writer.Write7BitEncodedInt((int)value); }

		public byte[] ToArray()
		{
			m_Writer.Flush();
			return m_Stream.ToArray();
		}
	}

	public partial class NetworkReader
	{
		readonly BinaryReader m_Reader;
		// A message without its own Serialize travels as the object itself.
		readonly MessageBase m_Message;

		public NetworkReader(byte[] buffer)
		{
			m_Reader = new BinaryReader(new MemoryStream(buffer));
		}

		NetworkReader(MessageBase message)
		{
			m_Message = message;
		}

		public string ReadString() { return m_Reader.ReadString(); }

		public uint ReadPackedUInt32() { return (uint)m_Reader.Read7BitEncodedInt(); }

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			if (m_Message != null)
				return (TMsg)m_Message;
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}

		// What a sent message becomes on the way: its bytes if it writes itself, else the object (UNet's
		// weaver would have written its fields; there is no weaver here).
		internal static NetworkReader Pack(MessageBase msg)
		{
			if (msg.GetType().GetMethod("Serialize").DeclaringType == typeof(MessageBase))
				return new NetworkReader(msg);
			NetworkWriter writer = new NetworkWriter();
			msg.Serialize(writer);
			return new NetworkReader(writer.ToArray());
		}
	}
}
