/*
 * Base for unit buttons. Initialize stores the unit and the callback, then runs setupBack,
 * setupLabel and setupLevelStars in that order, so a subclass sets the button size in setupBack
 * before the star strip is placed. Subclasses must override starsPosition.
 */
using Bravelio.Entities.Units;
using Bravelio.Utils;
using System;
using UnityEngine;

internal class UnitButtonBehaviour : ButtonBehaviour
{
	protected UnitInfo unit;

	protected UnitButtonClickCallback clickCallback;

	[SerializeField]
	private SpriteBehaviour levelStars;

	public virtual void Initialize(UnitInfo inUnitInfo, UnitButtonClickCallback inCallback)
	{
		this.unit = inUnitInfo;
		this.clickCallback = inCallback;
		this.setupBack();
		this.setupLabel();
		this.setupLevelStars();
	}

	protected virtual void setupBack()
	{
	}

	protected void setupLevelStars()
	{
		BitmapAtlas bitmapAtlas = BitmapAtlases.Instance.Get("images/main");
		Rect frame = bitmapAtlas.GetFrame("images/buttons/units/unit_level");
		// Crops the star strip to (UpgradeLevel + 1) thirds of its width, so level 1 shows two
		// thirds and a missing LevelInfo gives zero width.
		this.levelStars.Initialize(new Rect(frame.x, frame.y, (this.unit.LevelInfo != null) ? ((float)(this.unit.LevelInfo.UpgradeLevel + 1) * frame.width / 3f) : 0f, frame.height), 1f, 1f);
		this.levelStars.SetCenterPoint(new Vector2(0f, 0.5f));
		// Aligns the strip to the button's left edge and raises it to the top; only the z of
		// starsPosition is used.
		this.levelStars.transform.localPosition = new Vector3(-this.button_width / 2f, (this.button_height - frame.height) / 2f, this.starsPosition.z);
	}

	protected virtual Vector3 starsPosition
	{
		get
		{
			throw new NotImplementedException("this accessor should be overriden");
		}
	}

	protected override void dispose()
	{
		this.levelStars = null;
		this.clickCallback = null;
		this.unit = null;
		base.dispose();
	}

	private void OnDestroy()
	{
		this.dispose();
	}
}
