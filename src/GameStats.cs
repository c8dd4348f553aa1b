/*
 * Shows frame rate, frame time and network round-trip time in a UI Text. Start hides the object
 * outside the editor or on a server. Update hides it whenever ping display is off or no client
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Props: Class provides the game statistics, including fps & ping
/// </summary>
public class GameStats : MonoBehaviour
{
    public Text text;
    public float updateRate;
    public bool gameServerPing;

    private int m_frameCount;
    private float m_dt;
    private float m_fps;
    private int m_currentPing;

    public void Start()
    {
        if (!Application.isEditor || ApplicationManager.Instance.isServer)
        {
            DisableStats();
        }
    }

    private void DisableStats()
    {
        gameObject.SetActive(false);
    }

    public void Update()
    {
        m_frameCount++;
        m_dt += Time.deltaTime;
        // Frame rate is recomputed about updateRate times per second. For example, with updateRate
        // 2 and 31 frames over 0.52 s, it becomes about 59.6. Only the 0.5 s period is subtracted,
        // so the leftover time carries over.
        if (m_dt > 1.0 / updateRate)
        {
            m_fps = m_frameCount / m_dt;
            m_frameCount = 0;
            m_dt -= 1.0f / updateRate;
        }

        if (gameServerPing && GameNetworking.Instance.client != null)
        {
            m_currentPing = GameNetworking.Instance.client.GetRTT();
        }
        else
        {
            gameObject.SetActive(false);
        }

        text.text = string.Format("FPS: {0} ({1} ms) | PING: {2} ms", m_fps.ToString("F0"),
            (1.0f / m_fps * 1000.0f).ToString("F1"), m_currentPing);


    }
}
