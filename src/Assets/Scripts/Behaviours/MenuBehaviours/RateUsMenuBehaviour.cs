/*
 * Asks the player to rate the game with three choices, and each one ends by opening the upgrade
 * menu. Never and Now set RateUsDialogTime to -1, while Later doubles the stored delay and
 * schedules the dialog by ticks. Escape counts as Later.
 */
using System;
using UnityEngine;
using Bravelio.Utils;

class RateUsMenuBehaviour : MenuBehaviour
{
    # region Overrides

    protected override void setupBackground()
    {
        base.setupBackground();

        this.scale = Screen.height / SCREEN_HEIGHT;
    }

    protected override bool isAdsAvailable()
    {
        return true;
    }

    protected override void initializeButtons()
    {
        base.initializeButtons();

        this.menuButtons.TopPadding = 0.4f;
        this.menuButtons.BottomPadding = 0f;
        this.menuButtons.Initialize(new MenuButtonViewHandler[]
        {
            new MenuButtonViewHandler("RateUsNever", this.onRateCancelled),
            new MenuButtonViewHandler("RateUsLater", this.onRatePostponed),
            new MenuButtonViewHandler("RateUsNow", this.onRateConfirmed)
        }, 3);
    }

    # endregion


    # region Callbacks

    private void onRateConfirmed(MenuButtonViewHandler inButton)
    {
        // -1 is the same marker the cancel handler writes.
        Cache.Instance.RateUsDialogTime = -1;

        Application.OpenURL("market://details?id=com.example.strategygame");
        this.openMenu("UpgradeMenu");
    }

    private void onRateCancelled(MenuButtonViewHandler inButton)
    {
        Cache.Instance.RateUsDialogTime = -1;

        this.openMenu("UpgradeMenu");
    }

    private void onRatePostponed(MenuButtonViewHandler inButton)
    {
        // The delay doubles on each postponement, so a stored 3 becomes 6 days.
        Cache.Instance.RateUsDialogDelay *= 2;
        // Counts from today's midnight, not the current time; with a delay of 6 the dialog is due
        // at 00:00 six days from today.
        var time = DateTime.Now.Date + TimeSpan.FromDays(Cache.Instance.RateUsDialogDelay);
        Cache.Instance.RateUsDialogTime = time.Ticks;

        this.openMenu("UpgradeMenu");
    }

    # endregion


    # region Monobehaviours

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.onRatePostponed(null);
        }
    }

    void OnGUI()
    {
        // Drawn every GUI pass: the localized message is centred horizontally, 250 units down
        // scaled by screen height.
        GUI.Label(new Rect((Screen.width - LABEL_WIDTH) / 2, 250 * scale, LABEL_WIDTH, 50),
                            new GUIContent(Localizer.Localize("RateUsMessage")), skin.label);

        this.drawMenuButtons();
    }

    void OnDestroy()
    {
        this.dispose();
    }

    # endregion
}
