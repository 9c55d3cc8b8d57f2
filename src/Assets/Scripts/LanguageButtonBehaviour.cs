/*
 * Drives a menu button for picking a language. Initialize stores the locale and the click
 * callback, builds the background and the label, then scales and places them. Each frame, a click
 * on an enabled button passes the button itself to the callback, so the caller can read Locale and
 * set Selected. Selected turns the label yellow when on and reapplies the font material when off.
 */
using Bravelio.Enums;
using Bravelio.Utils;
using System;
using UnityEngine;

internal class LanguageButtonBehaviour : ButtonBehaviour
{
	[SerializeField]
	private Material fontMaterial;

	private readonly Vector3 BACK_POS = new Vector3(0f, 0f, 0f);

	private Action<LanguageButtonBehaviour> clickCallback;

	private bool isSelected;

	public Locale Locale
	{
		get;
		private set;
	}

	public void Initialize(Locale inLocale, string inLabel, string inViewSrc, Action<LanguageButtonBehaviour> inClickCallback)
	{
		this.Locale = inLocale;
		this.clickCallback = inClickCallback;

		this.setupBack("images/menus", inViewSrc, this.BACK_POS);
		this.setupLabel();

		float widthScale;
		float heightScale;
		this.tuneUpSize(out widthScale, out heightScale);

		// The back moves left by half the button width, scaled by the width factor from
		// tuneUpSize. For example, width 200 and scale 0.5 give x = -50.
		this.back.transform.localPosition = new Vector3(-this.button_width / 2f, 0f, 0f) * widthScale;

		this.label.Text = Localizer.Localize(inLabel);
		this.labelPos = new Vector2(this.button_width * 0.25f, 0f);
		this.updateLabelPosition();
	}

	public bool Selected
	{
		get
		{
			return this.isSelected;
		}
		set
		{
			this.isSelected = value;
			if (this.isSelected)
			{
				this.label.Color = Color.yellow;
			}
			else
			{
				this.label.Material = fontMaterial;
			}
		}
	}

	protected override void setupBack(string inAtlas, string inViewSrc, Vector3 inLocalPos)
	{
		base.setupBack(inAtlas, inViewSrc, inLocalPos);
		// The collider is twice the button width and one button high.
		this.setupCollider(this.button_width * 2f, this.button_height, COLLIDER_DEPTH);
	}

	private void Update()
	{
		if (isEnabled && base.isClicked() && this.clickCallback != null)
		{
			this.clickCallback.Invoke(this);
		}
	}

	protected override void dispose()
	{
		this.clickCallback = null;
		base.dispose();
	}

	private void OnDestroy()
	{
		this.dispose();
	}

	protected override void setupLabel()
	{
		this.setupLabel(TextAlignment.Left, TextAnchor.MiddleLeft);
		if (this.skin.customStyles != null && this.skin.customStyles.Length > 0)
		{
			this.label.Font = this.skin.customStyles[0].font;
		}
	}
}
