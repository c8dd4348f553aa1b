/*
 * HUD marker for one target. Each frame it writes the distance, places the marker at the target's
 * screen point, turns an off-screen helper toward the target and stretches a lead line from the
 * marker to the radar's intercept point. Init binds the target and the player's radar, whose
 * locking and lost events drive the radial locking progress. LateUpdate raycasts to set m_isHide,
 * which the next Update reads to pick the marker, the helper or neither through animator bools.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class HUDTargetMarker : MonoBehaviour
{
    public Animator currentAnimator;

    public Transform helperPivot;

    public Transform marker;

    public CanvasGroup helperCanvasGroup;

    public Text targetName;
    public Text targetDistance;

    public HUDRadialMarker lockingProgress;

    public RectTransform preemptionMarker;

    public Text[] m_makerTexts;
    public Image[] m_makerImages;

    public SpaceObject target;
    private Radar m_radar;
    private bool m_isHide;

    public void Init(SpaceObject inputOwner)
    {
        target = inputOwner;
        m_radar = PlayerInput.Instance.spaceShip.GetRadar();

        if (m_radar != null)
        {
            m_radar.TargetLockingEvent += SetLockingProgress;
            m_radar.TargetLostEvent += SetLockingProgress;
        }

        // Targets tagged "info" get the "training-target" label instead of a player name looked up
        // by asset id.
        if(inputOwner.tag != "info")
        {
            SetTargetName(Utilities.PlayerNameStringToPlayerName(LevelManager.Instance.GetClientInfo(inputOwner.GetComponent<NetworkIdentity>().assetId).userName));
        }
        else
        {
            SetTargetName(I2.Loc.LocalizationManager.GetTermTranslation("training-target"));
        }
    }

    public void SetLockingProgress(float progress)
    {
        lockingProgress.inputValue = progress;
    }
    
    /// <summary>
    /// This overload serves TargetLostEvent, and any lost target resets the progress to 0 whichever
    /// target it was.
    /// </summary>
    public void SetLockingProgress(SpaceObject target)
    {
        lockingProgress.inputValue = 0;
    }

    public void TargetVisible()
    {
        m_isHide = false;
    }

    public void TargetInvisible()
    {
        m_isHide = true;
    }

    public void SetColor(Color color)
    {
        foreach(var text in m_makerTexts)
        {
            text.color = color;
        }

        foreach (var image in m_makerImages)
        {
            image.color = color;
        }
    }

    private void Show()
    {
        currentAnimator.SetBool("isShow", true);
    }

    private void Hide()
    {
        currentAnimator.SetBool("isShow", false);
    }

    private void ShowHelper()
    {
        currentAnimator.SetBool("showHelper", true);
    }

    private void HideHelper()
    {
        currentAnimator.SetBool("showHelper", false);
    }

    public void Locking()
    {
        currentAnimator.SetFloat("locking-progress", 0.5f);
    }

    public void Locked()
    {
        currentAnimator.SetFloat("locking-progress", 1);
    }

    public void ResetLock()
    {
        currentAnimator.SetFloat("locking-progress", 0);
    }

    public void Hit()
    {
        currentAnimator.SetTrigger("hit");
    }

    public void Delete()
    {
        Destroy(gameObject);
    }

    public void OnDestroy()
    {
        if(m_radar != null)
        {
            m_radar.TargetLockingEvent -= SetLockingProgress;
            m_radar.TargetLostEvent -= SetLockingProgress;
        }
    }

    public void SetTargetName(string inputTargetName)
    {
        targetName.text = inputTargetName;
    }

    public void SetDistance(float distance)
    {
        string newDistance = string.Empty;
        // For 1234.5 the steps give 123.45, then 123, then 1.23, shown as "1.23km". For 999.6 the
        // check fails first and rounding shows "1000m".
        if(distance > 1000)
        {
            distance *= 0.1f;
            distance = Mathf.Round(distance);
            distance *= 0.01f;
            newDistance = distance.ToString("F2") + "km";
        }
        else
        {
            distance = Mathf.Round(distance);
            newDistance = distance.ToString("F0") + "m";
        }

        targetDistance.text = newDistance;
    }

    public void Update()
    {
        if (PlayerInput.Instance == null || PlayerInput.Instance.spaceShip == null || target == null || HUDMarkersController.Instance == null || 
            HUDMarkersController.Instance.hudCamera == null || HUDMarkersController.Instance.gameCamera == null || preemptionMarker == null)
            return;

        SetDistance(Vector3.Distance(PlayerInput.Instance.spaceShip.transform.position, target.transform.position));

        var toScreenPoint = HUDMarkersController.Instance.hudCamera.WorldToScreenPoint(target.transform.position);
        // This is the offset from the screen centre in pixels, and z stays the depth, negative
        // behind the camera.
        var relPos = toScreenPoint - new Vector3(Screen.width, Screen.height) * 0.5f;

        // For a target behind the camera the projection comes out flipped, so y and the final
        // angle are negated to keep the helper pointing the right way.
        relPos.y *= Mathf.Sign(relPos.z);

        // The angle is signed from screen-up, so a point straight right at (100, 0) in front gives
        // 90 × −1 = −90.
        float angle = (Vector2.Angle(Vector3.up, relPos) * Mathf.Sign(-relPos.x)) * Mathf.Sign(relPos.z);

        helperPivot.localRotation = Quaternion.Lerp(helperPivot.localRotation, Quaternion.Euler(Vector3.forward * angle), 10f * Time.deltaTime);

        var markerPoint = Vector2.zero;
        markerPoint = HUDMarkersController.Instance.gameCamera.WorldToScreenPoint(target.transform.position);

        marker.position = markerPoint;

        if (m_radar != null)
        {
            var interceptPoint = Vector2.zero;
            interceptPoint = HUDMarkersController.Instance.gameCamera.WorldToScreenPoint(m_radar.interceptPoint);

            // For "info" targets the lead line aims at the screen centre instead of the intercept
            // point.
            if (target.tag.Contains("info"))
            {
                interceptPoint = new Vector2(Screen.width / 2f, Screen.height / 2f);
            }

            var direction = (interceptPoint - markerPoint);
            // A direction straight up gives 270, and straight right gives 270 − 90 = 180. The
            // length is the pixel distance scaled to a 1080-high screen, so 200 px on a 720-high
            // screen becomes 300.
            var rotation = 270 - Vector2.Angle(Vector2.up, direction.normalized) * Mathf.Sign(direction.x);
            var leadAngles = Vector3.forward * rotation;
            preemptionMarker.localRotation = Quaternion.Euler(leadAngles);

            var leadSize = preemptionMarker.sizeDelta;
            leadSize.x = Vector2.Distance(interceptPoint, markerPoint) * (1080f / Screen.height);
            preemptionMarker.sizeDelta = leadSize;
        }

        if (m_isHide)
        {
            Hide();
            HideHelper();
        }
        else
        {
            // The limits are half of 1920 by 1080. A marker beyond them, or a target behind the
            // camera, shows the helper in place of the marker.
            if (Mathf.Abs(marker.localPosition.x) > 960 ||
            Mathf.Abs(marker.localPosition.y) > 540 ||
            toScreenPoint.z < 0)
            {
                Hide();
                ShowHelper();
            }
            else
            {
                Show();
                HideHelper();
            }
        }
    }

    public void LateUpdate()
    {
        if (target == null || HUDMarkersController.Instance == null || HUDMarkersController.Instance.gameCamera == null)
            return;

        RaycastHit hit;
        // The ray runs up to 50000 units from the game camera toward the target and ignores layer
        // 10. A hit on layer 9 or 11 means the target is visible, and any other hit or no hit
        // means invisible.
        Physics.Raycast(HUDMarkersController.Instance.gameCamera.transform.position, target.transform.position - HUDMarkersController.Instance.gameCamera.transform.position, out hit, 50000, ~(1 << 10));

        Debug.DrawRay(HUDMarkersController.Instance.gameCamera.transform.position, target.transform.position - HUDMarkersController.Instance.gameCamera.transform.position, Color.cyan);

        if (hit.transform != null && (hit.transform.gameObject.layer == 9 || hit.transform.gameObject.layer == 11))
        {
            // If the player's own ship blocks the ray, the previous visibility stays unchanged.
            if(PlayerInput.Instance != null && hit.transform == PlayerInput.Instance.spaceShip.transform)
            {
                return;
            }

            TargetVisible();
        }
        else
        {
            TargetInvisible();
        }

    }
}
