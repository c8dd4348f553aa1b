/*
 * Widens the HUD and game camera field of view while the player ship is in forsage and eases it
 * back otherwise. A third camera follows that value, or staticActive when overrideStaticCamera is
 * set, through a second round of smoothing.
 */
using UnityEngine;

public class FXFieldOfView : MonoBehaviour 
{ 
	public float defaultValue;
	public float activeValue;

    public float staticActive;

	public float staticSmooth;

    public Camera hudCam;
	public Camera gameCam;
	public Camera staticCamera;

	private float m_targetValue;
	private float m_currentValue;
	private float m_staticValue;

    public bool overrideStaticCamera;
    private float m_targetStaticFOV;

	// Use this for initialization
	public void Start () 
	{
		m_currentValue = defaultValue;
		hudCam.fieldOfView = defaultValue;
		gameCam.fieldOfView = defaultValue;
		staticCamera.fieldOfView = defaultValue;

		m_targetValue = defaultValue;
		m_targetStaticFOV = defaultValue;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (PlayerInput.Instance.spaceShip.forsage)
		{
			m_targetValue = activeValue;
		}
		else
		{
			m_targetValue = defaultValue;
		}

		// All three cameras ease at the rate staticSmooth; a rate of 5 at 0.02 s per frame closes
		// 10% of the gap each frame.
		m_currentValue = Mathf.Lerp(m_currentValue, m_targetValue, staticSmooth * Time.deltaTime);
		hudCam.fieldOfView = m_currentValue;
		gameCam.fieldOfView = m_currentValue;

        if (overrideStaticCamera)
        {
            m_targetStaticFOV = Mathf.Lerp(m_targetStaticFOV, staticActive, staticSmooth * Time.deltaTime);
        }
        else
        {
            // Easing toward a value that is itself still easing makes the static camera lag behind
            // the other two.
            m_targetStaticFOV = Mathf.Lerp(m_targetStaticFOV, m_currentValue, staticSmooth * Time.deltaTime);
        }

		staticCamera.fieldOfView = m_targetStaticFOV;
	}
}
