/*
 * Pause popup whose button grid gets top padding equal to its bottom padding.
 */
using UnityEngine;

internal class PausePopupBehaviour : PopupBehaviour
{
	public override void Initialize(MenuButtonViewHandler[] inButtons, int inColumns)
	{
		base.Initialize(inButtons, inColumns);
		menuButtons.TopPadding = menuButtons.BottomPadding;
	}
}
