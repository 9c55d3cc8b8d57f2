/*
 * Runs the upgrade screen where the player spends XP on unit upgrades and skill shells.
 * setupBackground recenters the camera, derives scale from a 1280-pixel design width and builds an
 * eight-piece frame. initializeButtons then lays out the Back/Play menu buttons, one upgrade
 * button per non-Unique unit, one button per skill, and an add button that opens the store.
 * Clicking a unit or skill sets one of selectedUnit or selectedSkill and clears the other, and
 * OnGUI uses them to choose between the Buy button and the default text. A purchase updates the
 * Cache, commits it and rebuilds both button sets so they show the new levels and shells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bravelio.Ads;
using Bravelio.Entities;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Units;
using Bravelio.Utils;

public class UpgradeMenuBehaviour : MenuBehaviour
{
	// Constants:
	private const float SCENE_WIDTH = 1280f;

	/// <summary>
	/// Negative side padding given to the menu buttons only when both Back and Play are shown.
	/// </summary>
	private const float BUTTONS_PADDING = -0.68f;
	private const float BUTTONS_DIVIDER = 0.8f;

	private const float DEFAULT_TEXT_WIDTH = 0.25f;
	private const float DEFAULT_TEXT_HEIGHT = 0.3f;
	private const float DEFAULT_TEXT_Y = 0.35f;

	private const float BUY_Y = 0.72f;
	private const float BUY_HEIGHT = 0.0625f;

	/// <summary>
	/// Frame geometry in design pixels; setupFrame multiplies the offset and the scale by scale.
	/// </summary>
	private const float FRAME_X = -182f;
	private const float FRAME_Y = 206f;
	private const float FRAME_WIDTH = 363f;
	private const float FRAME_HEIGHT = 436f;

	/// <summary>
	/// Shells granted per skill purchase; the same count is also given to each skill button.
	/// </summary>
	private const int SKILL_SHELLS = 20;

	// Serialized fields:
	[SerializeField]
	private Material mainMaterial;
	/// <summary>
	/// Material for skill icons taken from the images/gradients atlas.
	/// </summary>
	[SerializeField]
	private Material gragientsMaterial;
	[SerializeField]
	private GameObject upgradeButtonPrefab;
	[SerializeField]
	private GameObject skillButtonPrefab;
	[SerializeField]
	private GameObject addButtonPrefab;
	/// <summary>
	/// Panel that shows the selected unit's or skill's icon, price and details.
	/// </summary>
	[SerializeField]
	private UpgradeDescBehaviour description;

	// Fields:
	private GameObject[] buttons;
	/// <summary>
	/// Kept so disposeButtons can destroy them before each rebuild.
	/// </summary>
	private GameObject[] skillButtons;
	private GameObject addButton;

	// Selected objects:
	private SkillInfo selectedSkill;
	/// <summary>
	/// After a click only one of these is set; when both are null, OnGUI shows the default text
	/// instead of Buy.
	/// </summary>
	private UnitInfo selectedUnit;

	#region Initializing

	protected override void setupBackground ()
	{
		// The camera keeps its z; scale is Screen.width over 1280, so a 960-pixel screen gives
		// 0.75.
		Camera.mainCamera.transform.position = new Vector3(0, 0, Camera.mainCamera.transform.position.z);
		scale = Screen.width / SCENE_WIDTH;
		BitmapAtlas atlas = BitmapAtlases.Instance.Get ("images/main");
		setupFrame (atlas, back);
		base.setupBackground();

		// Any header left after the base setup is destroyed and cleared.
		if (header != null)
		{
			Destroy(header.gameObject);
			header = null;
		}
	}

	/// <summary>
	/// Builds the frame from eight atlas pieces in design units: the corners go at the four
	/// corners, the top and bottom edges stretch between their corners, and the sides stretch
	/// between the top and bottom corners. With 30-pixel corners the top edge becomes 363 - 60 =
	/// 303 wide. The whole frame is then scaled and offset as one.
	/// </summary>
	private void setupFrame(BitmapAtlas inAtlas, GameObject inParent)
	{
		Rect topleft = inAtlas.GetFrame("images/buttons/frame/topleft");
		Rect top = inAtlas.GetFrame("images/buttons/frame/top");
		Rect topright = inAtlas.GetFrame("images/buttons/frame/topright");

		Rect left = inAtlas.GetFrame("images/buttons/frame/left");
		Rect right = inAtlas.GetFrame("images/buttons/frame/right");

		Rect bottomleft = inAtlas.GetFrame("images/buttons/frame/bottomleft");
		Rect bottom = inAtlas.GetFrame("images/buttons/frame/bottom");
		Rect bottomright = inAtlas.GetFrame("images/buttons/frame/bottomright");

		GameObject frame = new GameObject("Frame");

		// The last argument goes to SetCenterPoint: pieces on the right edge use x 1 and pieces on
		// the top edge use y 1, matching where each piece is placed.
		attachPart(frame, topleft, new Vector2(0f, 0f), new Vector2(0f,1f));
		attachPart(frame, topright, new Vector2(FRAME_WIDTH, 0f), new Vector2(1f, 1f));
		top.width = FRAME_WIDTH - (topleft.width + topright.width);
		attachPart(frame, top, new Vector2(topleft.width, 0f), new Vector2(0f, 1f));

		attachPart(frame, bottomleft, new Vector2(0f, -FRAME_HEIGHT), new Vector2(0f, 0f));
		attachPart(frame, bottomright, new Vector2(FRAME_WIDTH, -FRAME_HEIGHT), new Vector2(1f, 0f));
		bottom.width = FRAME_WIDTH - (bottomleft.width + bottomright.width);
		attachPart(frame, bottom, new Vector2(bottomleft.width, -FRAME_HEIGHT), new Vector2(0f, 0f));

		// The sides fill the height left between the top and bottom corners and start just above
		// the bottom corner.
		left.height = FRAME_HEIGHT - (topleft.height + bottomleft.height);
		attachPart(frame, left, new Vector2(0f, -FRAME_HEIGHT + bottomleft.height), new Vector2(0f, 0f));

		right.height = FRAME_HEIGHT - (topright.height + bottomright.height);
		attachPart(frame, right, new Vector2(FRAME_WIDTH, -FRAME_HEIGHT + bottomright.height), new Vector2(1f, 0f));

		frame.transform.parent = inParent.transform;
		// Offset in scaled pixels from the parent, at z -0.1 relative to it.
		frame.transform.localPosition = new Vector3(FRAME_X * scale, FRAME_Y * scale, -0.1f);
		frame.transform.localScale = new Vector3(scale, scale, 1);
	}
	
	private void attachPart (GameObject inParent,
	                         Rect 		inRect,
	                         Vector2 	inPosition,
	                         Vector2 	inCenterPoint)
	{
		GameObject part = new GameObject("FramePiece");
		
		SpriteBehaviour sprite = part.AddComponent<SpriteBehaviour>();
		sprite.Material = mainMaterial;
		// Pieces are built at unit scale; the scaling is applied once, on the frame root.
		sprite.Initialize(inRect, 1, 1);
		sprite.SetCenterPoint(inCenterPoint);
		
		part.renderer.castShadows = part.renderer.receiveShadows = false;
		
		part.transform.parent = inParent.transform;
		part.transform.localPosition = inPosition;
	}

	protected override void initializeButtons ()
	{
		base.initializeButtons ();

		menuButtons.TopPadding = BUTTONS_DIVIDER;
		MenuButtonViewHandler[] buttonHandlers = null;

		// Play is shown only when a level is selected; otherwise Back alone is shown, without the
		// side paddings.
		if (PlayerInfo.Instance.CurrentLevel != null)
		{
			buttonHandlers = new MenuButtonViewHandler[]
			{
				new MenuButtonViewHandler("Back", onBackClicked),
				new MenuButtonViewHandler("Play", onPlayClicked)
			};

			menuButtons.LeftPadding = BUTTONS_PADDING;
			menuButtons.RightPadding = BUTTONS_PADDING;
		}
		else
		{
			buttonHandlers = new MenuButtonViewHandler[]
			{
				new MenuButtonViewHandler("Back", onBackClicked)
			};
		}

		menuButtons.Initialize(buttonHandlers, buttonHandlers.Length);

		initializeUnitButtons();
		initializeSkillButtons();
		initializeAddButton();
	}

	private void initializeAddButton ()
	{
		BitmapAtlas atlas = BitmapAtlases.Instance.Get("images/main");
		Rect addSrc = atlas.GetFrame("images/buttons/upgrade/add");
		addButton = Instantiate(addButtonPrefab) as GameObject;
		CommonButtonBehaviour script = addButton.GetComponent<CommonButtonBehaviour>();
		script.Initialize("images/main", "images/buttons/upgrade/add",
		                  (CommonButtonBehaviour inScript) => { openMenu ("StoreMenu"); });

		float addX = 0.55f;

		// The add button sits to the right of the XP figure and moves further right as XP gains
		// digits. length is the digit count plus 2, at least 4, so XP 12345 gives 7, and the
		// button moves 168 pixels plus half the scaled icon width past 0.55 of the width.
		int length = Math.Max (4, 2 + Bravelio.Utils.Cache.Instance.XP.ToString().Length);
		addX += (length * 24f + scale * addSrc.width / 2f) / Screen.width;

		addButton.transform.position = Camera.mainCamera.ViewportToWorldPoint(
			new Vector3(addX, 1f - 80f / Screen.height, Camera.mainCamera.near + 0.1f));

		// Only shrinks on narrow screens; it is never enlarged beyond the prefab size.
		if (scale < 1f)
			addButton.transform.localScale = Vector3.one * scale;
	}

	private void initializeUnitButtons()
	{
		UnitInfo[] units = PlayerInfo.Instance.CurrentArmy.Units;

		int currentIndex = 0;
		List<GameObject> buttonsGameObjects = new List<GameObject>();

		float screenWidth = Screen.width;
    	float screenHeight = Screen.height;
    	float padding = 0.01f * screenWidth;
    	float buttonsAreaWidth = screenWidth * 0.6f;
    	float topIndent = screenHeight * 0.13f;
    	float bottomIndent = screenHeight * 0.1f;
    	
    	int columns = 2;
    	// Rows are counted from every unit, including Unique ones that get no button.
    	float rows = Mathf.CeilToInt((float) units.Length / (float) columns);
    	float height = (screenHeight - topIndent - bottomIndent) / rows; 
		int itemsInFullRows = units.Length / columns;
		int totalItemsInFullRows = itemsInFullRows * columns;
    	
    	currentIndex = 0;
    	foreach (UnitInfo unitInfo in units)
		{
			if (unitInfo.Unit != Bravelio.Enums.Unit.Unique)
			{
				int currentItems = columns;
    			int indexInRows = currentIndex;
    			
    			// Items past the last full row form the partial last row, which is spread over its
    			// own item count. With 5 units and 2 columns, index 4 gets currentItems 1 and
    			// indexInRows 0.
    			if (currentIndex >= (totalItemsInFullRows))
    			{
    			    currentItems = units.Length - totalItemsInFullRows;   
    			    indexInRows = currentIndex - totalItemsInFullRows;
    			}
    			
    			// Cell width comes from the area left of the 60% region, minus padding, divided by
    			// currentItems + 1; at 1280 pixels that is (1280 - 12.8 - 768) / 3 = 166.4 for two
    			// columns.
    			float width = (Screen.width - padding - buttonsAreaWidth) / (currentItems + 1);
    			float x = padding + width*(indexInRows % currentItems + 0.5f);
    			float y = topIndent + height*(currentIndex / columns + 0.5f); 
    			
    			GameObject button = Instantiate(upgradeButtonPrefab) as GameObject; 
    			
    			button.transform.position = Camera.mainCamera.ViewportToWorldPoint(
    			    new Vector3((x + width/2)/screenWidth, 1 - (y + height/2)/screenHeight, Camera.mainCamera.near + 0.1f));

				UpgradeButtonBehaviour script = button.GetComponent<UpgradeButtonBehaviour>();
				script.Initialize (unitInfo, onUnitUpgradeClicked);
				// Selection survives a rebuild because the Unit value of the previously selected
				// info is compared.
				script.IsSelected = selectedUnit != null &&
					unitInfo.Unit == selectedUnit.Unit;

				buttonsGameObjects.Add(button);
				
				// Incremented only for buttons actually created, so Unique units leave no gap in
				// the grid.
				currentIndex++;
			}
		}
		buttons = new GameObject[buttonsGameObjects.Count];
		buttonsGameObjects.CopyTo(buttons);
	}
	
	private void initializeSkillButtons()
	{
		SkillInfo[] skills = PlayerInfo.Instance.CurrentArmy.Skills;

		List<GameObject> buttonsGameObjects = new List<GameObject>();

		float xPos = 0.7f;
		float topIndent = 0.23f;
		float bottomIndent = 0.2f;
		// Skill buttons share a column at viewport x 0.7 and are spread evenly over the middle 57%
		// of the height; 3 skills get 0.19 each, with centers at 0.675, 0.485 and 0.295.
		float height = (1f - topIndent - bottomIndent) / skills.Length;
		
		int currentIndex = 0;
		foreach (SkillInfo skill in skills)
		{
			GameObject button = Instantiate(skillButtonPrefab) as GameObject;
			
			button.transform.position = Camera.mainCamera.ViewportToWorldPoint(
			    new Vector3(xPos, 1f - topIndent - height*(currentIndex + 0.5f), Camera.mainCamera.near + 0.1f));

			SkillUpgradeButtonBehaviour script = button.GetComponent<SkillUpgradeButtonBehaviour>();
			script.Initialize(skill, onSkillClicked, SKILL_SHELLS);
			script.IsSelected = selectedSkill != null &&
				skill.Skill == selectedSkill.Skill;

			buttonsGameObjects.Add(button);
			currentIndex ++;
		}
		
		skillButtons = new GameObject[buttonsGameObjects.Count];
		buttonsGameObjects.CopyTo(skillButtons);
	}
	
	#endregion

	#region Buttons stuff

	void onUnitUpgradeClicked(UnitButtonBehaviour inButtonScript, UnitInfo inUnitInfo)
	{
		selectedUnit = inUnitInfo;
		selectedSkill = null;
		
		// Selects only the clicked unit button and, by passing null, deselects every skill button.
		checkButton<UnitButtonBehaviour>(buttons, inButtonScript);
		checkButton<SkillUpgradeButtonBehaviour>(skillButtons, null);
		
		setupUnitDesc();
	}

	private void onSkillClicked(SkillUpgradeButtonBehaviour inButtonScript, SkillInfo inSkillInfo)
	{
		selectedUnit = null;
		selectedSkill = inSkillInfo;
		
		checkButton<UnitButtonBehaviour>(buttons, null);
		checkButton<SkillUpgradeButtonBehaviour>(skillButtons, inButtonScript);

		setupSkillDesc();
	}
	
	/// <summary>
	/// Sets IsSelected on each button whose component of the given type implements ISelectable; it
	/// is true only for the one matching inButtonScript, so null deselects all of them.
	/// </summary>
	private void checkButton<SelectableButtonBehaviour>(GameObject[] inButtons,
	                                                    ButtonBehaviour inButtonScript)
		where SelectableButtonBehaviour : ButtonBehaviour
	{
		foreach (GameObject button in inButtons)
		{
			SelectableButtonBehaviour script = button.GetComponent<SelectableButtonBehaviour>();
			if (script != null && script is ISelectable)
			{
				(script as ISelectable).IsSelected = (script == inButtonScript);
			}
		}
	}

	void setupUnitDesc()
	{
		// Needs selectedUnit to be set; both callers set it first.
		description.SetIcon("images/main", mainMaterial, selectedUnit.UpgradeSrc);
		description.SetUnitDescription(selectedUnit.Name, selectedUnit.UpgradePrice, selectedUnit.IsTopLevel(), selectedUnit.UpgradeLevel,
		                               upgradeUnitDesc);
	}
	
	void setupSkillDesc()
	{
		description.SetIcon("images/gradients", gragientsMaterial, selectedSkill.Src);
		description.SetSkillDescription(selectedSkill.Name, selectedSkill.Price, selectedSkill.Shells, selectedSkill.Desc);
	}

	#endregion

	#region Update and GUI

	private void Update()
	{
		// Escape works as the Back button.
		if (Input.GetKeyDown(KeyCode.Escape))
			onBackClicked(null);
	}

	private void OnGUI ()
	{
		if (selectedUnit != null)
		{
			// Buy is enabled when XP covers the price and the unit is not yet at its top level.
			drawBuyButton(selectedUnit.UpgradePrice <= Cache.Instance.XP && !selectedUnit.IsTopLevel());
		}
		else if (selectedSkill != null)
		{
			drawBuyButton(selectedSkill.Price <= Cache.Instance.XP);
		}
		else
		{
			drawDefaultContent();
		}

		drawMenuButtons();
	}

	#endregion

	#region Other stuff

	private void OnDestroy ()
	{
		dispose();
	}

	#endregion

	#region Buttons handlers
	
	private void onBackClicked (MenuButtonViewHandler inButton)
	{
		// Clearing the current level means the next visit shows only Back.
		PlayerInfo.Instance.CurrentLevel = null;
		openMenu ("LevelsMenu");
	}
	
	private void onPlayClicked (MenuButtonViewHandler inButton)
	{
		// Shows an interstitial before the game starts when PlayerInfo reports that one is due for
		// this level.
		if (PlayerInfo.Instance.IsTimeToAds(PlayerInfo.Instance.CurrentLevel))
			AdsManager.ShowInterstital ();
		openMenu("MainScene");
	}

	#endregion

	#region Show some

	private void drawBuyButton (bool inEnable)
	{
		GUIStyle style = new GUIStyle(skin.textField);
		style.normal.textColor = inEnable ? Color.yellow : Color.gray;

		GUI.enabled = inEnable;
		// The rect starts at 37.5% of the width and spans 25%, so it is centered horizontally.
		if (GUI.Button(new Rect(Screen.width * 0.75f / 2f, 
		                        Screen.height * BUY_Y,
		                        Screen.width * DEFAULT_TEXT_WIDTH,
		                        Screen.height * BUY_HEIGHT),
		               Localizer.Localize("Buy"),
		               style))
		{
			onBuyClicked();
		}
		// Reset so the disabled state does not carry over to the menu buttons drawn later in
		// OnGUI.
		GUI.enabled = true;
	}

	private void drawDefaultContent()
	{
		GUIStyle style = new GUIStyle(skin.textField);
		style.alignment = TextAnchor.MiddleCenter;
		style.wordWrap = true;
		style.font = Bravelio.Entities.Fonts.Fonts.Instance.GetProperFont (style.font);
		GUI.Label(new Rect(Screen.width * 0.75f / 2f,
		                   Screen.height * DEFAULT_TEXT_Y,
		                   Screen.width * DEFAULT_TEXT_WIDTH,
		                   Screen.height * DEFAULT_TEXT_HEIGHT),
		          Localizer.Localize("DefaultUpgradeText"),
		          style);
	}

	/// <summary>
	/// Compares a clone moved to its next upgrade level with the selected unit, so the text lists
	/// what the upgrade changes; the clone is changed rather than selectedUnit. The line limit is
	/// 7, scaled by Screen.height over the base SCREEN_HEIGHT.
	/// </summary>
	private string upgradeUnitDesc
	{
		get
		{
			string desc = string.Empty;
			if (selectedUnit != null)
			{
				UnitInfo infoToCompare = (UnitInfo)selectedUnit.Clone ();
				infoToCompare.UpgradeLevel = infoToCompare.NextUpgradeLevel;
				desc = getDifferences(infoToCompare.LevelInfo,
				                                 selectedUnit.LevelInfo,
				                                 Mathf.RoundToInt (7 * Screen.height / SCREEN_HEIGHT));
			}

			return desc;
		}
	}

	/// <summary>
	/// Returns null when the values match; otherwise returns a new line with the localized key and
	/// the difference. A positive difference gets a "+" except on a first level, so 12 against 10
	/// gives "+2".
	/// </summary>
	private string getDiffDesc(string inKey, float inComparingValue, float inComparedValue, bool inFirstLevel)
	{
		float diff = inComparingValue - inComparedValue;
		if (diff != 0)
		{
			return "\n" + Localizer.Localize(inKey) + ": " + ((diff > 0 && !inFirstLevel) ? "+" + diff : diff.ToString());
		}

		return null;
	}

	private string getDifferences(UnitLevelInfo inComparingLevel, UnitLevelInfo inComparedLevel, int inMaxDifferences)
	{
		string desc = string.Empty;
		int diffCount = 0;
		// When there is no compared level or both levels match, each stat is compared with 0, so
		// the full values are listed without a plus sign.
		bool equalLevels = inComparedLevel == null || inComparedLevel.UpgradeLevel == inComparingLevel.UpgradeLevel;
		string diffDesc = getDiffDesc("AttackDistance",
		                              inComparingLevel.AttackDistance,
		                              equalLevels ? 0 : inComparedLevel.AttackDistance,
		                              equalLevels);
		if (diffDesc != null)
		{
			desc += diffDesc;
			// Stops after inMaxDifferences lines; stats are checked in a fixed order, so the later
			// ones are dropped first.
			if (++diffCount >= inMaxDifferences)
				return desc;
		}
		diffDesc = getDiffDesc("AttackPower",
		                       inComparingLevel.AttackPower,
		                       equalLevels ? 0 : inComparedLevel.AttackPower,
		                       equalLevels);
		if (diffDesc != null)
		{
			desc += diffDesc;
			if (++diffCount >= inMaxDifferences)
				return desc;
		}
		diffDesc = getDiffDesc("CreateTime",
		                       inComparingLevel.CreateTime,
		                       equalLevels ? 0 : inComparedLevel.CreateTime,
		                       equalLevels);
		if (diffDesc != null)
		{
			desc += diffDesc;
			if (++diffCount >= inMaxDifferences)
				return desc;
		}

		diffDesc = getDiffDesc("DamageArea",
		                       inComparingLevel.DamageArea,
		                       equalLevels ? 0 : inComparedLevel.DamageArea,
		                       equalLevels);
		if (diffDesc != null)
		{
			desc += diffDesc;
			if (++diffCount >= inMaxDifferences)
				return desc;
		}
		
		diffDesc = getDiffDesc("Health",
		                       inComparingLevel.Health,
		                       equalLevels ? 0 : inComparedLevel.Health,
		                       equalLevels);
		if (diffDesc != null)
		{
			desc += diffDesc;
			if (++diffCount >= inMaxDifferences)
				return desc;
		}
		
		diffDesc = getDiffDesc("ReloadTime",
		                       inComparingLevel.ReloadTime,
		                       equalLevels ? 0 : inComparedLevel.ReloadTime,
		                       equalLevels);
		if (diffDesc != null)
		{
			desc += diffDesc;
			if (++diffCount >= inMaxDifferences)
				return desc;
		}
		
		diffDesc = getDiffDesc("Velocity",
		                       inComparingLevel.Velocity,
		                       equalLevels ? 0 : inComparedLevel.Velocity,
		                       equalLevels);
		if (diffDesc != null)
		{
			desc += diffDesc;
			if (++diffCount >= inMaxDifferences)
				return desc;
		}

		return desc;
	}
	
	#endregion

	#region Buy button handler

	private void onBuyClicked()
	{
		if (selectedUnit != null)
		{
			// Checks again the same condition that enabled the Buy button before spending.
			if (selectedUnit.UpgradePrice <= Cache.Instance.XP && !selectedUnit.IsTopLevel())
			{
				Cache.Instance.ChangeXP(-selectedUnit.UpgradePrice);
				// XP is taken first, then the level is raised, stored for this army and unit, and
				// committed.
				selectedUnit.UpgradeLevel = selectedUnit.NextUpgradeLevel;
				Cache.Instance.SetUnitsUpgrades(PlayerInfo.Instance.CurrentArmy.Army, selectedUnit.Unit, selectedUnit.UpgradeLevel);
				Cache.Instance.Commit();
				
				// Buttons are rebuilt to show the new level, and the selection is restored from
				// selectedUnit.
				disposeButtons();
				initializeUnitButtons();
				initializeSkillButtons();
				
				setupUnitDesc();
			}
		}
		else if (selectedSkill != null && selectedSkill.Price <= Cache.Instance.XP)
		{
			Cache.Instance.ChangeXP(-selectedSkill.Price);
			// Adds SKILL_SHELLS both in PlayerInfo and on the selected info, so the description
			// shows the new count.
			PlayerInfo.Instance.SetSkillShells(selectedSkill.Skill, selectedSkill.Shells + SKILL_SHELLS, false);
			selectedSkill.Shells += SKILL_SHELLS;
			Cache.Instance.Commit();
			
			disposeButtons();
			initializeUnitButtons();
			initializeSkillButtons();
			
			setupSkillDesc();
		}
	}

	#endregion

	protected override void dispose ()
	{
		// Buttons are destroyed before the base cleanup runs.
		disposeButtons ();
		addButton = null;
		base.dispose ();
	}
	
	private void disposeButtons()
	{
		// The null checks cover a dispose that happens before the buttons were ever built.
		if (buttons != null)
		{
			foreach (GameObject gmButton in buttons)
			{
				Destroy (gmButton);
			}
		}
		
		if (skillButtons != null)
		{
			foreach (GameObject gmButton in skillButtons)
			{
				Destroy (gmButton);
			}
		}
	}
}
