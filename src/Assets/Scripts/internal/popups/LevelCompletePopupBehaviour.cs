/*
 * Runs the end-of-level popup. SetLevelData stores the result and creates the first star sprite.
 * Each onGUI frame then advances one step through a fixed sequence: the enemy-destroyed star, the
 * intact-base star, the rapid-victory star and the rank badge. The menu buttons are drawn only
 * after that sequence ends. A star whose condition failed is destroyed, and the next sprite takes
 * its row. starScaleStep is shared by all sprites and is reset whenever one is created, so only
 * one sprite animates at a time.
 */
using System;
using UnityEngine;
using Bravelio.Entities.Ranks;
using Bravelio.Enums;
using Bravelio.Entities;
using Bravelio.Utils;
using Bravelio.Entities.Sounds;

internal class LevelCompletePopupBehaviour : PopupBehaviour
{
	/// <summary>
	/// Leading blank space in each achievement label leaves room on the left for the star sprite
	/// placed at labelLeftEdge.
	/// </summary>
	private const String SPACER = "                    ";

	private const float INIT_SCALE_STEP = 0.012f;

	private const float INIT_SCALE = 1.4f;

	/// <summary>
	/// The shrink step grows by this factor after every frame, so each sprite shrinks faster as it
	/// goes.
	/// </summary>
	private const float SCALE_MULTIPLIER = 1.03f;
	
	private const int CONTENT_WIDTH = 520;

	private const float CONTENT_HEIGHT = 200;

	private const float CONTENT_TOP = 220;

	private const float CONTENT_STEP = 100;

	private const float SCENE_WIDTH = 1280;

	private const int POPUP_LABEL_TOP = 50;

	private const int POPUP_LABEL_WIDTH = 400;

	private const float POPUP_LABEL_HEIGHT = 50;

	[SerializeField]
	private const float BUTTONS_DIVIDER = 3f / 4;

	private LevelStatistics levelStatistics;

	private global::Bravelio.Entities.Armies.Level level;
	
	private Rank level_rank = Rank.None;

	private String rank_name;

	private Rect rankFrame;

	private Rect xpFrame;
	
	private Rect finalXPFrame;
	
	private int level_xp;
	
	private float time;
	
	private String enemy_destroyed_text;

	private String rapid_victory_text;

	private String intact_base_text;

	private bool isEnemyDestroyedReady;
	
	private bool isRapidVictoryReady;
	
	private bool isIntactBaseReady;
	
	private bool isRankReady;

	private SpriteBehaviour enemyStarSprite;
	
	private SpriteBehaviour rapidVictoryStarSprite;
	
	private SpriteBehaviour intactBaseStarSprite;
	
	private SpriteBehaviour rankSprite;

	/// <summary>
	/// Amount the current sprite shrinks on its next frame; setupTexture resets it to
	/// INIT_SCALE_STEP.
	/// </summary>
	private float starScaleStep;
	
	private int labelLeftEdge;

	private float scaledStep;

	private float startPos;

	public Material MenusMaterial { get; set; }

	// Public //
	
	public void SetLevelData(float inElapsedTime, int inLevelXP, Rank inLevelRank, global::Bravelio.Entities.Armies.Level inLevel, LevelStatistics inLevelStatistics)
	{
		level_xp = inLevelXP;
		time = inElapsedTime;
		levelStatistics = inLevelStatistics;
		level = inLevel;
		level_rank = inLevelRank;
		// Rank name and frame are resolved only for a real rank; with Rank.None, rankFrame keeps
		// its default value.
		if (level_rank != Rank.None) {
			RankInfo rankInfo = Ranks.GetRank(level_rank);
			BitmapAtlas atlas = BitmapAtlases.Instance.Get("images/menus");
			rank_name = Localizer.Localize(rankInfo.Name);
			rankFrame = atlas.GetFrame(rankInfo.Src);
		}
		BitmapAtlas mainAtlas = BitmapAtlases.Instance.Get("images/main");
		xpFrame = mainAtlas.GetFrame("images/mainscene/xp");
		finalXPFrame = mainAtlas.GetFrame("images/buttons/upgrade/xp");
		enemy_destroyed_text = SPACER + Localizer.Localize("EnemyDestroyed");
		rapid_victory_text = SPACER + Localizer.Localize("RapidVictory");
		intact_base_text = SPACER + Localizer.Localize("IntactBase");
		// Centres the CONTENT_WIDTH column horizontally; for example, a Screen.width of 1280 gives
		// 380.
		labelLeftEdge = (Screen.width - CONTENT_WIDTH) / 2;
		scale = Screen.width / SCENE_WIDTH;
		scaledStep = scale * CONTENT_STEP;
		// startPos is the first row's top in screen pixels and scaledStep is the row spacing; at
		// 1280 wide they come to 320 and 100.
		startPos = scale * (CONTENT_TOP + CONTENT_STEP);
		// Row index of the first label: a level_xp of 1 gives 0 and a level_xp of 3 gives -1.
		// onGUI recomputes the same value, so stars and labels share rows.
		float i = (1 - level_xp) / 2.0f;
		setupStar(i, out enemyStarSprite);
	}

	private void setupStar(float inRow, out SpriteBehaviour outSprite)
	{
		// Screen-point y counts up from the bottom while GUI rows count down from the top, hence
		// Screen.height minus the row offset. z is the distance in front of the camera, so each
		// later row sits one unit closer.
		outSprite = setupTexture("Star", xpFrame, Material, Camera.mainCamera.ScreenToWorldPoint(new Vector3(labelLeftEdge, Screen.height - (startPos + scaledStep * inRow), Camera.mainCamera.near + (level_xp - inRow))));
	}

	private void setupRank(out SpriteBehaviour outSprite)
	{
		// Places the badge at the right edge of the content column, mirroring the stars' left
		// edge, at the height of the first row.
		outSprite = setupTexture("Rank", rankFrame, MenusMaterial, Camera.mainCamera.ScreenToWorldPoint(new Vector3((Screen.width - labelLeftEdge), Screen.height - startPos, Camera.mainCamera.near + 1)));
	}

	/// <summary>
	/// Creates the sprite hidden at INIT_SCALE; an animate method enables the renderer on its first
	/// frame. The AudioSource must exist before Sounds.Play receives spriteObject.audio.
	/// </summary>
	private SpriteBehaviour setupTexture(string inName, Rect inFrame, Material inMaterial, Vector3 inPosition)
	{
		GameObject spriteObject = new GameObject(inName);
		spriteObject.AddComponent<AudioSource>();
		SpriteBehaviour behaviour = spriteObject.AddComponent<SpriteBehaviour>();
		behaviour.renderer.receiveShadows = behaviour.renderer.castShadows = false;
		behaviour.Material = inMaterial;
		behaviour.renderer.enabled = false;
		behaviour.Initialize(inFrame, INIT_SCALE, INIT_SCALE);
		behaviour.transform.parent = Camera.mainCamera.transform;
		behaviour.transform.position = inPosition;
		starScaleStep = INIT_SCALE_STEP;
		Sounds.Play(Sounds.Sound.WhooshHit, spriteObject.audio);
		return behaviour;
	}

	protected override void dispose()
	{
		disposeEnemyStar();
		disposeIntactBaseStar();
		disposeRapidVictoryStar();
		disposeRank();
		base.dispose();
		level = null;
		levelStatistics = null;
	}

	private void disposeEnemyStar()
	{
		if (enemyStarSprite != null) {
			// Detaching first takes the sprite out of the camera's children at once, because
			// Destroy only takes effect later in the frame.
			enemyStarSprite.transform.parent = null;
			UnityEngine.Object.Destroy(enemyStarSprite.gameObject);
			enemyStarSprite = null;
		}
	}

	private void disposeRank()
	{
		if (rankSprite != null) {
			rankSprite.transform.parent = null;
			UnityEngine.Object.Destroy(rankSprite.gameObject);
			rankSprite = null;
		}
	}

	private void disposeRapidVictoryStar()
	{
		if (rapidVictoryStarSprite != null) {
			rapidVictoryStarSprite.transform.parent = null;
			UnityEngine.Object.Destroy(rapidVictoryStarSprite.gameObject);
			rapidVictoryStarSprite = null;
		}
	}

	private void disposeIntactBaseStar()
	{
		if (intactBaseStarSprite != null) {
			intactBaseStarSprite.transform.parent = null;
			UnityEngine.Object.Destroy(intactBaseStarSprite.gameObject);
			intactBaseStarSprite = null;
		}
	}

	public override void Initialize(MenuButtonViewHandler[] inButtons, int inColumns) 
	{
		base.Initialize(inButtons, inColumns);
		menuButtons.TopPadding = BUTTONS_DIVIDER;
		menuButtons.LeftPadding = menuButtons.RightPadding = -0.2f;
	}

	/// <summary>
	/// From 1.4 down to 1, starting at a step of 0.012 that grows 3% per frame, takes about 24
	/// shrink frames. One more frame then snaps the scale to 1 and sets the flag.
	/// </summary>
	private void animateRank(SpriteBehaviour inSprite, Rect inFrame, ref bool inReadyFlag)
	{
		float endScale = 1;
		inSprite.renderer.enabled = true;
		float scale = inSprite.Scale.x;
		if (scale > endScale) {
			scale -= starScaleStep;
			inSprite.Initialize(inFrame, scale, scale);
			starScaleStep *= SCALE_MULTIPLIER;
		} else {
			inSprite.Initialize(inFrame, endScale, endScale);
			inReadyFlag = true;
		}
	}

	/// <summary>
	/// Shrinks a star by one step per call. Once the scale reaches 0.3, it swaps in finalXPFrame at
	/// scale 1, sets the ready flag and creates the next sprite: a star at inNextRow, or the rank
	/// badge when inNextRow is -1. From 1.4 this takes about 45 shrink frames, and the out target
	/// is set to null on each of them.
	/// </summary>
	private void animateStar(SpriteBehaviour inStarSprite, out SpriteBehaviour outNextStarSprite, float inNextRow, ref bool inReadyFlag)
	{
		float endScale = 0.3f;
		inStarSprite.renderer.enabled = true;
		float scale = inStarSprite.Scale.x;
		if (scale > endScale) {
			scale -= starScaleStep;
			inStarSprite.Initialize(xpFrame, scale, scale);
			starScaleStep *= SCALE_MULTIPLIER;
			outNextStarSprite = null;
		} else {
			inStarSprite.Initialize(finalXPFrame, 1, 1);
			inReadyFlag = true;
			if (inNextRow != -1) {
				setupStar(inNextRow, out outNextStarSprite);
			} else {
				setupRank(out outNextStarSprite);
			}
		}
	}

	/// <summary>
	/// Only one branch of the chain runs per frame, so the sprites animate strictly one after
	/// another.
	/// </summary>
	protected override void onGUI()
	{
		GUI.Label(new Rect((Screen.width - POPUP_LABEL_WIDTH) / 2f, POPUP_LABEL_TOP, POPUP_LABEL_WIDTH, POPUP_LABEL_HEIGHT), new GUIContent(Localizer.Localize("LevelComplete")), skin.label);
		float i = (1 - level_xp) / 2.0f;

		if (!isEnemyDestroyedReady && enemyStarSprite != null) {
			animateStar(enemyStarSprite, out intactBaseStarSprite, i + 1, ref isEnemyDestroyedReady);
		} else if (!isIntactBaseReady && intactBaseStarSprite != null) {
			// The intact-base star is kept only when remaining health is above 0.99. Otherwise a
			// rapid-victory star takes row i + 1, the row the intact star held, and the intact
			// label is never drawn.
			if (levelStatistics.RemainHealth > 0.99f) {
				animateStar(intactBaseStarSprite, out rapidVictoryStarSprite, i + 2, ref isIntactBaseReady);
			} else {
				disposeIntactBaseStar();
				isIntactBaseReady = false;
				setupStar(i + 1, out rapidVictoryStarSprite);
			}
		} else if (!isRapidVictoryReady && rapidVictoryStarSprite != null) {
			// On failure, the rank badge is created directly and no rapid-victory label appears.
			if (time < level.FastLevelTime) {
				animateStar(rapidVictoryStarSprite, out rankSprite, -1, ref isRapidVictoryReady);
			} else {
				disposeRapidVictoryStar();
				isRapidVictoryReady = false;
				setupRank(out rankSprite);
			}
		} else if (!isRankReady && rankSprite != null) {
			animateRank(rankSprite, rankFrame, ref isRankReady);
		} else if (isRankReady && menuButtons != null) {
			menuButtons.OnGUI();
		}

		// Rows run enemy, then intact base, then rapid victory, and i advances past intact base
		// only when it is shown. So rapid victory moves up a row whenever the intact-base star was
		// dropped, matching where its star was placed.
		if (isEnemyDestroyedReady) {
			GUI.Label(new Rect(labelLeftEdge, (startPos + scaledStep * i), CONTENT_WIDTH, 0), new GUIContent(enemy_destroyed_text), skin.textField);
		}
		i++;
		if (isIntactBaseReady) {
			GUI.Label(new Rect(labelLeftEdge, (startPos + scaledStep * i), CONTENT_WIDTH, 0), new GUIContent(intact_base_text), skin.textField);
			i++;
		}
		if (isRapidVictoryReady) {
			GUI.Label(new Rect(labelLeftEdge, (startPos + scaledStep * i), CONTENT_WIDTH, 0), new GUIContent(rapid_victory_text), skin.textField);
		}
		if (isRankReady && level_rank != Rank.None) {
			// The 400-pixel width, shifted left by 200, centres the name on the badge's x
			// position.
			GUI.Label(new Rect(Screen.width - labelLeftEdge - 200, startPos + rankFrame.height / 2f, 400, 0), new GUIContent(rank_name), skin.label);
		}
	}
}
