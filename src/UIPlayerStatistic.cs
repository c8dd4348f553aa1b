/*
 * Refreshes the player's statistic labels. UpdateProcess loops forever on a 10-second wait. On
 * each pass it either reconnects the battles client behind the loader and a dark overlay, or
 * rewrites the labels from UserManager.
 */
using System.Collections;
using UnityEngine;

public class UIPlayerStatistic : MonoBehaviour
{
    public UIDynamicDescriptionLoader rank;
    public UIDynamicDescriptionLoader playerName;
    public UIDynamicDescriptionLoader credits;
    public UIDynamicDescriptionLoader crystallit;
    public UIDynamicDescriptionLoader playerOnline;
    public UIDynamicDescriptionLoader battlesOnline;

	public void Start()
	{
	}

    public IEnumerator UpdateProcess()
	{
        while (true)
        {
            // The wait comes first, so the first check happens 10 seconds after the coroutine
            // starts.
            yield return new WaitForSeconds(10f);

            if (!BattlesClient.Instance.Connected)
            {
                // The overlay fades to black at 0.8 alpha while connecting.
                UILoader.Instance.ShowLoader(true);
                SceneFadeInOut.Instance.FadeTo(new Color(0f, 0f, 0f, 0.8f));
                UILoader.Instance.SetLabelText(I2.Loc.LocalizationManager.GetTermTranslation("connecting-process"));

                // The callback hides the loader and clears the fade without reading its argument.
                // The next pass checks Connected again.
                BattlesClient.Instance.Connect((connect) =>
                {
                    UILoader.Instance.ShowLoader(false);
                    SceneFadeInOut.Instance.FadeTo(Color.clear);
                });
            }
            else
            {
                UpdateStatistic();
            }
        }
	}

	public void UpdateStatistic()
	{
		// A server instance has no user data to show, so it returns before reading UserManager.
		if (ApplicationManager.Instance.isServer)
		{
			return;
		}

        // The rank is worked out from experience by BackendManager.GetRank. Only rank, name,
        // credits and crystallit are set here.
        rank.SetValue(BackendManager.GetRank(UserManager.Instance.userInfo.exp).name);
        playerName.SetValue(UserManager.Instance.userInfo.name);
        credits.SetValue(UserManager.Instance.userInfo.credits.ToString());
        crystallit.SetValue(UserManager.Instance.userInfo.crystallit.ToString());
	}
}
