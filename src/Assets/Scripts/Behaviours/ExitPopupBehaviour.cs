/*
 * Shows a localized exit-confirmation message over the base popup: setupOther computes a centered
 * label rect once, and onGUI draws it after the base popup, using the skin's button style when a
 * skin exists.
 */
using UnityEngine;
using Bravelio.Utils;

internal class ExitPopupBehaviour : PopupBehaviour
{
	private const float POPUP_LABEL_TOP = 150f;
	private const int POPUP_LABEL_WIDTH = 500;
	private const int POPUP_LABEL_HEIGHT = 50;
	
	private	Rect		labelRect;
	private string labelText;
	
	protected override void setupOther ()
	{
		labelRect = new Rect((Screen.width - POPUP_LABEL_WIDTH) / 2, POPUP_LABEL_TOP * scale, POPUP_LABEL_WIDTH, POPUP_LABEL_HEIGHT);
		labelText = Localizer.Localize("ConfirmExit");
	}

	protected override void onGUI ()
	{
		base.onGUI ();

		if (skin != null)
		{
			GUI.Label (labelRect, new GUIContent (labelText), skin.button);
		}
	}
}
