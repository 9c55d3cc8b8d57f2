using UnityEngine;
using Bravelio.Utils;

public class MainMenuBehaviour : MenuBehaviour 
{	
	///<summary>
	///Initializes the buttons.
	///</summary>
	protected override void initializeButtons ()
	{
		base.initializeButtons ();
		// Default single column, so the three buttons are stacked vertically.
		menuButtons.Initialize (new MenuButtonViewHandler[]{
			new MenuButtonViewHandler ("Play", onPlayClicked),
			new MenuButtonViewHandler ("Options", onOptionsClicked),
			new MenuButtonViewHandler ("Exit", onExitClicked),
		});
	}
	///<summary>
	///Raises the de the back key event.
	///</summary> 
	private void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// Escape goes to the same exit menu as the Exit button.
			openMenu ("ExitMenu");			
		}
	}
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy ()
	{			
		dispose ();
	}
		
	///<summary>
	///Determines whether this instance is ads available.
	///</summary>
	///<returns>
	///<c>true</c> if this instance is ads available; otherwise, <c>false</c>.
	///</returns>
	protected override bool isAdsAvailable ()
	{
		// Overridden to allow ads on this menu.
		return true;
	}
	
	///<summary>
	///Raises the play button clicked event.
	///</summary>
	private void onPlayClicked (MenuButtonViewHandler inButton)
	{
		openMenu ("ArmiesMenu");
	}
	///<summary>
	///Raises the options button clicked event.
	///</summary>
	private void onOptionsClicked (MenuButtonViewHandler inButton)
	{
		openMenu ("OptionsMenu");
	}
	///<summary>
	///Raises the exit button clicked event.
	///</summary>
	private void onExitClicked (MenuButtonViewHandler inButton)
	{
		openMenu ("ExitMenu");
	}
}
