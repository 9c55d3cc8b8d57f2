/*
 * Builds a level-select shield button. The background depends on isEnabled, the level number is
 * drawn from one sprite per digit, and an optional rank badge and localized rank name are added.
 * Initialize then scales the whole button down to fit the screen height. A click on an enabled
 * button hands the Level entity to the callback.
 */
using Bravelio.Collections;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Ranks;
using Bravelio.Enums;
using Bravelio.Utils;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

internal class LevelButtonBehaviour : ButtonBehaviour
{
	private LevelButtonClickCallback clickCallback;

	private RankInfo rankInfo;

	private Level levelEntity;

	[SerializeField]
	private GameObject level;

	[SerializeField]
	private SpriteBehaviour rank;

	[SerializeField]
	private Material material;

	private readonly Vector2 LABEL_POS = new Vector2(20f, -45f);

	private readonly Vector3 BACK_POS = new Vector3(0f, 0f, 3f);

	private readonly Vector3 DIGIT_POS = new Vector3(0f, 0f, 2f);

	private readonly Vector3 LEVEL_POS = new Vector3(0f, 0f, 1f);

	private readonly Vector3 RANK_POS = new Vector3(0f, 0f, 0f);

	public void Initialize(Level inLevel, Rank inRank, LevelButtonClickCallback inCallback)
	{
		this.levelEntity = inLevel;
		this.rankInfo = Ranks.GetRank(inRank);
		this.clickCallback = inCallback;

		this.setupBack("images/menus", this.isEnabled ? "images/levels/shield" : "images/levels/shield_disabled", this.BACK_POS);
		this.setupLevelNumber();
		this.setupRank();
		this.setupLabel();

		float widthScale;
		float heightScale;
		this.tuneUpSize(out widthScale, out heightScale);

		// Takes the smaller of the height factor and the screen-to-scene height ratio, shrinks it
		// by 20% and caps it at 1. For example, 1.2 and 600/768 give 0.78 × 0.8 = 0.625, which is
		// used for both x and y.
		heightScale = Math.Min(Math.Min(heightScale, (float)Screen.height / this.SCENE_HEIGHT) * 0.8f, 1f);

		this.transform.localScale = new Vector3(heightScale, heightScale, 1f);
		this.labelPos = this.LABEL_POS;
		this.updateLabelPosition();
	}

	private void setupLevelNumber()
	{
		// The digits show Id + 1, so level Id 0 reads as 1.
		char[] digits = (this.levelEntity.Id + 1).ToString().ToCharArray();
		float numberWidth = 0f;

		float overlap = 0f;

		for (int i = 0; i < digits.Length; i++)
		{
			GameObject gameObject = new GameObject();
			gameObject.name = digits[i].ToString();
			SpriteBehaviour spriteBehaviour = gameObject.AddComponent<SpriteBehaviour>();
			gameObject.renderer.castShadows = (gameObject.renderer.receiveShadows = false);
			spriteBehaviour.Material = this.material;
			int digit = int.Parse(digits[i].ToString());

			Rect rect = this.setTexture(gameObject, "images/menus", (!this.isEnabled) ? ResourcesCollection.LevelsDisabled[digit] : ResourcesCollection.LevelsNormal[digit], this.DIGIT_POS);

			gameObject.transform.parent = this.level.transform;
			// Each digit follows the previous one and overlaps it by a fifth of the previous
			// digit's width. For "12" with 30-wide digits, the first digit sits at x = 15 (total
			// 30, overlap 6) and the second at 15 + 30 - 6 = 39 (total 54).
			gameObject.transform.localPosition = new Vector3(rect.width / 2f + numberWidth - overlap, 0f, 0f);

			numberWidth = gameObject.transform.localPosition.x + rect.width / 2f;
			overlap = rect.width / 5f;
		}
		// Shifting the container left by half the total width (27 in the example) centres the
		// number on LEVEL_POS.
		this.level.transform.localPosition = this.LEVEL_POS - Vector3.right * numberWidth / 2f;
	}

	private void setupRank()
	{
		if (this.rankInfo != null)
		{
			this.setTexture(this.rank, "images/menus", this.rankInfo.Src, this.RANK_POS);
			this.rank.transform.Translate(new Vector3(55f, -35f));
			this.rank.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
		}
		else
		{
			// Without rank info the badge object is removed, and setupLabel leaves the label
			// unset.
			UnityEngine.Object.Destroy(this.rank.gameObject);
		}
	}

	protected override void setupLabel()
	{
		if (this.rankInfo != null)
		{
			this.setupLabel(TextAlignment.Right, TextAnchor.UpperRight);
			this.label.Text = Localizer.Localize(this.rankInfo.Name);
		}
	}

	private void Update()
	{
		if (this.isEnabled && this.isClicked() && this.clickCallback != null)
		{
			this.clickCallback.Invoke(this.levelEntity);
		}
	}

	protected override void dispose()
	{
		base.dispose();
		this.rankInfo = null;
		this.levelEntity = null;
		this.clickCallback = null;
	}

	private void OnDestroy()
	{
		this.dispose();
	}
}
