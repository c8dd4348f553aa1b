/*
 * Shows a social-links banner on selected hangar visits. Every completed hangar data load
 * increments a stored visit count. showCount holds the visit count required for each successive
 * showing, and a second stored counter tracks how many showings have happened.
 */
using UnityEngine;
using UnityEngine.Events;

public class UISocialBanner : UIWindow
{
	public int[] showCount;

	public override void Awake()
	{
		// Subscribing in Awake and unsubscribing in OnDestroy keeps the static event from calling
		// into a destroyed banner.
		Hangar.onDataProcessComplete += Open;

		base.Awake();
	}

	public void OnDestroy()
	{
		Hangar.onDataProcessComplete -= Open;
	}

	public void Open()
	{
		var hangarShows = PlayerPrefs.GetInt("hangarShowsCount", 0);
		var bannerShows = PlayerPrefs.GetInt("socialBannerShows", 0);

		// With showCount {2, 5}, calls 1 and 2 see counts 0 and 1 and show nothing. Call 3 sees 2,
		// shows and stores 1 showing. The next showing comes at count 5, and after that the
		// showing counter equals the array length, so the banner never shows again.
		if (bannerShows < showCount.Length && hangarShows >= showCount[bannerShows])
		{
			Show();

			PlayerPrefs.SetInt("socialBannerShows", ++bannerShows);
		}

		// The visit count is incremented after the check, so the check always uses visits made
		// before this one.
		PlayerPrefs.SetInt("hangarShowsCount", ++hangarShows);
	}

	public void Facebook()
	{
		ApplicationManager.Instance.OpenFacebookURL();
	}

	public void Vkontankte()
	{
		ApplicationManager.Instance.OpenVKURL();
	}

	public void Youtube()
	{
		ApplicationManager.Instance.OpenYoutubeURL();
	}

	public void Update()
	{
		if (isOpen && Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape fades the banner out only while it is open.
			Show(0f);
		}
	}
}
