/*
 * A loading overlay reached through a static Instance. It plays animator clips to show or hide,
 * toggles its icon image, sets its label and toggles a button that quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoader : MonoBehaviour
{
    public Text loaderLabel;
    public Image spriteRenderer;
    public Animator loaderAnimator;
    public GameObject button;

    public static UILoader Instance { get; private set; }

    public void Awake()
    {
        // Only the first instance registers; OnDestroy clears Instance only when this object holds
        // it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

	public void ShowLoader(bool show)
    {
        // true plays the "loader_fade_out" clip and false plays "loader_fade_in".
        if (show)
        {
            loaderAnimator.Play("loader_fade_out");
        }
        else
        {
            loaderAnimator.Play("loader_fade_in");
        }
    }

	public void ShowLoaderIcon(bool show)
	{
        spriteRenderer.enabled = show;
	}

	public void SetLabelText(string text)
    {
        loaderLabel.text = text;
    }

    public void ShowButton(bool show)
    {
        button.SetActive(show);
    }

    public void OnButtonPress()
    {
        // Quitting goes through ApplicationManager rather than being handled here.
        ApplicationManager.Instance.Quit();
    }
}
