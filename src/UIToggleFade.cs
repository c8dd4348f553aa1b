using UnityEngine;
using UnityEngine.UI;

public class UIToggleFade : MonoBehaviour
{
    /// <summary>
    /// объект озрачности содержимого
    /// </summary>
    public CanvasGroup canvasGroup;
    /// <summary>
    /// компонент переключатель
    /// </summary>
    public Toggle toggle;
    /// <summary>
    /// альфа в видимом состоянии
    /// </summary>
    public float maxAlpha;
    /// <summary>
    /// альфа в скрытом состоянии
    /// </summary>
    public float minAlpha;
    /// <summary>
    /// продолжительность анимации в секундах
    /// </summary>
    public float animationLength;
    /// <summary>
    /// формула альфа анимации
    /// </summary>
    public AnimationCurve animationCurve;
    //процесс анимации
    private Coroutine m_fadeContentAnimation;

    #region Methods

    public void Start()
    {
        toggle.onValueChanged.AddListener(OnToggleChanged);
        // Sets the starting alpha instantly so the panel does not fade in on first show.
        canvasGroup.alpha = (toggle.isOn ? maxAlpha : minAlpha);
    }

    /// <summary>
    /// метод обропаботчик событий кнопок переключения
    /// </summary>
    /// <param name="active"></param>
    public void OnToggleChanged(bool active)
    {
        // Stops a running fade first so two coroutines never fight over the same alpha.
        if (m_fadeContentAnimation != null) StopCoroutine(m_fadeContentAnimation);
        float targetAlpha = maxAlpha;
        if (!active) targetAlpha = minAlpha;
        m_fadeContentAnimation = StartCoroutine(FadeContentAnimation(animationLength, targetAlpha));
    }

    /// <summary>
    /// анимация изменения альфы анимации
    /// </summary>
    /// <param name="animationLength">продолжительность анимации в секундах</param>
    /// <param name="targetAlpha">целевая альфа</param>
    /// <returns></returns>
    public System.Collections.IEnumerator FadeContentAnimation(float animationLength, float targetAlpha)
    {
        float startTime = Time.time;
        // With a zero or negative length the loop never runs and alpha jumps straight to the
        // target.
        while (startTime + animationLength > Time.time)
        {
            float animationProgress = (Time.time - startTime) / animationLength;
            // Lerps from the current alpha, not the start alpha, so each frame moves a
            // curve-weighted share of the remaining gap and the curve shapes the easing, not the
            // exact path.
            canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, targetAlpha, animationCurve.Evaluate(animationProgress));
            yield return null;
        }
        // Snaps to the exact target because the last loop frame can end short of it.
        canvasGroup.alpha = targetAlpha;
    }
    #endregion
}
