/*
 * Asks whether to retry. Yes clears the player's current army and opens the level list, while No
 * and Escape open it and leave the army unchanged.
 */
using UnityEngine;
using Bravelio.Entities;
using Bravelio.Utils;

public class RetryConfirmMenuBehaviour : MenuBehaviour
{
    # region Initializations

    protected override void initializeButtons()
    {
        base.initializeButtons();

        this.menuButtons.TopPadding = 0.4f;
        this.menuButtons.BottomPadding = 0f;
        this.menuButtons.Initialize(new MenuButtonViewHandler[] 
        { 
            new MenuButtonViewHandler("Yes", new CallbackDelegate(this.onRetryConfirmed)),
            new MenuButtonViewHandler("No", new CallbackDelegate(this.onRetryCancelled)) 
        });
    }

    # endregion


    # region Callbacks

    private void onRetryConfirmed(MenuButtonViewHandler inButton)
    {
        // Clearing the army is the only difference between the Yes and No paths.
        PlayerInfo.Instance.CurrentArmy.Clear();
        this.openMenu("LevelsMenu");
    }

    private void onRetryCancelled(MenuButtonViewHandler inButton)
    {
        this.openMenu("LevelsMenu");
    }

    # endregion


    # region Monobehaviours

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape skips both callbacks and returns without clearing the army.
            this.openMenu("LevelsMenu");
        }
    }

    void OnGUI()
    {
        // Drawn every GUI pass beneath the scaled 250-unit offset, followed by the menu buttons.
        GUI.Label(new Rect((Screen.width - LABEL_WIDTH) / 2, 250 * scale, LABEL_WIDTH, 50),
                            new GUIContent(Localizer.Localize("ConfirmRetry")), skin.label);
        this.drawMenuButtons();
    }

    void OnDestroy()
    {
        this.dispose();
    }

    # endregion
}
