using UnityEngine;

public class FXGateHalo : MonoBehaviour 
{
	public float speed;
	public MeshRenderer m_renderer;

	private Vector2 m_offset;

	// Use this for initialization
	public void Start () 
	{
		if (m_renderer == null) m_renderer = GetComponent<MeshRenderer>();
		// .material gives this renderer its own copy, so scrolling leaves shared materials alone.
		m_offset = m_renderer.material.GetTextureOffset("_MainTex");
	}
	
	// Update is called once per frame
	void Update () 
	{
        // Scrolls left by speed UV units per second.
        m_offset.x -= Time.deltaTime * speed;

		m_renderer.material.SetTextureOffset("_MainTex", m_offset);
	}
}
