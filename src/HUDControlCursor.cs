/*
 * Turns drags into a steering cursor. OnDrag moves the cursor in screen space, converts it into a
 * camera ray direction and sends that to PlayerInput. Update re-projects the stored direction
 * every frame, so the cursor follows that world direction as the camera moves.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public partial class HUDControlCursor : MonoBehaviour, IDragHandler {

	#region Properties

	public Camera hudCamera;
	public Camera gameCamera;

	public RectTransform cursorImage;


	Vector2 m_cursorTargetPosition;

	bool m_isInit;
	#endregion

	float sensitivity;
	Vector2 mouseDelta;

	bool invertY;

	public void Init() {
		m_cursorTargetPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
		cursorImage.transform.position = m_cursorTargetPosition;

		Ray tempRay = gameCamera.ScreenPointToRay(cursorImage.transform.position);

		m_strobeAnchorPoint = tempRay.direction;

		sensitivity = PlayerPrefs.GetFloat("control-sensivity", 0.5f);
		invertY = PlayerPrefs.GetInt("invert-vertical") == 1 ? true : false;
	}

	public void OnDrag(PointerEventData eventData) {
		if (PlayerInput.Instance.blockControl)
			return;

		// At 1080 pixels high with sensitivity 0.5, a 4-pixel drag moves the cursor 21.6 pixels;
		// invertY flips the vertical part.
		m_cursorTargetPosition += (invertY ? new Vector2(eventData.delta.x, -eventData.delta.y) : eventData.delta) * Screen.height * 0.01f * sensitivity;

		cursorImage.transform.position = m_cursorTargetPosition;

		Ray tempRay = gameCamera.ScreenPointToRay(cursorImage.transform.position);

		m_strobeAnchorPoint = tempRay.direction;

		PlayerInput.Instance.SetDirection(m_strobeAnchorPoint);

		m_isInit = true;
	}

	public void Update() {

		// Set before the check, so the re-projection runs every frame.
		m_isInit = true;
		if (m_isInit) {
			m_cursorTargetPosition = gameCamera.WorldToScreenPoint(m_strobeAnchorPoint + gameCamera.transform.position);
			cursorImage.transform.position = m_cursorTargetPosition;
		}
		
	}
}
