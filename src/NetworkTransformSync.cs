/*
 * Sends position, rotation and velocity from the owning instance and smooths them on every other
 * instance. The server owns objects whose owner is of type ai, and the local player owns all
 * others. The owner sends a Command at the send interval, and the server writes the values into
 * SyncVars. On other clients, the SyncVar hooks then restart the blend from the current transform.
 * Init must run before Update, because m_owner is only assigned there.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 4, sendInterval = 0.1f)]

public partial class NetworkTransformSync : NetworkBehaviour
{
	public Transform                        myTransform;

	[SyncVar(hook = "OnNetworkPositionChanged")]
	public Vector3                          targetNetworkPosition;

	[SyncVar(hook = "OnNetworkRotationChanged")]
	public Vector3                          targetNetworkRotation;

	/// <summary>
	/// Time.time of the last Command sent, compared against the send interval.
	/// </summary>
	private float                           syncTime              = 0f;
	/// <summary>
	/// Blend factor for rotation, reset to zero whenever a new rotation arrives.
	/// </summary>
	private float                           rotationOffsetTime    = 0f;
	[SyncVar]public Vector3					networkVelocity;
	SpaceShipFighter m_owner;
	public override void OnStartClient()
	{
		myTransform = transform;
	}

	public void Update()
	{
		PushTransform ();
		LerpTransform ();
	}

	public void Init(Vector3 position, Quaternion rotation)
	{
		// Every ownership check below reads m_owner, so Update needs this call first.
		m_owner = GetComponent<SpaceShipFighter> ();
		myTransform                 = transform;
		targetNetworkPosition      = position;
		targetNetworkRotation      = rotation.eulerAngles;
		oldNetworkPosition = position;
		oldNetworkRotation = rotation.eulerAngles;
		transform.position          = position;
		transform.rotation          = rotation;
	}


	public void LerpTransform()
	{
		if (m_owner.objectType == ResourceBuildManager.BuildType.ai) 
		{
			if (isServer) return;
		}else {

			if(isLocalPlayer) return;
		}

		// Grows by 10 per second, so the rotation reaches its target about 0.1s after each update,
		// matching sendInterval. Quaternion.Lerp clamps the factor to 1.
		rotationOffsetTime += Time.deltaTime*10;
		extrapolatedOffset +=networkVelocity * Time.deltaTime;
		// The position sits one tenth of the way from the start to the target, shifted by the
		// extrapolated velocity. For example, with start 0, target 10 and velocity 5 after 0.2s,
		// the result is 1 + 1 = 2.
		myTransform.position	= Vector3.Lerp(oldNetworkPosition+extrapolatedOffset, targetNetworkPosition+extrapolatedOffset, .1f);
		myTransform.rotation	= Quaternion.Lerp(Quaternion.Euler(oldNetworkRotation), Quaternion.Euler(targetNetworkRotation), rotationOffsetTime);
	}

	Vector3 oldNetworkPosition;
	Vector3 oldNetworkRotation;

	public void OnNetworkPositionChanged(Vector3 value)
	{
		
		if (m_owner.objectType == ResourceBuildManager.BuildType.ai) 
		{
			if (isServer) return;
		}else {

			if(isLocalPlayer) return;
		}
		// Extrapolation restarts from each new sample.
		extrapolatedOffset = Vector3.zero;
		oldNetworkPosition      = myTransform.position;
		targetNetworkPosition   = value;
	}

	public void OnNetworkRotationChanged(Vector3 value)
	{
		if (m_owner.objectType == ResourceBuildManager.BuildType.ai) 
		{
			if (isServer) return;
		}else {
			if(isLocalPlayer) return;
		}
		oldNetworkRotation      = myTransform.rotation.eulerAngles;
		targetNetworkRotation   = value;
		rotationOffsetTime      = 0;
	}

	/// <summary>
	/// Runs on the server, and its SyncVar writes trigger the hooks on clients.
	/// </summary>
	[Command]
	public void CmdNetworkTransformHandler(Vector3 speed, Vector3 pos, Vector3 rot)
	{
		networkVelocity = speed;
		targetNetworkPosition = pos;
		targetNetworkRotation = rot;
	}

	[ClientCallback]
	public void PushTransform()
	{
		if (!NetworkClient.active) { return; }
		if (m_owner.objectType == ResourceBuildManager.BuildType.ai) 
		{
			if (!isServer) return;
		}else {

			if(!isLocalPlayer) return;
		}
		// With a send interval of 0.1, this sends at most ten updates per second.
		if (Time.time > syncTime + GetNetworkSendInterval())
		{
			CmdNetworkTransformHandler(GetComponent<SpaceShipFighter>().velocity, myTransform.position, myTransform.rotation.eulerAngles);
			syncTime = Time.time;
		}
	}
}
