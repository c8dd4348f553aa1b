/*
 * Keeps the alpha of the Image and Text on the same object equal to the public alpha field, so
 * changing alpha fades the element on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDElement : MonoBehaviour {

    [HideInInspector]
    public Image image;

    [HideInInspector]
    public Text text;

    public float alpha = 1f;

    public void Init()
    {
        image = this.gameObject.GetComponent<Image>();
        text = this.gameObject.GetComponent<Text>();

		if (image != null)
		{
			alpha = image.color.a;
		}

		// When both an Image and a Text are present, the Text's alpha becomes the starting value.
		if (text != null)
		{
			alpha = text.color.a;
		}

		UpdateUIElement ();
    }
	    
	public void UpdateUIElement()
    {
		if (image != null)
		{
			// The color is only reassigned when alpha differs, so there is no write every frame.
			if (image.color.a != alpha)
			{
				Color color = new Color(image.color.r, image.color.g, image.color.b, alpha);
				image.color = color;
			}
		}

		if (text != null)
		{
			if (text.color.a != alpha)
			{
				Color color = new Color(text.color.r, text.color.g, text.color.b, alpha);
				text.color = color;
			}
        }

    }

    public void SetText(string inputText)
    {
        if (text != null && text.text != inputText)
        {
            text.text = inputText;
        }
    }

    void Start()
    {
        Init();
    }

    // Update is called once per frame
    void Update () {
        
        UpdateUIElement();

    }
}
