/*
 * Sets up a store menu button with a centred label in the skin's first custom font, if there is
 * one. A click on an enabled button invokes the callback with the button's GameObject. SetLabel
 * replaces the text and re-places the label.
 */
using System;
using UnityEngine;

internal class StoreButtonBehaviour : ButtonBehaviour
{
	private readonly Vector3 BACK_POS = new Vector3(0f, 0f, 1f);

	private Action<GameObject> clickCallback;

	public void Initialize(string inViewSrc, float inLabelOffsetY, Action<GameObject> inClickCallback)
	{
		this.clickCallback = inClickCallback;

		this.setupBack("images/menus", inViewSrc, this.BACK_POS);
		this.setupLabel();

		float widthScale;
		float heightScale;
		this.tuneUpSize(out widthScale, out heightScale);
		
		// The vertical offset scales with the width factor; for example, -20 at 0.5 gives -10.
		this.labelPos = new Vector2(0f, inLabelOffsetY) * widthScale;
		this.updateLabelPosition();
	}

	public void SetLabel(string inDesc)
	{
		this.label.Text = inDesc;
		this.updateLabelPosition();
	}

	private void Update()
	{
		if (this.isEnabled && base.isClicked() && this.clickCallback != null)
		{
			this.clickCallback.Invoke(base.gameObject);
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
		this.setupLabel(TextAlignment.Center, TextAnchor.MiddleCenter);
		if (this.skin.customStyles != null && this.skin.customStyles.Length > 0)
		{
			this.label.Font = this.skin.customStyles[0].font;
		}
	}
}
