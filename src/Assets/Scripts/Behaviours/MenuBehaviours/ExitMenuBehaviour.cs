using UnityEngine;
using Bravelio.Utils;

/// <summary>
/// Confirmation screen shown before quitting. "No" and the Escape key both return to MainMenu, and
/// only "Yes" quits.
/// </summary>
public class ExitMenuBehaviour : MenuBehaviour
{
    # region Initializations

    protected override void initializeButtons()
    {
        base.initializeButtons();

        this.menuButtons.TopPadding = 0.4f;
        this.menuButtons.BottomPadding = 0f;
        this.menuButtons.Initialize(new MenuButtonViewHandler[]
        {
            new MenuButtonViewHandler("Yes", new CallbackDelegate(this.onExitConfirmed)),
            new MenuButtonViewHandler("No", new CallbackDelegate(this.onExitCancelled))
        });
    }

    # endregion


    # region Callbacks

    private void onExitConfirmed(MenuButtonViewHandler inButton)
    {
        Application.Quit();
    }

    private void onExitCancelled(MenuButtonViewHandler inButton)
    {
        this.openMenu("MainMenu");
    }

    # endregion


    # region Monobehaviours

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.openMenu("MainMenu");
        }
    }

    void OnGUI()
    {
        // The label is centred horizontally. Only its vertical offset is multiplied by the
        // inherited scale.
        GUI.Label(new Rect((Screen.width - LABEL_WIDTH) / 2, 250 * scale, LABEL_WIDTH, 50),
                            new GUIContent(Localizer.Localize("ConfirmExit")), skin.label);
        this.drawMenuButtons();
    }

    void OnDestroy()
    {
        this.dispose();
    }

    # endregion
}
