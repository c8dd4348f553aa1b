/*
 * Shows the pilot's name, rank, experience and two currency amounts, animating the numbers up from
 * zero whenever Hangar raises its character data event. OnCharacterInfoChange stores the target
 * values in fields, then restarts the Animate coroutine. Each frame, that coroutine calls
 * UpdateAnimation with a curve-shaped progress, and UpdateAnimation interpolates every label
 * between zero and those targets.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class UICharacterPanel : MonoBehaviour {
    /// <summary>
    /// Ссылки на управляемые объекты.
    /// </summary>
    public Text nameLabel, rankLabel;
    public Image expRadialLabel;
    public UIDynamicDescriptionLoader crLabel, cryLabel, expLabel;

    /// <summary>
    /// Скорость и кривая анимации изменения состояния игрока.
    /// </summary>
    public float animationSpeed;
    public AnimationCurve animationCurve;

    /// <summary>
    /// Текущая анимация.
    /// </summary>
    private Coroutine m_currentAnimation = null;

    /// <summary>
    /// Информация о игроке.
    /// </summary>
    private int m_rank;
    private int m_curExp;
    private int m_maxExp;
    private int m_cr;
    private int m_cry;

    /// <summary>
    /// Инициализация при загрузке.
    /// </summary>
    public void Awake() {
        // Subscribed here and removed in OnDestroy, so a destroyed panel is not called back.
        Hangar.onCharacterDataEvent += OnCharacterInfoChange;
        crLabel.Init();
        cryLabel.Init();
        expLabel.Init();
    }

    /// <summary>
    /// При уничтожении объекта.
    /// </summary>
    public void OnDestroy() {
        Hangar.onCharacterDataEvent -= OnCharacterInfoChange;
    }

    /// <summary>
    /// Вызывается при обновлении состояния пилота.
    /// </summary>
    /// <param name="character">Информация о пилоте.</param>
    public void OnCharacterInfoChange(HttpCharacter character) {
        nameLabel.text = character.name;

        var rank = BackendManager.GetRank(UserManager.Instance.userInfo.exp);
        var nextRank = BackendManager.GetNextRank(rank);

        // The rank's name is parsed as the displayed rank number; a non-numeric name throws
        // FormatException.
        m_rank = int.Parse(rank.name);
        // Experience is read from UserManager rather than the event argument and shown relative to
        // the current rank. With a rank threshold of 1000, a next threshold of 1500 and 1200
        // total, m_curExp is 200, m_maxExp is 500 and the radial fill ends at 0.4.
        m_curExp = UserManager.Instance.userInfo.exp - rank.exp;
        m_maxExp = nextRank.exp - rank.exp;
        m_cr = (int)character.credits;
        m_cry = (int)character.crystallit;

        // A running animation is stopped first so two coroutines never write the labels at once;
        // the new one starts again from zero.
        if (m_currentAnimation != null)
            StopCoroutine(m_currentAnimation);
        m_currentAnimation = StartCoroutine(Animate(animationSpeed));
    }

    /// <summary>
    /// Обновляет состояние пилота.
    /// </summary>
    /// <param name="time">Продолжительность анимации.</param>
    IEnumerator Animate(float time) {
        var startTime = Time.time;

		while (Time.time < startTime + time) {
            // Elapsed time divided by duration: with time 2 and 0.5 seconds elapsed, progress is
            // 0.25. A duration of zero or less skips the loop entirely.
            var progress = 1 - (startTime + time - Time.time) / time;
            UpdateAnimation(animationCurve.Evaluate(progress));
            yield return new WaitForEndOfFrame();
        }

        // Puts the labels exactly on the targets, since the last loop frame usually stops short of
        // progress 1.
        UpdateAnimation(animationCurve.Evaluate(1));
    }

    /// <summary>
    /// Обновляет состояние пилота.
    /// </summary>
    /// <param name="progress">Процент выполнения.</param>
    void UpdateAnimation(float progress) {
        rankLabel.text = Mathf.Lerp(0, m_rank, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);

        var curExp = Mathf.Lerp(0, m_curExp, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        var maxExp = m_maxExp.ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        // When the span to the next rank is zero or less, only the current value is shown and the
        // radial fill goes to full.
        var expLabelText = m_maxExp > 0 ? string.Format("{0} / {1}", curExp, maxExp) : curExp.ToString();

        expLabel.SetValue("<b><color=#00B5FFFF>" + LocalizationManager.GetTermTranslation("experience").ToUpper() + ": </color></b>" + expLabelText);
        expRadialLabel.fillAmount = Mathf.Lerp(0, m_maxExp > 0 ? (float)m_curExp / (float)m_maxExp : 1f, progress);

        var cr = Mathf.Lerp(0, m_cr, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        crLabel.SetValue(cr);

        var cry = Mathf.Lerp(0, m_cry, progress).ToString("N0", CultureInfo.CreateSpecificCulture("ru").NumberFormat);
        cryLabel.SetValue(cry);
    }

    public void BuyCRAndCRY() {
        UIGlobalDialogWindow.GlobalNotify(LocalizationManager.GetTermTranslation("alpha-not-available").ToUpper(), LocalizationManager.GetTermTranslation("we-are-working"), LocalizationManager.GetTermTranslation("ok").ToUpper(), null);
    }
}
