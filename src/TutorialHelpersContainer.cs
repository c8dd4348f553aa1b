using UnityEngine;

/// <summary>
/// Parent of the tutorial's on-screen helpers; each step hides them all before showing its own.
/// </summary>
public class TutorialHelpersContainer : MonoBehaviour
{
	public void Hide()
	{
		foreach (Transform helper in transform)
		{
			helper.gameObject.SetActive(false);
		}
	}
}
