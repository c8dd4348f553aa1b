/*
 * Shows a row of rating stars, stored as the zero-based index of the highest filled star, with -1
 * meaning no rating. Only a click on the last star opens the rating page and persists the choice;
 * lower clicks only redraw the stars.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;


public class UISocialRateUs : MonoBehaviour
{
	private const string RATE_US_USED_MARKER = "RATE_US_USED_MARKER";

	[SerializeField]
	private Sprite emptyStar;
	[SerializeField]
	private Sprite fullStar;
	[SerializeField]
	private List<Image> stars;

	void Start()
	{
		LoadStart();
	}

	private void LoadStart()
	{
		// Without the stored key every star starts empty.
		int starsValue = -1;
		if (PlayerPrefs.HasKey(RATE_US_USED_MARKER))
		{
			starsValue = PlayerPrefs.GetInt(RATE_US_USED_MARKER);
		}
		FillStars(starsValue);
	}

	private void FillStars(int starsCount)
	{
		int i = 0;
		foreach (var starImage in stars)
		{
			// A star is full when its index is at most starsCount; with 5 stars and starsCount 2,
			// stars 0 to 2 fill and 3 to 4 stay empty. Each star image must carry an Animator.
			var sprite = i <= starsCount && starsCount != -1 ? fullStar : emptyStar;
			var filled = i <= starsCount && starsCount != -1;
			starImage.sprite = sprite;
			starImage.GetComponent<Animator>().SetBool("Filled", filled);
			++i;
		}
	}

	public void OnStarClicked(int star)
	{
		if (PlayerPrefs.HasKey(RATE_US_USED_MARKER))
		{
			int prevValue = PlayerPrefs.GetInt(RATE_US_USED_MARKER);
			// Once the last star has been saved, further clicks change nothing.
			if (prevValue >= stars.Count - 1)
			{
				return;
			}
		}

		// With 5 stars only index 4 gets here; clicking index 2 fills three stars for now but
		// saves nothing, so the next load shows them empty.
		if (star >= stars.Count - 1)
		{
			Utilities.OpenRateUs();
			PlayerPrefs.SetInt(RATE_US_USED_MARKER, star);
		}

		FillStars(star);
	}
}
