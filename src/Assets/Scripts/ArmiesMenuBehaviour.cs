/*
 * Builds the armies menu: a Back button in the lower part of the screen and, above it, a row with
 * one button per army. Each army button gets a clone of its ArmyInfo and an enabled state from the
 * cache. Picking an army stores it as the player's current army and opens the levels menu, while
 * Back or Escape opens the main menu.
 */
using UnityEngine;
using Bravelio.Utils;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Enums;
using Bravelio.Entities.Sounds;

public class ArmiesMenuBehaviour : MenuBehaviour 
{
	private const float BUTTONS_GROUP_DIVIDER = 0.75f;
	[SerializeField] private GameObject armyButtonPrefab; 
	
	private GameObject[] buttons;
	
	protected override void initializeButtons ()
	{
		base.initializeButtons ();		
		// Set before Initialize so the 0.75 top padding pushes the Back button into the bottom
		// quarter; initializeArmyButtons reads this value too, so it must run afterwards.
		menuButtons.TopPadding = BUTTONS_GROUP_DIVIDER;
		menuButtons.Initialize (new MenuButtonViewHandler[]{
			new MenuButtonViewHandler ("Back", onBackClicked),
		});
		initializeArmyButtons ();
	}
	///<summary>
	///Initializes the army buttons.
	///</summary>
	private void initializeArmyButtons ()
	{
		ArmyInfo[] armies = new ArmyInfo[]{
			Armies.GetArmy(Army.RedAlert),
			Armies.GetArmy(Army.COD),
			Armies.GetArmy(Army.JhikhadArmy),
		};
		buttons = new GameObject[armies.Length];
		int i = 0;
		float w = Screen.width;
		float h = Screen.height;
		float scale_k = h / SCREEN_HEIGHT;		
		float left_padding = w * menuButtons.LeftPadding;
		float right_padding = w * menuButtons.RightPadding;
		float headerTopPosition = (int)((HEADER_TOP + header.renderer.bounds.size.y) * scale_k * 0.5f);
		float menuBottomPosition = (int)(h * (1 - menuButtons.TopPadding) * scale_k * 0.5f);
		// Splits the padded width into armies.Length + 1 slots. With an 800-pixel screen and
		// 8-pixel paddings, three armies give stepX = 784 / 4 = 196, and the first button lands at
		// (8 + 98 + 98) / 800 = 0.255 of the viewport width.
		float stepX = (Screen.width - left_padding - right_padding) / (armies.Length + 1);
		float stepY = (h - headerTopPosition - menuBottomPosition) / 2;
		foreach (ArmyInfo info in armies) {
			float x = left_padding + stepX * (i + 0.5f);
			ArmyInfo army = info.Clone ();
			GameObject btn = Instantiate (armyButtonPrefab) as GameObject;
			// Pixel y is measured from the top, so it is flipped for the bottom-up viewport; the
			// row sits stepY below the header, halfway to the menu area.
			btn.transform.position = Camera.mainCamera.ViewportToWorldPoint (new Vector3 ((x + stepX / 2) / Screen.width, 1 - (headerTopPosition + stepY) / h, Camera.mainCamera.near + 10));
			ArmyButtonBehaviour ctrl = btn.GetComponent<ArmyButtonBehaviour> ();
			ctrl.Enabled = Cache.Instance.IsArmyEnabled (army.Army);
			ctrl.Initialize (army, onArmySelected);
			buttons[i++] = btn;
		}
	}
	///<summary>
	/// Raises the de the back key event.
	///</summary> 
	private void Update(){
		if(Input.GetKeyDown(KeyCode.Escape)){
			openMenu("MainMenu");
		}
	}
	///<summary>
	///Raises the army selected event.
	///</summary>
	private void onArmySelected (ArmyInfo inArmy)
	{
		PlayerInfo.Instance.CurrentArmy = inArmy;
		openMenu ("LevelsMenu");
	}
	///<summary>
	///Raises the back button clicked event.
	///</summary>
	private void onBackClicked (MenuButtonViewHandler inButton)
	{
		openMenu ("MainMenu");
	}
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy ()
	{			
		dispose ();
	}
	
}
