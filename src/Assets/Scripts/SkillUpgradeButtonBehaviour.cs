/*
 * Builds a skill upgrade button: a skill icon in a frame, with a panel to its right showing "+N"
 * shells, a localized "Shells" caption and the player's current shell count. Initialize reads
 * availability from the current army. setupBack then measures the panel and the frame, and those
 * sizes place the text fields and size the collider, so setupBack must run before the positions
 * are computed. IsSelected tints the frame and panel, and a click on an enabled button passes the
 * button and a clone of the skill to the callback.
 */
using Bravelio.Entities;
using Bravelio.Entities.Skills;
using Bravelio.Utils;
using UnityEngine;

internal class SkillUpgradeButtonBehaviour : ButtonBehaviour, ISelectable
{
	[SerializeField]
	private SpriteBehaviour frame;

	[SerializeField]
	private SpriteBehaviour panelEdge;

	[SerializeField]
	private SpriteBehaviour panelMiddle;

	[SerializeField]
	private TextBehaviour numberField;

	[SerializeField]
	private TextBehaviour shellsField;

	[SerializeField]
	private Material material;

	[SerializeField]
	private Material disbledMaterial;

	private readonly Vector3 PANEL_POS = new Vector3(0f, 0f, 0.3f);

	private readonly Vector3 EDGE_POS = new Vector3(0f, 0f, 0.2f);

	private readonly Vector3 BACK_POS = new Vector3(0f, 0f, 0.1f);

	private readonly Vector3 FRAME_POS = new Vector3(0f, 2f, 0f);

	private readonly Vector2 NUMBER_OFFSET = new Vector2(0f, -10f);

	private readonly Vector2 SHELLS_OFFSET = new Vector2(60f, -5f);

	private readonly Vector2 LABEL_OFFSET = new Vector2(-10f, 5f);

	private SkillUpgradeButtonClickCallback clickCallback;

	private SkillInfo skill;

	private bool isSelected;

	private Vector3 numberPos;

	private Vector3 shellsPos;

	private float panel_width;

	private float panel_height;

	private int shells;

	private static Color SELECTED_COLOR = new Color(4f, 4f, 1f);

	public void Initialize(SkillInfo inSkill, SkillUpgradeButtonClickCallback inClickCallback, int inShells)
	{
		this.skill = inSkill;
		this.clickCallback = inClickCallback;
		this.shells = inShells;
		// Availability sets the enabled state that IsSelected, the number colour and click
		// handling all read.
		this.isEnabled = PlayerInfo.Instance.CurrentArmy.IsSkillAvailable(this.skill.Skill);
		this.setupBack();
		// For example, button_width 100, panel_height 40 and panel_width 150 give numberPos (50,
		// 10), shellsPos (110, 15) and labelPos (140, -15).
		this.numberPos = new Vector2(this.button_width / 2f, this.panel_height / 2f) + this.NUMBER_OFFSET;
		this.shellsPos = new Vector2(this.button_width / 2f, this.panel_height / 2f) + new Vector2(this.SHELLS_OFFSET.x, this.SHELLS_OFFSET.y);
		this.labelPos = new Vector2(this.panel_width, -this.panel_height / 2f) + this.LABEL_OFFSET;
		this.setupLabel();
	}

	public bool IsSelected
	{
		get
		{
			return this.isSelected;
		}
		set
		{
			this.isSelected = value;
			// A disabled button only swaps its back to the disabled material and leaves the frame
			// and panel untouched.
			if (!this.isEnabled)
			{
				this.back.Material = this.disbledMaterial;
			}
			else if (this.isSelected)
			{
				this.frame.renderer.material.SetColor("_Color", SkillUpgradeButtonBehaviour.SELECTED_COLOR);
				this.panelEdge.renderer.material.SetColor("_Color", SkillUpgradeButtonBehaviour.SELECTED_COLOR);
				this.panelMiddle.renderer.material.SetColor("_Color", SkillUpgradeButtonBehaviour.SELECTED_COLOR);
				// All three sprites end up sharing the frame's tinted material instance.
				Material material = this.frame.renderer.material;
				this.frame.Material = material;
				this.panelEdge.Material = material;
				this.panelMiddle.Material = material;
			}
			else
			{
				Material material = this.material;
				this.frame.Material = material;
				this.panelEdge.Material = material;
				this.panelMiddle.Material = material;
			}
		}
	}

	private void setupBack()
	{
		this.setupPanel();
		this.setupBack("images/gradients", this.skill.Src, this.BACK_POS);
		// _Cutoff is fixed at 1, since this button runs no progress.
		this.back.renderer.material.SetFloat("_Cutoff", 1f);
		this.setupFrame();
		// With button_width 100 and panel_width 150, the collider is 200 wide with its centre at x
		// = (150 - 50) / 2 = 50, so it covers x from -50 to 150, the panel's end.
		this.setupCollider(this.button_width / 2f + this.panel_width, this.button_height, COLLIDER_DEPTH, (this.panel_width - this.button_width / 2f) / 2f);
		float widthScale;
		float heightScale;
		this.tuneUpSize(out widthScale, out heightScale);
	}

	protected void setupCollider(float inWidth, float inHeight, float inDepth, float inCenter)
	{
		this.setupCollider(inWidth, inHeight, inDepth);
		BoxCollider boxCollider = base.collider as BoxCollider;
		boxCollider.center = new Vector3(inCenter, boxCollider.center.y, inDepth / 2f);
	}

	private void setupPanel()
	{
		BitmapAtlas bitmapAtlas = BitmapAtlases.Instance.Get("images/main");
		Rect middleFrame = bitmapAtlas.GetFrame("images/buttons/skills/middle");
		this.panelMiddle.Initialize(middleFrame, 1f, 1f);
		// Both panel pieces anchor at their left middle, so the middle piece starts at x 0 and the
		// edge piece is placed right after it, at the middle piece's width.
		this.panelMiddle.SetCenterPoint(new Vector2(0f, 0.5f));
		this.panelMiddle.transform.localPosition = this.PANEL_POS;
		Rect edgeFrame = this.setTexture(this.panelEdge, "images/main", "images/buttons/skills/edge", this.EDGE_POS + Vector3.right * middleFrame.width);
		this.panelEdge.SetCenterPoint(new Vector2(0f, 0.5f));
		// The panel width is the sum of both pieces, and its height comes from the edge piece
		// alone.
		this.panel_width = middleFrame.width + edgeFrame.width;
		this.panel_height = edgeFrame.height;
	}

	private void setupFrame()
	{
		Rect rect = this.setTexture(this.frame, "images/main", "images/buttons/skills/frame", this.FRAME_POS);
		this.button_width = rect.width;
		this.button_height = rect.height;
	}

	protected override void setupLabel()
	{
		this.numberField.Text = "+" + this.shells.ToString();
		this.numberField.Color = (this.Enabled ? Color.yellow : Color.white);
		this.numberField.transform.localPosition = this.numberPos;
		this.shellsField.transform.localPosition = this.shellsPos;
		this.shellsField.Text = Localizer.Localize("Shells");
		this.setupLabel(TextAlignment.Left, TextAnchor.LowerRight);
		this.label.Text = Localizer.Localize("YouHave") + " " + this.skill.Shells.ToString();
		this.updateLabelPosition();
	}

	protected override void dispose()
	{
		this.clickCallback = null;
		base.dispose();
	}

	private void Update()
	{
		if (this.isEnabled && base.isClicked() && this.clickCallback != null)
		{
			this.clickCallback(this, (SkillInfo)this.skill.Clone());
		}
	}

	private void OnDestroy()
	{
		this.dispose();
	}
}
