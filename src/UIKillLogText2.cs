/*
 * A three-part log line: a colored first name, an action and an optional colored second name.
 * After filling them, it calls Show, waits m_delay seconds through Corousync, calls Show again and
 * destroys itself when that finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIKillLogText2 : UIObject
{
    public Text playerText1;
	public Text actionText;
    public Text playerText2;

	private float m_delay = 5f;

    public void SetDelay(float delay, bool customHide)
    {
        // Only the delay is stored; the customHide argument is not read.
        m_delay = delay;
    }

	public void Init(string player1, Color color1, string action, string player2, Color color2)
    {
        playerText1.text = player1;
        playerText1.color = color1;

		actionText.text = action;

		// Join and leave lines pass an empty second name, so that text object is hidden. Otherwise
		// it is filled, colored and shown.
		if (string.IsNullOrEmpty(player2))
        {
            playerText2.gameObject.SetActive(false);
        }
		else
        {
			playerText2.text = player2;
			playerText2.color = color2;
            playerText2.gameObject.SetActive(true);
		}

		// These callbacks are nested so the steps run in order: Show with 1 and 0.2, the wait,
		// then Show with 0 and 2, then Destroy.
		Show(1f, 0.2f, () =>
		{
			Corousync.Wait(m_delay, () =>
			{
				Show(0f, 2f, () => 
				{
					Destroy(gameObject); 
				});
			});
		});
    }
}
