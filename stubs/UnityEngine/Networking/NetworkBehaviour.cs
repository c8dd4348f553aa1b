// Stand-in for UNet: NetworkBehaviour, a script on a networked object, and the attributes of UNet's weaver.
// The weaver's rewrites (Command and ClientRpc calls, SyncVar setters) are written in the game's classes,
// so the attributes here only mark, as in the source.
using System;

namespace UnityEngine.Networking
{
	[RequireComponent(typeof(NetworkIdentity))]
	public partial class NetworkBehaviour : MonoBehaviour
	{
		[NonSerialized] NetworkIdentity m_Identity;

		NetworkIdentity identity
		{
			get
			{
				if (m_Identity == null)
					m_Identity = GetComponent<NetworkIdentity>();
				return m_Identity;
			}
		}

		public bool isServer { get { return identity.isServer; } }
		public bool isLocalPlayer { get { return identity.isLocalPlayer; } }
		public NetworkInstanceId netId { get { return identity.netId; } }

		public virtual void OnStartServer() { }

		public virtual void OnStartClient() { }

		public virtual void OnStartLocalPlayer() { }

		// Nothing is sent between processes, so state is never asked for.
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }

		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

		public virtual int GetNetworkChannel() { return Settings().channel; }

		public virtual float GetNetworkSendInterval() { return Settings().sendInterval; }

		NetworkSettingsAttribute Settings()
		{
			return (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute)) ?? new NetworkSettingsAttribute();
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public partial class NetworkSettingsAttribute : Attribute
	{
		public int channel = 0;
		public float sendInterval = 0.1f;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public partial class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public partial class CommandAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public partial class ClientRpcAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public partial class ServerCallbackAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public partial class ClientCallbackAttribute : Attribute { }
}
