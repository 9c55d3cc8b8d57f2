/*
 * Shows Retry, Upgrade and Back in three columns at the bottom and, above them, a grid of level
 * buttons for the player's current army, five per row. The last partial row is spread across its
 * own count of buttons. A level unlocks once the level before it has a rank other than Rank.None.
 * Choosing a level stores a clone as the current level and opens the main scene. CurrentArmy must
 * already be set, or reading its levels throws.
 */
using UnityEngine;
using Bravelio.Entities;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Sounds;
using Bravelio.Utils;
using Bravelio.Enums;
using Bravelio.Ads;

public class LevelsMenuBehaviour : MenuBehaviour 
{
	private const float MENU_BUTTONS_PADDING = -0.28f;
	private const float LEVEL_BUTTONS_PADDING = 0.01f;
	private const float BUTTONS_GROUP_DIVIDER = 0.8f;
	private const int COLS = 5;
	[SerializeField] private GameObject levelButtonPrefab; 
	
	private GameObject[] buttons;
	
	///<summary>
	///Setups the ads.
	///</summary>
	protected override void setupAds ()
	{
		AdsManager.Show (false);
	}
	///<summary>
	///Setups the backgroud.
	///</summary>
	protected override void setupBackground ()
	{
		base.setupBackground ();
		if (header != null) {
			Destroy (header.gameObject);
			header = null;
		}
	}
	///<summary>
	///Initializes the buttons.
	///</summary>
	protected override void initializeButtons ()
	{
		base.initializeButtons ();
		menuButtons.TopPadding = BUTTONS_GROUP_DIVIDER;
		// Negative side paddings widen each column step: with three columns it becomes w * 1.56 /
		// 4 = 0.39 w instead of w * 0.98 / 4.
		menuButtons.LeftPadding = MENU_BUTTONS_PADDING;
		menuButtons.RightPadding = MENU_BUTTONS_PADDING;
		menuButtons.Initialize (new MenuButtonViewHandler[]{
			new MenuButtonViewHandler ("Retry", onRetryClicked),
			new MenuButtonViewHandler ("Upgrade", onUpgradeClicked),
			new MenuButtonViewHandler ("Back", onBackClicked),
		}, 3);
		initializeLevelsButtons ();
	}
	///<summary>
	///Initializes the levels buttons.
	///</summary>
	private void initializeLevelsButtons ()
	{
		Level[] levels = PlayerInfo.Instance.CurrentArmy.Levels;
		buttons = new GameObject[levels.Length];
		int i = 0;
		float w = Screen.width;
		float h = Screen.height;
		float scale_k = h / SCREEN_HEIGHT;		
		float left_padding = LEVEL_BUTTONS_PADDING;
		float right_padding = LEVEL_BUTTONS_PADDING;
		float headerTopPosition = 0;
		float menuBottomPosition = (int)(h * (1 - menuButtons.TopPadding) * scale_k * 0.5f);
		// The header is removed, so rows span the whole height above the menu area. For 12 levels,
		// 12 / 5 + 1 = 3 rows share that height.
		float stepY = (h - headerTopPosition - menuBottomPosition) / (levels.Length / COLS + 1);
		Rank[] levelsRanks = Cache.Instance.GetLevelRanks (PlayerInfo.Instance.CurrentArmy.Army);
		
		int rows = levels.Length / COLS;
		int fullRowsCount = rows * COLS;
		int ranksCount = levelsRanks.Length;
		foreach (Level info in levels) {
			int cols = COLS;
			int gridIndex = i;
			// For 12 levels, fullRowsCount is 10. Levels 10 and 11 therefore use cols = 2 and grid
			// indexes 0 and 1, so each of them gets a third of the padded width. Their row still
			// comes from i / COLS = 2.
			if (i >= fullRowsCount) {
				cols = levels.Length - fullRowsCount;
				gridIndex = i - fullRowsCount;
			}
			float stepX = w * (1 - left_padding - right_padding) / (cols + 1);
			float x = w * left_padding + stepX * (gridIndex % cols + 0.5f);
			float y = headerTopPosition + stepY * (i / COLS);
			Level level = (Level)info.Clone ();
			// Reads as A || (B && C). With two stored ranks, levels 0 and 1 are enabled. Level 2
			// is enabled only if rank 1 is not Rank.None, and level 3 is disabled. With no ranks,
			// only level 0 is enabled.
			bool isEnabled = i < ranksCount || i == ranksCount && (ranksCount == 0 || levelsRanks [i - 1] != Rank.None);
			GameObject btn = Instantiate (levelButtonPrefab) as GameObject;
			btn.transform.position = Camera.mainCamera.ViewportToWorldPoint (new Vector3 ((x + stepX / 2) / Screen.width, 1 - (y + stepY) / h, Camera.mainCamera.near + 10));
			LevelButtonBehaviour ctrl = btn.GetComponent<LevelButtonBehaviour> ();
			ctrl.Enabled = isEnabled;
			ctrl.Initialize (level, i < levelsRanks.Length ? levelsRanks [i] : Rank.None, onLevelSelected);
			buttons [i++] = btn;
		}
	}
	///<summary>
	///Raises the level selected event.
	///</summary>
	private void onLevelSelected (Level inLevel)
	{
		PlayerInfo.Instance.CurrentLevel = inLevel;
		openMenu ("MainScene");
	}
	///<summary>
	///Raises the upgrade button clicked event.
	///</summary>
	private void onUpgradeClicked (MenuButtonViewHandler inButton)
	{
		openMenu ("UpgradeMenu");
	}
	///<summary>
	///Raises the back button clicked event.
	///</summary>
	private void onBackClicked (MenuButtonViewHandler inButton)
	{
		// Back clears the chosen army before returning to the armies menu, while Escape opens the
		// same menu and keeps it.
		PlayerInfo.Instance.CurrentArmy = null;
		openMenu ("ArmiesMenu");
	}
	///<summary>
	///Raises the retry button clicked event.
	///</summary>
	private void onRetryClicked (MenuButtonViewHandler inButton)
	{
		openMenu ("RetryConfirmMenu");
	}
	///<summary>
	/// Raises the de the back key event.
	///</summary> 
	
	private void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			openMenu ("ArmiesMenu");
		}
	}
	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy ()
	{			
		dispose ();
	}
	
}
