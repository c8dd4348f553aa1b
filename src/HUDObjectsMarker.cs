/*
 * Places a marker over a space object on screen and turns an edge arrow toward it. Each LateUpdate
 * projects the owner through the main camera. When the owner is in front of the local ship and
 * inside the screen, the body fades in and the arrow fades out; otherwise the reverse happens.
 * Lock progress and hit flashes play on request, and Delete removes both marker and arrow.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HUDObjectsMarker : MonoBehaviour
{
    public RectTransform rootTransform;
    public RectTransform	body;
    public RectTransform	progress;
    public Image hit;

    Image bodyImage;
    Image progressImage;
    Image arrowImage;

    public SpaceObject owner;

    public Transform	arrow;

    Animation bodyAnimation;
    Animation arrowAnimation;
    Animation progressAnimation;

    #region parameters
    public bool isVisible
    {
        get;
        private set;
    }

    public void Init(SpaceObject inputOwner, Transform inputArrow)
    {
        bodyAnimation = body.GetComponent<Animation>();
        arrowAnimation = inputArrow.GetComponent<Animation>();
        progressAnimation = progress.GetComponent<Animation>();

        owner = inputOwner;
        arrow = inputArrow;

        bodyAnimation = body.GetComponent<Animation>();
        arrowAnimation = arrow.GetComponent<Animation>();
        progressAnimation = progress.GetComponent<Animation>();

        bodyImage = body.GetComponent<Image>();
        progressImage = progress.GetComponent<Image>();
        arrowImage = arrow.GetChild(0).GetComponent<Image>();



		// isVisible is first set to the opposite state so that Show or Hide, which only act on a
		// change, do play their animation.
		if (SpaceShipNetworkBehaviour.Local.transform.InverseTransformPoint (owner.transform.position).z > 0) {
			isVisible = false;
			Show (); 
		} else {
			isVisible = true;
			Hide (); 
		}

		UpdateMarker ();
    }
    #endregion

    #region update
    public void UpdateMarker()
    {
        if (owner != null)
        {
            Vector3 posProj = Vector3.zero;

            if(Camera.main != null)
            {
                posProj = Camera.main.WorldToScreenPoint(owner.transform.position);
            }

            // Depth is zeroed so the marker sits on the canvas plane at the projected x and y.
            posProj.z *= 0.0f;


            Vector3 posLook = Vector3.forward;

            if(Camera.main != null)
            {
                posLook = Camera.main.transform.InverseTransformPoint(owner.transform.position).normalized;
            }


            // This is the angle between screen-up and the target's camera-space x,y, negated for
            // targets on the right. A target straight right gives -90 and one straight left gives
            // 90, so the arrow's z rotation points toward it.
            float angle = -Vector2.Angle(Vector2.up, posLook) * Mathf.Sign(posLook.x);

            Vector3 arrowAngle = Vector3.forward * angle;

            arrow.localRotation = Quaternion.Euler(arrowAngle);

            // Being in front is judged against the local ship's transform, not the camera.
            if (SpaceShipNetworkBehaviour.Local.transform.InverseTransformPoint(owner.transform.position).z > 0)
            {
                body.gameObject.SetActive(true);

                rootTransform.position = posProj;


                // The bounds are strict, so a point exactly on the screen edge counts as off
                // screen.
                if (posProj.x > 0 && posProj.x < Screen.width && posProj.y > 0 && posProj.y < Screen.height)
                {
                    Show();
                }
                else
                {
                    Hide();
                }
            }
            else
            {
                Hide();
                body.gameObject.SetActive(false);
            }

        }
    }

    public void SetColor(Color color)
    {
        bodyImage.color = color;
        progressImage.color = color;
        arrowImage.color = color;
    }

    void Show()
    {
        // Show and Hide act only when isVisible changes, so calling them every frame starts each
        // fade once.
        if (!isVisible)
        {
            bodyAnimation.Play("bodyFadeIn");
            arrowAnimation.Play("arrowFadeOut");
            isVisible = true;
        }
    }

    void Hide()
    {
        if (isVisible)
        {
            arrow.gameObject.SetActive(true);
            bodyAnimation.Play("bodyFadeOut");
            arrowAnimation.Play("arrowFadeIn");
            isVisible = false;
        }
    }

    #endregion

    #region effects
    public void Locking()
    {
        progress.gameObject.SetActive(true);
        progressAnimation.Play("progressLocking");
    }

    public void Locked()
    {
        progressAnimation.Play("progressLocked");
    }


    public void ResetLock()
    {
        progressAnimation.Play("progressFadeOut");
    }


    public void Hit()
    {
        StartCoroutine(HitProcess());
    }

    IEnumerator HitProcess()
    {
        // Blinks the hit image off, on, off, on in 0.075-second steps, ending enabled after 0.225
        // seconds.
        hit.enabled = false;
        yield return new WaitForSeconds(0.075f);
        hit.enabled = true;
        yield return new WaitForSeconds(0.075f);
        hit.enabled = false;
        yield return new WaitForSeconds(0.075f);
        hit.enabled = true;
    }

    public void Delete()
    {
        // The arrow is destroyed separately because it comes in through Init rather than from this
        // object's own fields.
        Destroy(arrow.gameObject);
        Destroy(this.gameObject);
    }
    #endregion

    void LateUpdate()
    {
        UpdateMarker();
    }
}
