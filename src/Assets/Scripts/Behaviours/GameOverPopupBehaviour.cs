/*
 * Draws a localized game-over label on top of the base popup; setupOther caches a rect centered
 * horizontally at a fixed 50-pixel top, and onGUI paints it after base.onGUI in the skin's label
 * style.
 */
using UnityEngine;
using Bravelio.Utils;

internal class GameOverPopupBehaviour : PopupBehaviour
{
	private const int POPUP_LABEL_TOP = 50;
	private const int POPUP_LABEL_WIDTH = 500;
	private const int POPUP_LABEL_HEIGHT = 50;
	
	private	Rect		labelRect;
	private string labelText;
	
	protected override void setupOther ()
	{
		labelRect = new Rect((Screen.width - POPUP_LABEL_WIDTH) /2, POPUP_LABEL_TOP, POPUP_LABEL_WIDTH, POPUP_LABEL_HEIGHT);
		labelText = Localizer.Localize ("GameOver");
	}

	protected override void onGUI ()
	{
		base.onGUI ();

		GUI.Label (labelRect, new GUIContent (labelText), skin.label);
	}
}
