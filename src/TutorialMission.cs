/*
 * Runs a linear, step-by-step flight and combat tutorial on top of SingleMissionManager. Each step
 * is a TutorialState value, and OnButtonPressed is the single place that moves to the next one.
 * Steps come in pairs: an intro step shows an info panel and waits for the action button, and the
 * step after it unlocks some PlayerInput controls and arms a scene trigger. Each trigger's
 * completion handler waits a short delay and then calls OnButtonPressed(null) itself. Per-step
 * timers run through Corousync, and analytics events go to AppMetrica; the finish step hands the
 * button over to OnMissionComplete.
 */
using UnityEngine;
using System.Collections;
using I2.Loc;

/// <summary>
/// Scene references for the panels, helpers and triggers are all dereferenced without null checks,
/// so every one must be assigned in the inspector before the mission starts.
/// </summary>
public class TutorialMission : SingleMissionManager
{
    public UIActionButton actionButton;

    /// <summary>
    /// Starts at welcome, and OnButtonPressed only ever increments it. The first button press
    /// therefore goes straight to getDevice.
    /// </summary>
    public TutorialState currentState = TutorialState.welcome;

    /// <summary>
    /// Hidden together with the mission panel in the step run before every state change.
    /// </summary>
    public TutorialHelpersContainer helpers;

    /// <summary>
    /// Info panels, one per intro step, each turned on only by its own case in the switch and
    /// turned off again by HideAllInfo.
    /// </summary>
    public GameObject welcome;
    public GameObject device;
    public GameObject direction;
    /// <summary>
    /// The "Helper" objects are shown during the interactive step that follows their panel;
    /// directionHelper is also reused for the lock-and-hold step.
    /// </summary>
    public GameObject directionHelper;
    public GameObject throttle;
    public GameObject throttleHelper;

    public GameObject forsage;
    public GameObject forsageHelper;

    public GameObject stop;
    public GameObject stopHelper;

    public GameObject navigation;

    public GameObject firingRange;
    public GameObject targetLocking;
    public GameObject aimming;
    public GameObject lockAndHoldTrainingTarget;

    public GameObject attackTheTarget;
    public GameObject attackTheTargetHelper;

    public GameObject weaponsReloading;
    public GameObject weaponsReloadingHelper;

    public GameObject attackMovingTarget;

    public GameObject weaponOverheating;
    public GameObject trainingBattle;

    public GameObject endTutorial;
    public GameObject finish;

    /// <summary>
    /// Triggers are armed by calling Init with completion handlers defined further down this class;
    /// each handler advances the tutorial after a delay.
    /// </summary>
    public TutorialPlayerDirection directionTrigger;
    public ThrottleTrigger throttleTrigger;
    public ThrottleTrigger stopTrigger;
    public ForsageTrigger forsageTrigger;
    public ShipDeathTrigger shipDestroyTrigger;
    public LockTargetTrigger lockTrigger;
    public ReloadTrigger reloadTrigger;
    public PathPointController pathPointController;

    /// <summary>
    /// Starts inactive as far as this class is concerned: it is activated, shown, selected and
    /// armed only in the toFiringRangeProcess step.
    /// </summary>
    public PathPointTrigger fireRangePoint;

    /// <summary>
    /// Used as the aim point for the targetLocking step and as the spawn origin of the training
    /// target.
    /// </summary>
    public Transform fireRange;

    /// <summary>
    /// Static, so subscribers outlive any single instance; it is raised with the new state each
    /// time OnButtonPressed advances, but not for the extra increment made inside the
    /// lockAndHoldTrainingTargetProcess step.
    /// </summary>
    public static System.Action<TutorialState> TutorialChangeEvent;

    /// <summary>
    /// Count of calls to OnMovedTargetsDestroy; it is never reset, so it keeps counting past three.
    /// </summary>
    private int m_movedTargetsCount;

    private int m_attackedTargetsCount;

    /// <summary>
    /// The numeric order is the tutorial order: OnButtonPressed advances with += 1, so inserting or
    /// reordering members changes which step follows which. Most intro states are followed by a
    /// process state that is left through a trigger callback rather than the button.
    /// </summary>
    public enum TutorialState
    {
        welcome = 0,
        getDevice = 1,
        changeDirection = 2,
        changingDirection = 3,
        changeThrottle = 4,
        changingThrottle = 5,
        changeForsage = 6,
        changingForsage = 7,
        navigationStart = 8,
        navigationProcess = 9,
        toFiringRange = 10,
        toFiringRangeProcess = 11,
        targetLocking = 12,
        aimming = 13,
        lockAndHoldTrainingTarget = 14,
        lockAndHoldTrainingTargetProcess = 15,
        attackTheTarget = 16,
        attackingTheTarget = 17,
        weaponsReloading = 18,
        weaponsReloadingProcess = 19,
        endTutorial = 20,
        finish = 21
    }

    /// <summary>
    /// Arms the button, shows the welcome panel, and starts both the whole-tutorial timer and a
    /// timer named after the current state. OnButtonPressed stops that per-state timer by the same
    /// name, so the two must stay in step.
    /// </summary>
    public override void OnMissionStart()
    {
        actionButton.SetCallback(OnButtonPressed);
        welcome.SetActive(true);

        Show();

        Corousync.StartTimer("tutorialFull");
        Corousync.StartTimer(currentState.ToString());
    }

    /// <summary>
    /// Advances exactly one state per call, whether it is called by the action button or, with null
    /// parameters, by a trigger handler after its delay.
    /// </summary>
    public void OnButtonPressed(Hashtable buttonParams)
    {
        // Clearing the callback first means repeated taps while the panel is hiding cannot advance
        // more than one step; each case that waits for the button sets the callback again.
        actionButton.SetCallback(null);

                // The timer name is read before the increment, so the timer stopped is the one for
                // the step being left. Example: leaving changeThrottle stops "changeThrottle" and
                // starts "changingThrottle".
                string timerName = currentState.ToString();

                AppMetrica.Instance.ReportEvent("Tutorial Step 0");
                Corousync.StopTimer(timerName);
                currentState += 1;
                Corousync.StartTimer(currentState.ToString());

                if (TutorialChangeEvent != null)
                {
                    TutorialChangeEvent(currentState);
                }
                
        // The switch below is passed to Corousync.WaitForComplete as its delegate, together with a
        // step that hides the helpers and calls Hide(0.5f, callback) with the callback it is
        // given. The new state's content is therefore set up by that delegate, not inline here.
        Corousync.WaitForComplete(
                    delegate
                    {
                        // Cases that call actionButton.SetCallback and Show wait for the button.
                        // Cases that only unblock input and Init a trigger wait for that trigger's
                        // handler, which calls OnButtonPressed(null) to move on.
                        switch (currentState)
                        {
                            // Reached only if currentState was below welcome before the increment,
                            // since welcome is the lowest value.
                            case TutorialState.welcome:
                                HideAllInfo();
                                welcome.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 1");
                                break;
                            case TutorialState.getDevice:
                                HideAllInfo();
                                device.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 2");
                                break;
                            case TutorialState.changeDirection:
                                HideAllInfo();
                                direction.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 3");
                                break;
                            // Calling the count handler with 0 right away shows the initial "1 of
                            // N" progress text before the trigger reports anything.
                            case TutorialState.changingDirection:
                                HideAllInfo();
                                directionTrigger.Init(DirectionTriggerCountHandler, DirectionTriggerComplete);
                                DirectionTriggerCountHandler(0);
                                directionHelper.SetActive(true);
                                PlayerInput.Instance.blockControl = false;
                                AppMetrica.Instance.ReportEvent("Tutorial Step 4");
                                break;
                            // Before the panel is shown, the ship is pointed forward with zero
                            // throttle and steering is blocked, which resets whatever the player
                            // did in the previous free-flight step.
                            case TutorialState.changeThrottle:
                                HideAllInfo();
                                PlayerInput.Instance.SetDirection(Vector3.forward);
                                PlayerInput.Instance.SetThrottleForce(0);
                                throttle.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                PlayerInput.Instance.blockControl = true;
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 5");
                                break;
                            // Unblocks steering and throttle, re-initialises the HUD control
                            // cursor, and prompts the player on the combat message line;
                            // throttleTrigger then calls OnThrottleComplete.
                            case TutorialState.changingThrottle:
                                HideAllInfo();
                                PlayerInput.Instance.blockControl = false;
                                PlayerInput.Instance.blockThrottle = false;
                                HUDController.Instance.controlCursor.Init();
                                HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("set-throttle-to-99"), string.Empty);
                                throttleTrigger.Init(OnThrottleComplete);
                                throttleHelper.SetActive(true);
                                AppMetrica.Instance.ReportEvent("Tutorial Step 6");
                                break;
                            // Resets direction and throttle as in changeThrottle, and additionally
                            // blocks the throttle again before explaining forsage.
                            case TutorialState.changeForsage:
                                HideAllInfo();
                                PlayerInput.Instance.SetDirection(Vector3.forward);
                                PlayerInput.Instance.SetThrottleForce(0);
                                PlayerInput.Instance.blockControl = true;
                                PlayerInput.Instance.blockThrottle = true;
                                forsage.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 7");
                                break;
                            case TutorialState.changingForsage:
                                HideAllInfo();
                                HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("use-forsage"), string.Empty);
                                PlayerInput.Instance.blockControl = false;
                                PlayerInput.Instance.blockThrottle = false;
                                PlayerInput.Instance.blockForsage = false;
                                HUDController.Instance.controlCursor.Init();
                                forsageTrigger.Init(OnForsageComplete);
                                forsageHelper.SetActive(true);
                                AppMetrica.Instance.ReportEvent("Tutorial Step 8");
                                break;
                            // Aims the ship from its current position toward the first path point.
                            // pathPoints must contain at least one element, or the index throws.
                            case TutorialState.navigationStart:
                                HideAllInfo();
                                PlayerInput.Instance.SetDirection(pathPointController.pathPoints[0].transform.position - PlayerInput.Instance.spaceShip.transform.position);
                                navigation.SetActive(true);
                                PlayerInput.Instance.SetThrottleForce(0);
                                PlayerInput.Instance.blockControl = true;
                                PlayerInput.Instance.blockThrottle = true;
                                PlayerInput.Instance.blockForsage = true;
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 9");
                                break;
                            // Progress text starts at point 1; pathPointController reports further
                            // counts to PathPointTriggerCountHandler and completion to
                            // PathComplete.
                            case TutorialState.navigationProcess:
                                HideAllInfo();
                                pathPointController.Init(PathPointTriggerCountHandler, PathComplete);
                                PathPointTriggerCountHandler(0);
                                PlayerInput.Instance.blockControl = false;
                                PlayerInput.Instance.blockThrottle = false;
                                PlayerInput.Instance.blockForsage = false;
                                HUDController.Instance.controlCursor.Init();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 10");
                                break;
                            case TutorialState.toFiringRange:
                                HideAllInfo();
                                firingRange.SetActive(true);
                                PlayerInput.Instance.SetThrottleForce(0);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 11");
                                break;
                            // The shooting-range marker is activated, shown, selected and armed
                            // here; OnFireRangePoint advances once the player reaches it.
                            case TutorialState.toFiringRangeProcess:
                                HideAllInfo();
                                PlayerInput.Instance.blockControl = false;
                                PlayerInput.Instance.blockThrottle = false;
                                PlayerInput.Instance.blockForsage = false;
                                HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("proceed-to-the-shooting-range"), string.Empty);
                                fireRangePoint.gameObject.SetActive(true);
                                fireRangePoint.Show();
                                fireRangePoint.Select();
                                fireRangePoint.Init(OnFireRangePoint);
                                AppMetrica.Instance.ReportEvent("Tutorial Step 11");
                                break;
                            // Unlike the other cases, this one does not call HideAllInfo; it only
                            // clears the combat message, so any panel still active stays on. It
                            // then turns the ship toward fireRange and freezes all controls.
                            case TutorialState.targetLocking:
                                HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();
                                PlayerInput.Instance.SetDirection(fireRange.position - PlayerInput.Instance.spaceShip.transform.position);
                                PlayerInput.Instance.SetThrottleForce(0);
                                PlayerInput.Instance.blockControl = true;
                                PlayerInput.Instance.blockThrottle = true;
                                PlayerInput.Instance.blockForsage = true;
                                targetLocking.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 12");
                                break;
                            case TutorialState.aimming:
                                HideAllInfo();
                                aimming.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 13");
                                break;
                            case TutorialState.lockAndHoldTrainingTarget:
                                HideAllInfo();
                                lockAndHoldTrainingTarget.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 14");
                                break;
                            // Spawns the training target 100 units along world X from fireRange
                            // with fireRange's rotation, makes it non-passive and initialises it
                            // around its own position with a value of 500. Its charge damage is
                            // set to 1 half a second later.
                            case TutorialState.lockAndHoldTrainingTargetProcess:
                                HUDController.Instance.controlCursor.Init();
                                HideAllInfo();
                                directionHelper.SetActive(true);
                                HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("lock-and-hold-the-training-target"), string.Empty);
                                PlayerInput.Instance.blockControl = false;
                                AIShipFighter movedAi = GameNetworking.Instance.SpawnBot(LocalizationManager.GetTermTranslation("training-target"), AIShipFighter.firstRankShipConfig[0], 2, fireRange.position + new Vector3(100, 0, 0), fireRange.rotation).GetComponent<AIShipFighter>();
                                movedAi.passive = false;
                                movedAi.Init(movedAi.transform.position, 500);
                                Corousync.Wait(0.5f, delegate
                                {
                                    movedAi.SetChargeDamage(1);
                                });
                                lockTrigger.Init(OnTargetLock);
                                AppMetrica.Instance.ReportEvent("Tutorial Step 15");
                                // This case advances the state itself without running the switch.
                                // Trace: 15 becomes 16 (attackTheTarget) here, then OnTargetLock's
                                // OnButtonPressed stops the "attackTheTarget" timer and moves to
                                // 17. The attackTheTarget panel case is therefore not run on this
                                // path.
                                Corousync.StopTimer(currentState.ToString());
                                currentState++;
                                Corousync.StartTimer(currentState.ToString());
                                break;
                            case TutorialState.attackTheTarget:
                                HideAllInfo();
                                attackTheTarget.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 16");
                                break;
                            // Shows the helper and prompt, arms shipDestroyTrigger, and unblocks
                            // every control including fire. OnTargetDestroy advances once the
                            // target is destroyed.
                            case TutorialState.attackingTheTarget:
                                HideAllInfo();
                                attackTheTargetHelper.SetActive(true);
								HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("attack-the-target"), string.Empty);
                                shipDestroyTrigger.Init(OnTargetDestroy);
                                PlayerInput.Instance.blockControl = false;
                                PlayerInput.Instance.blockThrottle = false;
                                PlayerInput.Instance.blockForsage = false;
                                PlayerInput.Instance.blockFire = false;
                                AppMetrica.Instance.ReportEvent("Tutorial Step 17");
                                break;
                            // Freezes all controls, fire included, and zeroes the throttle while
                            // the reloading panel is up.
                            case TutorialState.weaponsReloading:
                                HideAllInfo();
                                PlayerInput.Instance.SetThrottleForce(0);
                                PlayerInput.Instance.blockControl = true;
                                PlayerInput.Instance.blockThrottle = true;
                                PlayerInput.Instance.blockForsage = true;
                                PlayerInput.Instance.blockFire = true;
                                weaponsReloading.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 18");
                                break;
                            // Input flags are left as the previous case set them, all blocked,
                            // while reloadTrigger waits for OnReload.
                            case TutorialState.weaponsReloadingProcess:
                                HideAllInfo();
                                HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("reload-your-weapon"), string.Empty);
                                reloadTrigger.Init(OnReload);
                                weaponsReloadingHelper.SetActive(true);
                                AppMetrica.Instance.ReportEvent("Tutorial Step 19");
                                break;
                            case TutorialState.endTutorial:
                                HideAllInfo();
                                PlayerInput.Instance.SetThrottleForce(0);
                                PlayerInput.Instance.blockControl = true;
                                PlayerInput.Instance.blockThrottle = true;
                                PlayerInput.Instance.blockForsage = true;
                                PlayerInput.Instance.blockFire = true;
                                endTutorial.SetActive(true);
                                actionButton.SetCallback(OnButtonPressed);
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 20");
                                break;
                            // The final step rebinds the button to OnMissionComplete and relabels
                            // it with the upper-cased "to-hangar" translation, so pressing it no
                            // longer advances the state.
                            case TutorialState.finish:
                                HideAllInfo();
                                finish.SetActive(true);
                                actionButton.SetCallback(OnMissionComplete);
                                actionButton.SetText(LocalizationManager.GetTermTranslation("to-hangar").ToUpper());
                                Show();
                                AppMetrica.Instance.ReportEvent("Tutorial Step 21 - final");
                                break;
                        }
                },
                new System.Action<System.Action>[]
                {
                    delegate (System.Action callback)
                    {
                        helpers.Hide();
                        Hide(0.5f, callback);
                    }
                });
        }
    
        

    /// <summary>
    /// Deactivates every panel and helper and clears the combat message, so each case can turn on
    /// just its own objects. A new panel or helper field has to be added here too, or it will stay
    /// visible into later steps.
    /// </summary>
    public void HideAllInfo()
    {
        HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();
        welcome.SetActive(false);
        device.SetActive(false);
        direction.SetActive(false);
        throttle.SetActive(false);
        forsage.SetActive(false);
        stop.SetActive(false);
        navigation.SetActive(false);
        firingRange.SetActive(false);
        targetLocking.SetActive(false);
        aimming.SetActive(false);
        lockAndHoldTrainingTarget.SetActive(false);
        attackTheTarget.SetActive(false);
        weaponsReloading.SetActive(false);
        attackMovingTarget.SetActive(false);
        weaponOverheating.SetActive(false);
        trainingBattle.SetActive(false);
        endTutorial.SetActive(false);
        finish.SetActive(false);
        directionHelper.SetActive(false);
        throttleHelper.SetActive(false);
        forsageHelper.SetActive(false);
        stopHelper.SetActive(false);
        attackTheTargetHelper.SetActive(false);
        weaponsReloadingHelper.SetActive(false);
    }

    /// <summary>
    /// The trigger's count is zero-based and is shown one-based. Example: 0 with three
    /// activationTargets gives the translated text for "points 1 of 3".
    /// </summary>
    public void DirectionTriggerCountHandler(int pointsCount)
    {
        HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("aim-your-ship-at-the-marked-points"), string.Format("{0} {1} {2} {3}", LocalizationManager.GetTermTranslation("points"), pointsCount + 1, LocalizationManager.GetTermTranslation("of"), directionTrigger.activationTargets.Length));
    }

    /// <summary>
    /// Disabling the trigger component stops it from reporting again before the delayed advance one
    /// second later.
    /// </summary>
    public void DirectionTriggerComplete()
    {
        HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();
        directionTrigger.enabled = false;

        Corousync.Wait(1.0f, 
            delegate
            {
                OnButtonPressed(null); 
            }
       );
    }

    /// <summary>
    /// Waits two seconds after the throttle goal is met before advancing to changeForsage.
    /// </summary>
    public void OnThrottleComplete()
    {
        Corousync.Wait(2.0f, 
            delegate 
            {
                OnButtonPressed(null); 
            }
       );
    }

    /// <summary>
    /// Waits two seconds after the range point is reached, then advances to targetLocking.
    /// </summary>
    public void OnFireRangePoint()
    {
        Corousync.Wait(2.0f, 
            delegate 
            {
                OnButtonPressed(null); 
            }
       );
    }

    /// <summary>
    /// Waits three seconds of forsage flight before advancing to navigationStart.
    /// </summary>
    public void OnForsageComplete()
    {
        Corousync.Wait(3.0f, 
            delegate 
            {
                OnButtonPressed(null); 
            }
       );
    }

    /// <summary>
    /// Same one-based progress format as DirectionTriggerCountHandler, using the number of
    /// pathPoints as the total.
    /// </summary>
    public void PathPointTriggerCountHandler(int pointsCount)
    {
        HUDController.Instance.hudCombatStatistics.combatMessage.ShowMessage(LocalizationManager.GetTermTranslation("move-to-the-marked-point"), string.Format("{0} {1} {2} {3}", LocalizationManager.GetTermTranslation("points"), pointsCount + 1, LocalizationManager.GetTermTranslation("of"), pathPointController.pathPoints.Length));
    }

    /// <summary>
    /// Disables the path controller so it cannot fire again, then advances one second later.
    /// </summary>
    public void PathComplete()
    {
        HUDController.Instance.hudCombatStatistics.combatMessage.HideMessage();
        pathPointController.enabled = false;
        Corousync.Wait(1.0f, 
            delegate 
            { 
                OnButtonPressed(null); 
            }
       );
    }

    /// <summary>
    /// After three seconds it advances, then destroys the lock trigger's whole GameObject so the
    /// lock cannot be reported a second time.
    /// </summary>
    public void OnTargetLock()
    {
        Corousync.Wait(3.0f, 
            delegate 
            { 
                OnButtonPressed(null); 
                Destroy(lockTrigger.gameObject); 
            }
       );
    }

    /// <summary>
    /// Destroys only the ShipDeathTrigger component, not its GameObject, after advancing to
    /// weaponsReloading.
    /// </summary>
    public void OnTargetDestroy()
    {
        Corousync.Wait(1.0f, 
            delegate 
            { 
                OnButtonPressed(null); 
                Destroy(shipDestroyTrigger); 
            }
       );
    }

    /// <summary>
    /// Schedules an advance on the third call and on every call after it, because the check is
    /// &gt;= 3 and the counter is never reset.
    /// </summary>
    public void OnMovedTargetsDestroy()
    {
        m_movedTargetsCount++;
        if (m_movedTargetsCount >= 3)
        {
            Corousync.Wait(1.0f, 
                delegate 
                { 
                    OnButtonPressed(null); 
                }
           );
        }
    }

    /// <summary>
    /// Same threshold rule as OnMovedTargetsDestroy, with its own separate counter.
    /// </summary>
    public void OnAttackedTargetsDestroy()
    {
        m_attackedTargetsCount++;
        if (m_attackedTargetsCount >= 3)
        {
            Corousync.Wait(1.0f,
                delegate 
                {
                    OnButtonPressed(null); 
                }
           );
        }
    }

    /// <summary>
    /// The reload trigger's GameObject is destroyed only if the reference still compares non-null
    /// under Unity's equality, so a trigger that was already destroyed is skipped.
    /// </summary>
    public void OnReload()
    {
        Corousync.Wait(1.0f,
            delegate 
            { 
                OnButtonPressed(null);
                if (reloadTrigger != null)
                {
                    Destroy(reloadTrigger.gameObject);
                }
            }
       );
    }

    /// <summary>
    /// Stops the timer for the finish state, hides the mission and clears selfServer. Only the
    /// first completion, when no "tutorial" PlayerPrefs key exists yet, records the key and moves
    /// on. When the key is already present, nothing happens after the hide.
    /// </summary>
    public void OnMissionComplete(Hashtable buttonParams)
    {
        AppMetrica.Instance.ReportEvent("Tutorial Step Completed");
        Corousync.StopTimer(currentState.ToString());
        Hide();
        GameNetworking.Instance.selfServer = false;
        if (!PlayerPrefs.HasKey("tutorial"))
        {
            // The stored value is just a marker; the check above only tests whether the key
            // exists.
            PlayerPrefs.SetString("tutorial", "true");
            Debug.Log("TUTORIAL IS COMPLETED!");
            // start screen
            UIGlobalScreenFade.FadeTo(1, 1, 

                    delegate
                    {
                        // After the fade completes, the start-screen scene is loaded
                        // asynchronously. The host is stopped inside the load callback, just
                        // before the new scene is allowed to activate.
                        ApplicationManager.Instance.LoadLevelAsync("start-screen", delegate (AsyncOperation asyncOperation)
                        {
                            GameNetworking.Instance.StopHost();
                            asyncOperation.allowSceneActivation = true;
                        });
                });
        }
    }
}
