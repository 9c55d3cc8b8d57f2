/*
 * Shows a unit upgrade button with an icon, a frame and level stars, inheriting its setup order
 * from the unit button base. IsSelected tints the frame only on enabled buttons. A click on an
 * enabled button passes the button and the unit itself, not a clone, to the callback.
 */
using Bravelio.Entities.Units;
using UnityEngine;

internal class UpgradeButtonBehaviour : UnitButtonBehaviour, ISelectable
{
	[SerializeField]
	private SpriteBehaviour frame;

	[SerializeField]
	private Material enabledMaterial;

	private readonly Vector3 BACK_POS = new Vector3(0f, -4f, 0.2f);

	private readonly Vector3 FRAME_POS = new Vector3(0f, -4f, 0.1f);

	private readonly Vector3 STARS_POS = new Vector3(0f, 0f, 0f);

	private bool isSelected;

	private static Color SELECTED_COLOR = new Color(4f, 4f, 1f);

	public bool IsSelected
	{
		get
		{
			return this.isSelected;
		}
		set
		{
			this.isSelected = value;
			if (this.isEnabled)
			{
				if (this.isSelected)
				{
					// Tints the frame's own material instance and assigns it back; deselecting
					// restores the shared enabled material.
					this.frame.renderer.material.SetColor("_Color", UpgradeButtonBehaviour.SELECTED_COLOR);
					this.frame.Material = this.frame.renderer.material;
				}
				else
				{
					this.frame.Material = this.enabledMaterial;
				}
			}
		}
	}

	protected override UnityEngine.Vector3 starsPosition
	{
		get
		{
			return this.STARS_POS;
		}
	}

	protected override void setupBack()
	{
		base.setupBack("images/main", this.unit.UpgradeSrc, this.BACK_POS);
		this.setTexture(this.frame, "images/main", "images/buttons/upgrade/frame", this.FRAME_POS);
		float widthScale;
		float heightScale;
		this.tuneUpSize(out widthScale, out heightScale);
	}

	private void Update()
	{
		if (this.isEnabled && base.isClicked() && this.clickCallback != null)
		{
			this.clickCallback(this, this.unit);
		}
	}

	private void OnDestroy()
	{
		this.dispose();
	}
}
