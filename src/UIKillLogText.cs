/*
 * A log text that waits a delay (5 seconds by default) after it starts, then hides. It either
 * plays a "fade" animation and destroys itself one second later, or sets the animator's "show"
 * flag to false through CustomHide.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIKillLogText : MonoBehaviour
{
    public Animator anim;
    public Text logText;

	private bool m_customHide = false;
	private float m_delay = 5f;

    public void SetDelay(float delay, bool customHide)
    {
        m_delay = delay;
        m_customHide = customHide;
    }

    public IEnumerator Start()
    {
        // Start runs as a coroutine on the first frame, so SetDelay called in the same frame as
        // instantiation still takes effect.
        yield return new WaitForSeconds(m_delay);

		if (m_customHide)
        {
			CustomHide(1f);
		}
		else
        {
            anim.Play("fade");
            Destroy(gameObject, 1f);
        }
	}

	public virtual void CustomHide(float delay)
	{
		anim.SetBool("show", false);
		Destroy(gameObject, delay);
	}

	public virtual void CustomShow(float delay)
	{
		anim.SetBool("show", true);
		Destroy(gameObject, delay);
	}

    public void Init(string text)
    {
        logText.text = text;
    }
}
