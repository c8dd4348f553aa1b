/*
 * Aims a pivot at the control cursor, then fades in and spreads its helper sections as the cursor
 * moves away.
 */
using UnityEngine;

public class HUDControlCursorHelper : MonoBehaviour {

	#region Properies

	public RectTransform rootPivot;
	public RectTransform controlCursor;

	public RectTransform[] helperSections;
	public CanvasGroup helperCanvasGroup;

	public float offset;
	public float startDistance;
	public float maxDistance;

	#endregion

	#region Update methods

	public void Update() {
		Vector2 controlRotateValue = controlCursor.position - rootPivot.position;

		if (controlRotateValue != Vector2.zero)
			rootPivot.rotation = Quaternion.LookRotation(controlRotateValue);

		float distance = Vector2.Distance(controlCursor.position, rootPivot.position) / Screen.width;

		// A negative z means the cursor is behind the camera, so the distance is forced large and
		// clamps to full strength.
		if (controlCursor.position.z < 0)
			distance = 500;

		// For example, start 0.1, max 0.3 and distance 0.2 give 0.5; with offset 50, section 2
		// sits at z = 250 + 75 + 50 = 375.
		float normalizedDistance = (distance - startDistance) / (maxDistance - startDistance);
		normalizedDistance = Mathf.Clamp(normalizedDistance, 0, 1);

		helperCanvasGroup.alpha = normalizedDistance;
		for (int i = 0; i < helperSections.Length; ++i) {
			helperSections[i].localPosition = new Vector3(0, 0, 250 + offset * i * (normalizedDistance + 0.25f) + 100 * normalizedDistance);
		}

	}

	#endregion
}
