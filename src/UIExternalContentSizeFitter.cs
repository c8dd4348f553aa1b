using UnityEngine;

/// <summary>
/// Подгоняет размер одного контейнера под размер содержимого другого контейнера.
/// </summary>
public class UIExternalContentSizeFitter : MonoBehaviour {
    public RectTransform targetContainer;
    public float horizontalOffset;
    public float verticalOffset;
    public float maxHorizontalOffset;
    public float maxVerticalOffset;


    RectTransform m_rectTransform;

    /// <summary>
    /// Инициализация объекта.
    /// </summary>
    public void Start() {
        m_rectTransform = GetComponent<RectTransform>();    
    }

    /// <summary>
    /// При обновлении объекта.
    /// </summary>
    public void Update() {
        Vector2 size = new Vector2(
            targetContainer.sizeDelta.x + horizontalOffset,
            targetContainer.sizeDelta.y + verticalOffset
            );

        // Sizes are compared before clamping, so a target whose offset size exceeds the maximum is
        // clamped again every frame.
        if (m_rectTransform.sizeDelta == size)
            return;

        // Width and height are kept between zero and the configured maximums.
        size.x = Mathf.Clamp(size.x, 0, maxHorizontalOffset);
        size.y = Mathf.Clamp(size.y, 0, maxVerticalOffset);

        m_rectTransform.sizeDelta = size;
    }
}
