/*
 * Drives the in-level interface on top of the main camera: the unit purchase buttons, skill
 * buttons, menu buttons, money balance, stage timer and every modal popup. Awake subscribes to the
 * static Game events, and those handlers build the interface when a level starts, show and remove
 * popups on pause, exit, win and loss, and start skill button cooldowns. Update watches the
 * camera's orthographic size and the level budget, and re-lays out the buttons or redraws the
 * balance only when those values change. Button clicks go to the controller singletons, whose
 * resulting events come back into the parameterless handlers here. OnDestroy undoes the
 * subscriptions and releases references.
 */
using Bravelio.Ads;
using Bravelio.Collections;
using Bravelio.Controllers;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Blockers;
using Bravelio.Entities.Game;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Sounds;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using Bravelio.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameGUIBehaviour : MonoBehaviour
{
    /// <summary>
    /// Signature of the per-object callback that doForGameObjects applies, used for unparenting and
    /// for enabling or disabling buttons.
    /// </summary>
    delegate void GameObjectHandler(GameObject inGameObject);
    delegate void ButtonPositionHandler(GameObject inGameObject, float inScale, float inScreenScale, int inPlace);

    /// <summary>
    /// Layout values are in screen pixels for a 1280x800 reference screen and are multiplied by a
    /// scale factor at layout time; the *_DEPTH values are distances in front of the camera's near
    /// plane or position.
    /// </summary>
    const float UNIT_BUTTONS_LEFT = 100f;
    const float UNIT_BUTTONS_BOTTOM = 70f;
    const float UNIT_BUTTONS_STEP = 140f;
    const float SKILL_BUTTONS_LEFT = 80f;
    const float SKILL_BUTTONS_TOP = 80f;
    const float SKILL_BUTTONS_STEP = 100f;
    const float BUTTONS_STEP = 70f;
    const float BUTTONS_PADDING = 50f;
    const float FXS_DEPTH = 70f;
    const float FOOTER_DEPTH = 50f;
    const float BUTTONS_DEPTH = 40f;
    const float BALANCE_DEPTH = 40f;

    [SerializeField]
    private Material mainMaterial;
    [SerializeField]
    private Material menusMaterial;
    [SerializeField]
    private GUISkin popupSkin;
    [SerializeField]
    private GameObject unitButtonPrefab;
    [SerializeField]
    private GameObject skillButtonPrefab;
    [SerializeField]
    private GameObject showUpLevelPrefab;
    [SerializeField]
    private GameObject aimingPrefab;
    [SerializeField]
    private GameObject placingPrefab;
    [SerializeField]
    private GameObject buttonPrefab;
    [SerializeField]
    private GUIText balanceText;
    [SerializeField]
    private GUITimer stageTimerScript;
    [SerializeField]
    private FooterBehaviour footerBehaviour;

    /// <summary>
    /// Only one popup exists at a time; intro, pause, exit, level-complete and game-over popups all
    /// use this field, and disposePopup or onStarted destroy whatever it holds.
    /// </summary>
    private GameObject popup;
    private CommonButtonBehaviour speedUpButtonScript;
    private GameObject[] menuButtons;
    private GameObject[] skillButtons;
    private GameObject[] unitButtons;
    private ShowUpBehaviour showUpScript;
    private Camera mainCamera;
    private IGame game;
    /// <summary>
    /// Starts at 0, so the first Update with a non-zero orthographic size always runs a layout
    /// pass.
    /// </summary>
    private float prevOrthoSize;
    /// <summary>
    /// Last budget written to balanceText; starting at 0 means the text is first written once the
    /// budget differs from 0.
    /// </summary>
    private float prevBalance;
    /// <summary>
    /// Screen width relative to the 1280-pixel reference, e.g. a 1920-wide screen gives 1.5.
    /// </summary>
    private float interface_scale;

    private void Awake()
    {
        interface_scale = Screen.width / 1280f;
        game = GameCreator.Instance.Game;
        // Game events are static, so every subscription here must be matched in OnDestroy or the
        // handlers would keep being called after this object is gone.
        Game.IntroduceLevelEvent += onIntroducing;
        Game.PauseEvent += onPaused;
        Game.ResumeEvent += onResumed;
        Game.StartLevelEvent += onStarted;
        Game.LevelCompleteEvent += onLevelComplete;
        Game.GameOverEvent += onGameOver;
        Game.BaseHarmedEvent += onBaseHarmed;
        Game.StartExitEvent += onExitStarted;
        Game.CancelExitEvent += onExitCancelled;
        Game.CancelAllSkillsEvent += onAllSkillsCancelled;
        // Skill events go to one of three handlers: aiming skills show a target effect at the
        // point, mines show a placing effect, and the rest only start the button's cooldown.
        Game.ArtilleryEvent += onSkillWithAimingApplying;
        Game.MinesEvent += onSkillWithPlacingApplying;
        Game.UniqueUnitEvent += onSkillApplying;
        Game.BackupEvent += onSkillApplying;
        Game.GasEvent += onSkillWithAimingApplying;
        Game.DeathRayEvent += onSkillWithAimingApplying;
        Game.RageStartEvent += onSkillApplying;
        Game.BlackoutStartEvent += onSkillWithAimingApplying;
        mainCamera = Camera.mainCamera;
    }

    private void Update()
    {
        // Re-layout only when the camera zoom changes, which avoids repositioning every button
        // each frame.
        if (mainCamera.orthographicSize != prevOrthoSize)
        {
            handleScreenScale(mainCamera);
        }
        // The balance text is left unchanged while the game is paused, and is rewritten only when
        // the budget actually changes.
        if (!game.State.IsAnyPause && PlayerInfo.Instance.CurrentLevelBudget != prevBalance)
        {
            prevBalance = PlayerInfo.Instance.CurrentLevelBudget;
            balanceText.text = prevBalance.ToString();
        }
    }

    private void handleScreenScale(Camera inMainCam)
    {
        // Ratio of the camera's visible world width to the 1280 reference, used as the world scale
        // of buttons and timer; e.g. orthographic size 400 with aspect 1.6 gives 400*1.6*2/1280 =
        // 1.
        float screenScale = inMainCam.orthographicSize * inMainCam.aspect * 2f / 1280f;
        // Stored before laying out so Update does not call this again until the zoom changes.
        prevOrthoSize = inMainCam.orthographicSize;
        updateButtons(screenScale);
        updateTimer(screenScale);
    }

    private void LateUpdate()
    {
        // Escape resumes when paused (through the controller, whose resume event then restores the
        // interface), and otherwise opens the exit confirmation unless the level is already won or
        // lost.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (game.State.IsPaused)
            {
                onResumed(null);
            }
            else if (!game.State.IsLevelComplete && !game.State.IsGameOver)
            {
                exit();
            }
            return;
        }
    }

    private void updateButtons(float inScale)
    {
        // Unit buttons scale by width; skill buttons below switch buttonScale to height/800, and
        // menu buttons reuse whichever value buttonScale holds at that point, so they use the
        // height scale only when skill buttons exist.
        float buttonScale = interface_scale;
        float z = mainCamera.near + BUTTONS_DEPTH;
        if (unitButtons != null)
        {
            for (int i = 0; i < unitButtons.Length; i++)
            {
                // Unit buttons run left to right along the bottom; with scale 1.5 the third button
                // (i = 2) sits at x = 150 + 420 = 570, y = 105 pixels.
                updateButtonPosition<PurchaseButtonBehaviour>(unitButtons[i], inScale, new Vector3(UNIT_BUTTONS_LEFT * buttonScale + UNIT_BUTTONS_STEP * buttonScale * i, UNIT_BUTTONS_BOTTOM * buttonScale, z));
            }
        }
        if (skillButtons != null)
        {
            buttonScale = Screen.height / 800f;
            for (int i = 0; i < skillButtons.Length; i++)
            {
                // Skill buttons form a column down the left edge from 80 pixels below the top; on
                // an 800-high screen (scale 1) the second button (i = 1) is at x = 80, y = 720 -
                // 100 = 620.
                updateButtonPosition<SkillButtonBehaviour>(skillButtons[i], inScale, new Vector3(SKILL_BUTTONS_LEFT * buttonScale, (800f - SKILL_BUTTONS_TOP) * buttonScale - SKILL_BUTTONS_STEP * buttonScale * i, z));
            }
        }
        if (menuButtons != null)
        {
            for (int i = 0; i < menuButtons.Length; i++)
            {
                // Menu buttons run right to left from the top-right corner, each 70 reference
                // pixels further left than the previous one.
                updateButtonPosition<CommonButtonBehaviour>(menuButtons[i], inScale, new Vector3(Screen.width - (BUTTONS_PADDING + BUTTONS_STEP * i) * buttonScale, (800f - BUTTONS_PADDING) * buttonScale, z));
            }
        }
    }

    /// <summary>
    /// Sets world scale from the camera zoom and converts the screen-pixel position (z as distance
    /// from camera) into world space.
    /// </summary>
    private void updateButtonPosition<T>(GameObject inGameObject, float inScale, Vector3 inPosition) where T : ButtonBehaviour
    {
        inGameObject.transform.localScale = new Vector3(inScale, inScale, 1f);
        inGameObject.transform.position = mainCamera.ScreenToWorldPoint(inPosition);
    }

    private void updateTimer(float inScale)
    {
        stageTimerScript.transform.localScale = new Vector3(inScale, inScale, 1f);
        // Keeps the timer at the top centre of the viewport, 40 units in front of the near plane.
        stageTimerScript.transform.position = mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f, mainCamera.near + 40f));
    }

    /// <summary>
    /// Besides unsubscribing, destroys the footer after detaching it, and only detaches the balance
    /// text so it is not destroyed with this object's hierarchy.
    /// </summary>
    private void OnDestroy()
    {
        Game.IntroduceLevelEvent -= onIntroducing;
        Game.PauseEvent -= onPaused;
        Game.ResumeEvent -= onResumed;
        Game.StartLevelEvent -= onStarted;
        Game.LevelCompleteEvent -= onLevelComplete;
        Game.GameOverEvent -= onGameOver;
        Game.BaseHarmedEvent -= onBaseHarmed;
        Game.StartExitEvent -= onExitStarted;
        Game.CancelExitEvent -= onExitCancelled;
        Game.CancelAllSkillsEvent -= onAllSkillsCancelled;
        Game.ArtilleryEvent -= onSkillWithAimingApplying;
        Game.MinesEvent -= onSkillWithPlacingApplying;
        Game.UniqueUnitEvent -= onSkillApplying;
        Game.BackupEvent -= onSkillApplying;
        Game.GasEvent -= onSkillWithAimingApplying;
        Game.DeathRayEvent -= onSkillWithAimingApplying;
        Game.RageStartEvent -= onSkillApplying;
        Game.BlackoutStartEvent -= onSkillWithAimingApplying;
        game = null;
        popupSkin = null;
        if (footerBehaviour != null)
        {
            footerBehaviour.transform.parent = null;
            Destroy(footerBehaviour.gameObject);
            footerBehaviour = null;
        }
        unitButtonPrefab = null;
        disposePopup();
        if (balanceText != null)
        {
            balanceText.transform.parent = null;
        }
        stageTimerScript = null;
        showUpScript = null;
        skillButtons = null;
        unitButtons = null;
        menuButtons = null;
        speedUpButtonScript = null;
    }

    /// <summary>
    /// Creates the sound, pause and fast-forward buttons; their positions here are provisional
    /// because handleScreenScale lays them out again right after onStarted calls this.
    /// </summary>
    private void initializeButtons()
    {
        float buttonScale = Math.Max(1f, interface_scale);
        int j = 0;
        // Start point is the top-right corner inset by the padding; j++ places the buttons 0, 1
        // and 2 steps to the left, scaled by at least 1.
        Vector3 begin = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width - BUTTONS_PADDING, Screen.height - BUTTONS_PADDING, mainCamera.near + 1f));
        menuButtons = new GameObject[]
        {
            attachMainSceneButton(Sounds.MuteSounds ? "images/buttons/mainscene/sound_on" : "images/buttons/mainscene/sound_off", onSoundsClicked, begin + Vector3.left * buttonScale * BUTTONS_STEP * j++),
            attachMainSceneButton("images/buttons/mainscene/pause", onPauseClicked, begin + Vector3.left * buttonScale * BUTTONS_STEP * j++),
            attachMainSceneButton("images/buttons/mainscene/ff", onSpeedClicked, begin + Vector3.left * buttonScale * BUTTONS_STEP * j++)
        };
        // The fast-forward button is last in the array, so this keeps its script for
        // updateSpeedUpButton and for resetting speed when an aiming skill fires.
        speedUpButtonScript = menuButtons[menuButtons.Length - 1].GetComponent<CommonButtonBehaviour>();
    }

    /// <summary>
    /// Builds one menu button from buttonPrefab, binds its icon and click callback, and parents it
    /// to the camera so it moves with the view.
    /// </summary>
    private GameObject attachMainSceneButton(string inViewSrc, Action<CommonButtonBehaviour> inCallback, Vector3 inPosition)
    {
        GameObject gameObject = Instantiate(buttonPrefab) as GameObject;
        CommonButtonBehaviour script = gameObject.GetComponent<CommonButtonBehaviour>();
        script.Initialize("images/main", inViewSrc, inCallback);
        gameObject.transform.position = inPosition;
        gameObject.transform.parent = mainCamera.transform;
        return gameObject;
    }

    private void initializeUnitButtons()
    {
        // One button per army unit slot, skipping empty slots and the unique unit, which has no
        // purchase button.
        UnitInfo[] units = PlayerInfo.Instance.CurrentArmy.Units;
        List<GameObject> unitButtonsList = new List<GameObject>();
        // New buttons are parked far along z until the layout pass in handleScreenScale gives them
        // their real positions.
        Vector3 tmpPosition = new Vector3(0, 0, 10000);
        foreach (UnitInfo unit in units)
        {
            if (unit.Unit != Unit.Null && unit.Unit != Unit.Unique)
            {
                GameObject gameObject = Instantiate(unitButtonPrefab) as GameObject;
                gameObject.transform.position = tmpPosition;
                gameObject.transform.parent = mainCamera.transform;
                PurchaseButtonBehaviour script = gameObject.GetComponent<PurchaseButtonBehaviour>();
                script.Initialize(unit, onUnitClicked);
                // Buttons for units the current level forbids are still created but flagged as
                // restricted.
                script.Restricted = PlayerInfo.Instance.CurrentLevel.IsUnitRestricted(unit.Unit);
                unitButtonsList.Add(gameObject);
            }
        }
        unitButtons = unitButtonsList.ToArray();
    }

    /// <summary>
    /// Only army skills that the current level also allows get a button, in the army's order; the
    /// array is sized for the level's skill count and then trimmed to the number actually created.
    /// </summary>
    private void initializeSkillButtons()
    {
        Skill[] levelSkills = PlayerInfo.Instance.CurrentLevel.Skills;
        skillButtons = new GameObject[levelSkills.Length];
        int j = 0;
        Vector3 tmpPosition = new Vector3(0, 0, 10000);
        foreach (SkillInfo skill in PlayerInfo.Instance.CurrentArmy.Skills)
        {
            bool exist = false;
            foreach (Skill levelSkill in levelSkills)
            {
                if (skill.Skill == levelSkill)
                {
                    exist = true;
                    break;
                }
            }
            if (exist)
            {
                GameObject gameObject = Instantiate(skillButtonPrefab) as GameObject;
                gameObject.transform.position = tmpPosition;
                gameObject.transform.parent = mainCamera.transform;
                SkillButtonBehaviour script = gameObject.GetComponent<SkillButtonBehaviour>();
                script.Initialize(skill, onSkillClicked);
                skillButtons[j++] = gameObject;
            }
        }
        // Shrinks the array to the filled count so later loops never meet empty slots.
        Array.Resize(ref skillButtons, j);
    }

    /// <summary>
    /// Coroutine started by onLevelComplete; it waits one second of scaled game time before hiding
    /// the interface and showing the results popup.
    /// </summary>
    private IEnumerator showLevelCompletePopup(float inLevelTime, int inLevelXP, Rank inNewRank, Level inLevel, LevelStatistics inLevelStatistics, bool inLastLevel)
    {
        yield return new WaitForSeconds(1f);
        enableAllTextes(false);
        popup = new GameObject("Popup");
        LevelCompletePopupBehaviour script = popup.AddComponent<LevelCompletePopupBehaviour>();
        script.Material = mainMaterial;
        script.MenusMaterial = menusMaterial;
        script.Skin = popupSkin;
        script.SetLevelData(inLevelTime, inLevelXP, inNewRank, inLevel, inLevelStatistics);
        popup.transform.parent = mainCamera.transform;
        // Popups sit as camera children 10 units ahead so they stay on screen regardless of camera
        // movement.
        popup.transform.localPosition = new Vector3(0, 0, 10);
        MenuButtonViewHandler[] buttonHandlers;
        // On the last level the next-level button is left out, so the player can only restart or
        // go to the main menu.
        if (inLastLevel)
        {
            buttonHandlers = new MenuButtonViewHandler[]
            {
                new MenuButtonViewHandler("RestartLevel", onRestartLevelClicked),
                new MenuButtonViewHandler("MainMenu", onExitConfirmed)
            };
        }
        else
        {
            buttonHandlers = new MenuButtonViewHandler[]
            {
                new MenuButtonViewHandler("RestartLevel", onRestartLevelClicked),
                new MenuButtonViewHandler("MainMenu", onExitConfirmed),
                new MenuButtonViewHandler("NextLevel", onNextLevelClicked)
            };
        }
        script.Initialize(buttonHandlers, buttonHandlers.Length);
    }

    /// <summary>
    /// Same one-second delay as the level-complete popup, then a popup whose only choice returns to
    /// the main menu.
    /// </summary>
    private IEnumerator showGameOverPopup()
    {
        yield return new WaitForSeconds(1f);
        enableAllTextes(false);
        popup = new GameObject("Popup");
        GameOverPopupBehaviour script = popup.AddComponent<GameOverPopupBehaviour>();
        script.Material = mainMaterial;
        script.Skin = popupSkin;
        script.Initialize(new MenuButtonViewHandler[]
        {
            new MenuButtonViewHandler("MainMenu", onExitConfirmed)
        }, 1);
        popup.transform.parent = mainCamera.transform;
        popup.transform.localPosition = new Vector3(0, 0, 10);
    }

    /// <summary>
    /// Detaches all buttons and the timer from the camera; it runs before leaving the level through
    /// exit, restart or next level.
    /// </summary>
    private void unparentAll()
    {
        unparentButtons();
        unparentTimer();
    }

    private void unparentButtons()
    {
        doForGameObjects(skillButtons, unparent);
        doForGameObjects(unitButtons, unparent);
        doForGameObjects(menuButtons, unparent);
    }

    private void unparentTimer()
    {
        if (stageTimerScript != null)
        {
            stageTimerScript.transform.parent = null;
        }
    }

    private void unparent(GameObject inGameObject)
    {
        inGameObject.transform.parent = null;
    }

    /// <summary>
    /// Does nothing for a null array or a null handler, so callers can pass button arrays that are
    /// not built yet.
    /// </summary>
    private void doForGameObjects(GameObject[] inGameObjects, GameObjectHandler inHandler)
    {
        if (inGameObjects != null)
        {
            foreach (GameObject gameObject in inGameObjects)
            {
                if (inHandler != null)
                {
                    inHandler(gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Shows a centred text that is destroyed after two seconds; the script is kept so
    /// enableAllTextes can hide it while a popup is open.
    /// </summary>
    private void showUpMessage(string inText)
    {
        if (showUpLevelPrefab != null)
        {
            float delay = 2f;
            GameObject gameObject = Instantiate(showUpLevelPrefab) as GameObject;
            gameObject.transform.position = mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 50));
            showUpScript = gameObject.GetComponent<ShowUpBehaviour>();
            showUpScript.Initialize(inText, delay);
            StartCoroutine(removeShownMessage(delay, showUpScript));
        }
    }

    /// <summary>
    /// Clears showUpScript after destroying the message so enableAllTextes no longer touches it.
    /// </summary>
    private IEnumerator removeShownMessage(float inDelay, ShowUpBehaviour inScript)
    {
        yield return new WaitForSeconds(inDelay);
        Destroy(inScript.gameObject);
        showUpScript = null;
    }

    /// <summary>
    /// Only asks the controller to start exiting; the popup appears when the controller raises
    /// StartExitEvent and onExitStarted runs.
    /// </summary>
    private void exit()
    {
        GameController.Instance.StartExit();
    }

    /// <summary>
    /// Hides or shows the interface around popups: the show-up message, the balance text, and the
    /// ButtonBehaviour component of every button, which each button object is expected to have.
    /// </summary>
    private void enableAllTextes(bool inEnable)
    {
        if (showUpScript != null)
        {
            showUpScript.Show(inEnable);
        }
        balanceText.enabled = inEnable;
        doForGameObjects(unitButtons, (GameObject inGameObject) => enableBehaviour(inGameObject, inEnable));
        doForGameObjects(skillButtons, (GameObject inGameObject) => enableBehaviour(inGameObject, inEnable));
        doForGameObjects(menuButtons, (GameObject inGameObject) => enableBehaviour(inGameObject, inEnable));
    }

    private void enableBehaviour(GameObject inGameObject, bool inEnable)
    {
        ButtonBehaviour script = inGameObject.GetComponent<ButtonBehaviour>();
        script.enabled = inEnable;
    }

    private void onBaseHarmed(float inCurrentHealthProgress)
    {
        footerBehaviour.SetHealthProgress(inCurrentHealthProgress);
    }

    /// <summary>
    /// Intro popup listing the level's new units and blockers; its Start button asks the controller
    /// to start the level, and onStarted then destroys this popup.
    /// </summary>
    private void onIntroducing(UnitInfo[] inUnits, BlockerInfo[] inBlockers)
    {
        popup = new GameObject("Popup");
        IntroducingPopupBehaviour script = popup.AddComponent<IntroducingPopupBehaviour>();
        script.Material = mainMaterial;
        script.Skin = popupSkin;
        script.Initialize(inUnits, inBlockers, new MenuButtonViewHandler[]
        {
            new MenuButtonViewHandler("Start", onResumeAfterIntroducing)
        });
        popup.transform.parent = mainCamera.transform;
        popup.transform.localPosition = new Vector3(0, 0, 10);
    }

    private void onResumeAfterIntroducing(MenuButtonViewHandler inButton)
    {
        GameController.Instance.StartLevel();
    }

    /// <summary>
    /// Level setup order matters: timer and balance first, then the intro popup is removed, then
    /// buttons are created, and finally handleScreenScale places the freshly parked buttons.
    /// </summary>
    private void onStarted(Level inLevel)
    {
        stageTimerScript.StartTimer(inLevel.FastLevelTime);
        stageTimerScript.transform.parent = mainCamera.transform;
        stageTimerScript.Show(true);
        balanceText.transform.position = new Vector3(0.825f, 0.078f, mainCamera.near + BALANCE_DEPTH);
        if (popup != null)
        {
            Destroy(popup);
            popup = null;
        }
        // Level ids are zero-based, so id 0 is shown as Level 1.
        showUpMessage(Localizer.Localize("Level") + " " + (inLevel.Id + 1) + "\n" + Localizer.Localize(inLevel.Name));
        initializeUnitButtons();
        initializeSkillButtons();
        initializeButtons();
        handleScreenScale(mainCamera);
    }

    private void onLevelComplete(float inLevelTime, int inLevelXP, Rank inNewRank, Level inLevel, LevelStatistics inLevelStatistics, bool inLastLevel)
    {
        // The interstitial is prepared early when ads are due for the following level, and shown
        // later by onRestartLevelClicked if its own check passes.
        if (PlayerInfo.Instance.IsTimeToAds(PlayerInfo.Instance.CurrentArmy.GetNextLevel(inLevel)))
        {
            AdsManager.InitializeInterstital();
        }
        // Every object tagged Friend is expected to carry a UnitBehaviour; all are disabled so the
        // player's units stop once the level is won.
        GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
        if (friends != null)
        {
            foreach(GameObject friendObject in friends)
            {
                UnitBehaviour unitScript = friendObject.GetComponent<UnitBehaviour>();
                unitScript.Disable();
            }
        }
        StartCoroutine(showLevelCompletePopup(inLevelTime, inLevelXP, inNewRank, inLevel, inLevelStatistics, inLastLevel));
    }

    private void onGameOver()
    {
        StartCoroutine(showGameOverPopup());
    }

    private void onExitStarted()
    {
        enableAllTextes(false);
        popup = new GameObject("Popup");
        ExitPopupBehaviour script = popup.AddComponent<ExitPopupBehaviour>();
        script.Material = mainMaterial;
        script.Skin = popupSkin;
        // Yes confirms the exit through the controller; No asks the controller to cancel, which
        // comes back as CancelExitEvent to the parameterless onExitCancelled.
        script.Initialize(new MenuButtonViewHandler[]
        {
            new MenuButtonViewHandler("Yes", onExitConfirmed),
            new MenuButtonViewHandler("No", onExitCancelled)
        }, 1);
        popup.transform.parent = mainCamera.transform;
        popup.transform.localPosition = new Vector3(0, 0, 10);
    }

    /// <summary>
    /// Used by the exit, level-complete and game-over popups; it detaches the interface from the
    /// camera before the controller finishes the exit.
    /// </summary>
    private void onExitConfirmed(MenuButtonViewHandler inButton)
    {
        unparentAll();
        GameController.Instance.ConfirmExit();
    }

    /// <summary>
    /// Button callback; the interface itself is restored by the overload below when the controller
    /// raises CancelExitEvent.
    /// </summary>
    private void onExitCancelled(MenuButtonViewHandler inButton)
    {
        GameController.Instance.CancelExit();
    }

    /// <summary>
    /// Event handler for CancelExitEvent: shows the interface again and removes the exit popup.
    /// </summary>
    private void onExitCancelled()
    {
        enableAllTextes(true);
        disposePopup();
    }

    private void disposePopup()
    {
        if (popup != null)
        {
            Destroy(popup);
            popup = null;
        }
    }

    /// <summary>
    /// Disposes the shared object collection before the scene switch.
    /// </summary>
    private void loadLevel(string inLevel)
    {
        GameObjectCollection.Dispose();
        Application.LoadLevel(inLevel);
    }

    private void onRestartLevelClicked(MenuButtonViewHandler inButton)
    {
        // Reloads the current level by id from the army, then reloads the main scene to play it
        // again.
        PlayerInfo.Instance.CurrentLevel = PlayerInfo.Instance.CurrentArmy.GetLevel(PlayerInfo.Instance.CurrentLevel.Id);
        unparentAll();
        if (PlayerInfo.Instance.IsTimeToAds(PlayerInfo.Instance.CurrentLevel))
        {
            AdsManager.ShowInterstital();
        }
        loadLevel("MainScene");
    }

    private void onNextLevelClicked(MenuButtonViewHandler inButton)
    {
        // CurrentLevel is advanced first, so the checks below use the next level's id; e.g.
        // finishing RedAlert level id 6 gives id 7, which qualifies.
        PlayerInfo.Instance.CurrentLevel = PlayerInfo.Instance.CurrentArmy.GetNextLevel(PlayerInfo.Instance.CurrentLevel);
        unparentAll();
        long rateUsDialogTime = Cache.Instance.RateUsDialogTime;
        // The rate-us scene is chosen only when a non-negative time is cached, the level and army
        // condition holds, and the dialog was last shown before today; otherwise the upgrade menu
        // loads.
        if (rateUsDialogTime >= 0)
        {
            // The cached value is read as DateTime ticks.
            DateTime lastRateUsDialogTime = new DateTime(rateUsDialogTime);
            if (PlayerInfo.Instance.CurrentLevel.Id >= 7 || PlayerInfo.Instance.CurrentArmy.Army != Army.RedAlert)
            {
                if (lastRateUsDialogTime < DateTime.Now.Date)
                {
                    loadLevel("RateUsMenu");
                    return;
                }
            }
        }
        loadLevel("UpgradeMenu");
    }

    /// <summary>
    /// Nothing happens unless the budget covers the price; the purchase is recorded in the
    /// statistics at click time, any prepared skill is cancelled, and the unit is spawned when the
    /// button's creation finishes.
    /// </summary>
    private void onUnitClicked(UnitButtonBehaviour inButtonScript, UnitInfo inUnit)
    {
        if (PlayerInfo.Instance.CurrentLevelBudget >= inUnit.Price)
        {
            PlayerInfo.Instance.CurrentLevelStatistics.AddCreatedUnit(inUnit.Unit, inUnit.Price);
            GameController.Instance.CancelPreparedSkills();
            ((PurchaseButtonBehaviour)inButtonScript).StartCreating(onUnitCreated);
        }
    }

    private void onSkillClicked(SkillInfo inSkill)
    {
        // A skill without shells is ignored; otherwise it is prepared with the controller, which
        // later raises its applying event.
        if (inSkill.Shells > 0)
        {
            GameController.Instance.PrepareSkill(inSkill);
            int showedTimes = Cache.Instance.GetPlaceSkillTipShows(inSkill.Skill);
            if (!inSkill.Immediate)
            {
                // The place-selection tip is shown for each non-immediate skill at most twice: a
                // stored count of 0 or 1 becomes 1 or 2 and is shown and saved, while 2 becomes 3
                // and nothing happens.
                if (++showedTimes <= 2)
                {
                    showUpMessage(Localizer.Localize("SelectSkillPlace"));
                    Cache.Instance.SetPlaceSkillTipShows(inSkill.Skill, showedTimes);
                }
            }
        }
    }

    /// <summary>
    /// Spawns a one-shot effect at the given x and y, 70 units in front of the camera, and destroys
    /// it when its animation clip ends; the prefab must carry an Animation with a clip.
    /// </summary>
    private void displayPointerFX(GameObject inPrefab, Vector3 inPosition)
    {
        if (inPrefab != null)
        {
            GameObject gameObject = Instantiate(inPrefab) as GameObject;
            Animation animation = gameObject.GetComponent<Animation>();
            gameObject.transform.position = new Vector3(inPosition.x, inPosition.y, mainCamera.transform.position.z + FXS_DEPTH);
            Destroy(gameObject, animation.clip.length);
        }
    }

    /// <summary>
    /// Handler for CancelAllSkillsEvent; every skill button cancels its prepared state.
    /// </summary>
    private void onAllSkillsCancelled()
    {
        if (skillButtons != null)
        {
            foreach (GameObject skillButton in skillButtons)
            {
                SkillButtonBehaviour script = skillButton.GetComponent<SkillButtonBehaviour>();
                script.Cancel();
            }
        }
    }

    /// <summary>
    /// After an aiming skill fires, a sped-up game is switched back to normal speed through the
    /// same path as the fast-forward button, which also updates its icon.
    /// </summary>
    private void onSkillWithAimingApplying(SkillInfo inSkill, Vector3 inPosition)
    {
        displayPointerFX(aimingPrefab, inPosition);
        onSkillApplying(inSkill);
        if (!TimeManager.Instance.IsNormal)
        {
            onSpeedClicked(speedUpButtonScript);
        }
    }

    private void onSkillWithPlacingApplying(SkillInfo inSkill, Vector3 inPosition)
    {
        Renderer frontRenderer = GameObjectCollection.FrontRenderer;
        // The placing effect is lifted to 40 units above the top of the front renderer when one
        // exists; otherwise the event's own y is used.
        displayPointerFX(placingPrefab, new Vector3(inPosition.x, frontRenderer != null ? frontRenderer.bounds.max.y + 40f : inPosition.y, inPosition.z));
        onSkillApplying(inSkill);
    }

    /// <summary>
    /// Starts the creation progress on every skill button whose skill matches, with no completion
    /// callback.
    /// </summary>
    private void onSkillApplying(SkillInfo inSkill)
    {
        foreach (GameObject skillButtonBase in skillButtons)
        {
            SkillButtonBehaviour skillButton = skillButtonBase.GetComponent<SkillButtonBehaviour>();
            if (skillButton.Skill == inSkill.Skill)
            {
                skillButton.StartCreating(null);
            }
        }
    }

    /// <summary>
    /// Completion callback from a purchase button; anything that is not a UnitInfo is ignored, and
    /// the unit is created through the controller with a zero position.
    /// </summary>
    private void onUnitCreated(object inUnit)
    {
        UnitInfo unitInfo = inUnit as UnitInfo;
        if (unitInfo != null)
        {
            GameController.Instance.CreateUnit(unitInfo.Unit, false, Vector3.zero);
        }
    }

    /// <summary>
    /// Handler for PauseEvent: hides the interface and opens the pause popup, whose Resume button
    /// goes through the controller.
    /// </summary>
    private void onPaused()
    {
        enableAllTextes(false);
        popup = new GameObject("Popup");
        PausePopupBehaviour script = popup.AddComponent<PausePopupBehaviour>();
        script.Material = mainMaterial;
        script.Skin = popupSkin;
        script.Initialize(new MenuButtonViewHandler[]
        {
            new MenuButtonViewHandler("Resume", onResumed)
        }, 1);
        popup.transform.parent = mainCamera.transform;
        popup.transform.localPosition = new Vector3(0, 0, 10);
    }

    /// <summary>
    /// Button and Escape path; it asks the controller to unpause, and the interface is restored
    /// only when ResumeEvent reaches the overload below.
    /// </summary>
    private void onResumed(MenuButtonViewHandler inButton)
    {
        GameController.Instance.Pause(false);
    }

    /// <summary>
    /// Handler for ResumeEvent; also refreshes the speed icon so it matches the current time scale
    /// after the pause.
    /// </summary>
    private void onResumed()
    {
        enableAllTextes(true);
        disposePopup();
        updateSpeedUpButton();
    }

    private void onPauseClicked(CommonButtonBehaviour inButtonScript)
    {
        GameController.Instance.Pause(true);
    }

    /// <summary>
    /// Toggles muting and re-initializes the same button with the matching icon and the same
    /// callback.
    /// </summary>
    private void onSoundsClicked(CommonButtonBehaviour inButtonScript)
    {
        Sounds.MuteSounds = !Sounds.MuteSounds;
        inButtonScript.Initialize("images/main", Sounds.MuteSounds ? "images/buttons/mainscene/sound_on" : "images/buttons/mainscene/sound_off", onSoundsClicked);
    }

    /// <summary>
    /// Toggles between normal and sped-up time and then refreshes the fast-forward icon.
    /// </summary>
    private void onSpeedClicked(CommonButtonBehaviour inButtonScript)
    {
        if (TimeManager.Instance.IsNormal)
        {
            TimeManager.Instance.SpeedUp();
        }
        else
        {
            TimeManager.Instance.SetNormal();
        }
        updateSpeedUpButton();
    }

    private void updateSpeedUpButton()
    {
        // Shows the play icon while the game is sped up and the fast-forward icon otherwise,
        // keeping onSpeedClicked as its callback.
        speedUpButtonScript.Initialize("images/main", TimeManager.Instance.IsSpeedUp ? "images/buttons/mainscene/play" : "images/buttons/mainscene/ff", onSpeedClicked);
    }
}
