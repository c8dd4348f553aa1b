/*
 * Manages the local player's persistent HUD warnings for target lock, fire on board, incoming
 * threat and warp. Init subscribes to the player ship's events. Each handler creates a message
 * through CreateMessage and keeps it in a matching field, so the later off event can hide it with
 * CustomHide(0) and clear the field. One threat message is shared by all aggressors in
 * m_aggressors. Update drops aggressors whose objects are gone and toggles the lock message and
 * in-range sound by distance, and OnDestroyTarget clears every message at once.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System;

public class HUDMessages : MonoBehaviour
{
    public enum MessageType { info, warrning }

    public UIKillLogText textTemplate;

    public UIKillLogText readyToLaunchRemoveCallbak;
    public UIKillLogText targetIsLostRemoveCallbak;
    public UIKillLogText fireRemoveCallbak;
    public UIKillLogText threatRemoveCallback;
    public UIKillLogText warpRemoveCallback;

    public SFXPlayer lockedAudio;
    public SFXPlayer inFireRangeAudio;
    public SFXPlayer threatAudio;

    private SpaceObject m_target;
    /// <summary>
    /// Keyed by aggressor netId, and the value is the local object found when the lock began; Unity
    /// reports it as null once destroyed, or if it was never found, and Update then expires the
    /// entry.
    /// </summary>
    private Dictionary<NetworkInstanceId, GameObject> m_aggressors = new Dictionary<NetworkInstanceId, GameObject>();

    public void Init()
    {
        PlayerInput.Instance.spaceShip.SetTargetEvent += CreateTargetIsLockedMessage;
        PlayerInput.Instance.spaceShip.UnsetTargetEvent += CreateTargetIsLostMessage;
        PlayerInput.Instance.spaceShip.FireOnBoardEvent += CreateFireMessage;
        PlayerInput.Instance.spaceShip.DestroyShipEvent += OnDestroyTarget;
        PlayerInput.Instance.spaceShip.networkBehaviour.LockingEvent += CreateThreatMessage;
    }

    public void OnDestroy()
    {
        PlayerInput.Instance.spaceShip.SetTargetEvent -= CreateTargetIsLockedMessage;
        PlayerInput.Instance.spaceShip.UnsetTargetEvent -= CreateTargetIsLostMessage;
        PlayerInput.Instance.spaceShip.FireOnBoardEvent -= CreateFireMessage;
        PlayerInput.Instance.spaceShip.DestroyShipEvent -= OnDestroyTarget;
        PlayerInput.Instance.spaceShip.networkBehaviour.LockingEvent -= CreateThreatMessage;
        // Handlers are detached before the references are dropped, so no event can recreate a
        // message afterwards.
        readyToLaunchRemoveCallbak = null;
        targetIsLostRemoveCallbak = null;
        fireRemoveCallbak = null;
        threatRemoveCallback = null;
    }

    /// <summary>
    /// Fires when the player's own ship is destroyed: every tracked message hides immediately, and
    /// clearing m_target stops Update's range checks.
    /// </summary>
    public void OnDestroyTarget()
    {
        lockedAudio.Stop();
        inFireRangeAudio.Stop();
        m_target = null;

        if (targetIsLostRemoveCallbak != null)
        {
            targetIsLostRemoveCallbak.CustomHide(0.0f);
            targetIsLostRemoveCallbak = null;
        }

        if (readyToLaunchRemoveCallbak != null)
        {
            readyToLaunchRemoveCallbak.CustomHide(0.0f);
            readyToLaunchRemoveCallbak = null;
        }

        if (fireRemoveCallbak != null)
        {
            fireRemoveCallbak.CustomHide(0.0f);
            fireRemoveCallbak = null;
        }

        if (threatRemoveCallback != null)
        {
            threatRemoveCallback.CustomHide(0.0f);
            threatRemoveCallback = null;
        }

        if (warpRemoveCallback != null)
        {
            warpRemoveCallback.CustomHide(0.0f);
            warpRemoveCallback = null;
        }
    }

    public void CreateTargetIsLockedMessage(SpaceObject target)
    {
        // Only one lock message exists at a time, and a further SetTargetEvent while locked keeps
        // the first target in m_target.
        if (readyToLaunchRemoveCallbak == null)
        {
            lockedAudio.Play();

            // These messages are hidden explicitly through the stored reference, not by waiting
            // out the 9999 delay.
            readyToLaunchRemoveCallbak = CreateMessage(I2.Loc.LocalizationManager.GetTermTranslation("ready-to-launch"), MessageType.info, 9999);
            m_target = target;

            if (targetIsLostRemoveCallbak != null)
            {
                targetIsLostRemoveCallbak.CustomHide(0.0f);
                targetIsLostRemoveCallbak = null;
            }
        }
    }

    public void CreateTargetIsLostMessage(SpaceObject target)
    {
        // A lost event with no lock message shown does nothing, and the target argument is not
        // compared with m_target.
        if (readyToLaunchRemoveCallbak != null)
        {
            inFireRangeAudio.Stop();
            lockedAudio.Stop();

            readyToLaunchRemoveCallbak.CustomHide(0.0f);
            readyToLaunchRemoveCallbak = null;

            m_target = null;
        }
    }

    public void CreateFireMessage(bool fire)
    {
        if (fire)
        {
            fireRemoveCallbak = CreateMessage(I2.Loc.LocalizationManager.GetTermTranslation("onboard-fire"), MessageType.warrning, 9999);
        }
        else
        {
            if (fireRemoveCallbak != null)
            {
                fireRemoveCallbak.CustomHide(0.0f);
                fireRemoveCallbak = null;
            }
        }
    }

    public void CreateThreatMessage(bool threat, NetworkInstanceId aggressorNetId)
    {
        if (threat)
        {
            // The message and the voice alert come only with the first aggressor, and later
            // aggressors just play the lock sound.
            if (m_aggressors.Count == 0)
            {
                threatRemoveCallback = CreateMessage(I2.Loc.LocalizationManager.GetTermTranslation("a-threat"), MessageType.warrning, 9999);
                VoiceController.PlayVoice("alert", PlayerInput.Instance.spaceShip.faction, 1, true);
            }

            // A repeated lock event from the same aggressor is ignored, so the count stays the
            // number of distinct ships.
            if(!m_aggressors.ContainsKey(aggressorNetId))
            {
                threatAudio.Play();
                m_aggressors.Add(aggressorNetId, ClientScene.FindLocalObject(aggressorNetId));
            }
        }
        else
        {
            if(m_aggressors.ContainsKey(aggressorNetId))
            {
                threatAudio.Stop();
                m_aggressors.Remove(aggressorNetId);
            }

            // With two ships locking, the first release stops the sound but keeps the message, and
            // the second release hides it.
            if (threatRemoveCallback != null && m_aggressors.Count == 0)
            {
                threatRemoveCallback.CustomHide(0.0f);
                threatRemoveCallback = null;
            }
        }
    }

    /// <summary>
    /// Hides the threat message without touching m_aggressors, so a later threat event recreates it
    /// only if the dictionary is empty.
    /// </summary>
    public void RemoveThreatMessage()
    {
        if (threatRemoveCallback != null)
        {
            threatRemoveCallback.CustomHide(0.0f);
            threatRemoveCallback = null;
        }
    }

    public void CreateWarpMessage(bool warp)
    {
        // A repeated warp=true while the message is already shown falls into the else branch,
        // which hides it.
        if (warp && warpRemoveCallback == null)
        {
            warpRemoveCallback = CreateMessage(I2.Loc.LocalizationManager.GetTermTranslation("hyperdrive-is-active"), MessageType.info, 9999);
        }
        else
        {
            if (warpRemoveCallback != null)
            {
                warpRemoveCallback.CustomHide(0.0f);
                warpRemoveCallback = null;
            }
        }
    }

    public UIKillLogText CreateMessage(string message, MessageType msgType, float delay)
    {
        // Every message is a fresh clone set at its parent's origin with unit scale and no
        // rotation, and its text is upper-cased.
        var msg = Instantiate<UIKillLogText>(textTemplate);
        msg.SetDelay(delay, true);
        msg.transform.SetParent(transform);
        msg.transform.localPosition = Vector3.zero;
        msg.transform.localScale = new Vector3(1, 1, 1f);
        msg.transform.localRotation = Quaternion.identity;
        msg.Init(message.ToUpper());

        // The colour of the current HUD customization preset is applied only when the component,
        // the controller and the preset all exist.
        var customizeHUD = msg.GetComponent<HUDCustomizeElement>();
        if (customizeHUD != null)
        {
            var customizeHUDController = HUDCustomizeController.Instance;
            if (customizeHUDController != null)
            {
                var currentCustomizeHUDPreset = customizeHUDController.GetCurrentPreset();
                if (currentCustomizeHUDPreset != null)
                {
                    customizeHUD.SetColor(currentCustomizeHUDPreset.GetColor());
                }
            }
        }

        var animator = msg.GetComponent<Animator>();
        animator.SetBool("show", true);

        // Info messages reuse the "reloading" animator trigger and warnings reuse "overheating".
        switch (msgType)
        {
            case MessageType.info:
                animator.SetTrigger("reloading");
                break;
            case MessageType.warrning:
                animator.SetTrigger("overheating");
                break;
        }

        return msg;
    }

    public void Update()
    {
        if (m_aggressors.Count > 0)
        {
            // The dictionary can't be changed while it is being enumerated, so the removal runs
            // after the loop. With several destroyed aggressors only the last one found is removed
            // each frame.
            var netId = new NetworkInstanceId();
            var needRemoveMessage = false;
            foreach (var key in m_aggressors.Keys)
            {
                if (m_aggressors[key] == null)
                {
                    needRemoveMessage = true;
                    netId = key;
                }
            }

            if(needRemoveMessage)
            {
                CreateThreatMessage(false, netId);
            }
        }

        if (m_target != null)
        {
            // Within 700 units the in-range sound is restarted whenever it stops and the lock
            // message is shown. Beyond that the message is only animated out and stays in its
            // field, so coming back into range shows it again.
            if (Vector3.Distance(SpaceShipNetworkBehaviour.Local.transform.position, m_target.transform.position) < 700f)
            {
                if(!inFireRangeAudio.audioSource.isPlaying)
                {
                    inFireRangeAudio.Play();
                }

                if (readyToLaunchRemoveCallbak != null && !readyToLaunchRemoveCallbak.anim.GetBool("show"))
                {
                    readyToLaunchRemoveCallbak.anim.SetBool("show", true);
                }

            }
            else
            {
                if (readyToLaunchRemoveCallbak != null && readyToLaunchRemoveCallbak.anim.GetBool("show"))
                {
                    inFireRangeAudio.Stop();
                    readyToLaunchRemoveCallbak.anim.SetBool("show", false);
                }
            }

        }
    }
}
