/*
 * Drives the cockpit camera, joystick model and panel colours from the local player's ship.
 * G-force events add to a static noise intensity through AddIntensity. Every noiseDelay seconds,
 * Update turns that intensity into the randomVector offset and zeroes it. FixedUpdate then adds
 * the offset to both the camera roll and the camera sway.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public partial class CockpitController : MonoBehaviour {

	#region Shake settings
	private static float noiseIntensity;

	[SerializeField]
	private float smooth = 10f;

	#endregion

	#region Properties
	[SerializeField]
	private Camera cockpitCamera;

	[SerializeField]
	private Transform cockpitRoot;
	[SerializeField]
	private Transform joystick;

	[SerializeField]
	private float hudDynamicValues = 0.003f;
	[SerializeField]
	private float noiseDelay = 0.05f;    

	[SerializeField]
	private List<MeshRenderer> decorationPanels;

	#endregion

	private float startTime;

	#region Unity logic methods

	public void Start() {
		PlayerInput.Instance.spaceShip.OverGEvent += AddIntensity;

		HUDCustomizeController hudCustomize = HUDCustomizeController.Instance;

		if (hudCustomize != null) {
			HUDCustomizePreset hudCustomizePreset = hudCustomize.GetCurrentPreset();
			if (hudCustomizePreset != null)
				SetPanelsColor(hudCustomizePreset.GetColor());
		}
	}

	public void OnDestroy() {
		PlayerInput.Instance.spaceShip.OverGEvent -= AddIntensity;
	}

	#endregion

	#region User logic methods

	#region Shake logic

	/// <summary>
	/// Adds, then clamps to 0..1, so 0.7 followed by 0.6 gives 1 rather than 1.3.
	/// </summary>
	public static void AddIntensity(float intensity) {
		noiseIntensity += intensity;
		noiseIntensity = Mathf.Clamp(noiseIntensity, 0f, 1f);
	}

	public static Vector3 CreateRandomVector()
	{
		return new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), UnityEngine.Random.Range(-1.0f, 1.0f), 0).normalized;
	}

	public void SetRandomPosition(Vector3 inputRandomVector)
	{
		randomVector = inputRandomVector;
	}

	#endregion

	private void Update() {

		// Samples once per noiseDelay and then resets, so an intensity of 0.5 gives one offset of
		// length 0.5, and the shake dies out unless new G events arrive.
		if (Time.time > startTime + noiseDelay) {
			SetRandomPosition(CreateRandomVector() * noiseIntensity);
			noiseIntensity = 0;
			startTime = Time.time;
		}

		if (PlayerInput.Instance.spaceShip == null)
			return;

		if (joystick != null) {
			// Angular velocity in radians per second is used directly as Euler degrees and scaled
			// by -10, so 0.5 rad/s tilts the stick 5 degrees the opposite way.
			joystick.transform.localRotation = Quaternion.Euler(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.angularVelocity * -10);
		}
	}

	private void FixedUpdate() {
		if (PlayerInput.Instance.spaceShip == null || PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody == null)
			return;

		Vector3 localAngularVelocity = PlayerInput.Instance.spaceShip.transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.angularVelocity) + randomVector;

		localAngularVelocity.x = 0;
		localAngularVelocity.y = 0;
		localAngularVelocity.z *= -1;

		// Inside FixedUpdate, Time.deltaTime is the fixed step, so with smooth 10 and a 0.02 step
		// the camera covers 20% of the gap each tick.
		cockpitCamera.transform.localRotation = Quaternion.Lerp(cockpitCamera.transform.localRotation, Quaternion.Euler(localAngularVelocity), smooth * Time.deltaTime);

		// Z is zeroed so forward speed never moves the camera along its view axis; a sideways
		// speed of 10 gives 4 * 0.003 = 0.012 units of offset.
		Vector3 sway = cockpitCamera.transform.InverseTransformDirection(PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.rigidBody.velocity) * 0.4f + randomVector * 5;
		sway.z *= 0;

		cockpitCamera.transform.localPosition = Vector3.Lerp(cockpitCamera.transform.localPosition, sway * hudDynamicValues, smooth * Time.deltaTime);
	}

	private void SetPanelsColor(Color color) {
		foreach (MeshRenderer meshRenderer in decorationPanels) {
			Material currentMaterial = meshRenderer.material;
			currentMaterial.SetColor("_EmissionColor", color);
		}
	}

	#endregion
}
