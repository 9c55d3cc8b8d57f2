/*
 * Runs a skill button with a reload cycle. StartCreating wraps the caller's callback and starts a
 * timer whose progress drives the back material's _Cutoff. When the reload completes, a clone of
 * the skill reaches the wrapped callback and the glow starts to pulse. Clicks count only while no
 * reload runs. They pass a clone to the click callback and then either hide the glow for immediate
 * skills or show a check mark, which Cancel hides.
 */
using Bravelio.Entities.Skills;
using Bravelio.Enums;
using UnityEngine;

internal class SkillButtonBehaviour : ButtonBehaviour, ICooldownable
{
	[SerializeField]
	private SpriteBehaviour panel;

	[SerializeField]
	private SpriteBehaviour glow;

	[SerializeField]
	private SpriteBehaviour check;

	[SerializeField]
	private Material sectorMaterial;

	private readonly Vector3 CHECK_POS = new Vector3(0f, 0f, 0f);

	private readonly Vector3 LABEL_POS = new Vector3(23f, -29f, 0f);

	private readonly Vector3 PANEL_POS = new Vector3(23f, -29f, 0.1f);

	private readonly Vector3 BACK_POS = new Vector3(0f, 0f, 0.2f);

	private readonly Vector3 GLOW_POS = new Vector3(0f, 0f, 0.3f);

	private float prevProgress = 1f;

	private float progress = 1f;

	private SkillButtonClickCallback clickCallback;

	private CreatedCallback createdCallback;

	private Rect glowFrame;

	private float glowDir = 1f;

	private SkillInfo skill;

	private float startCreateTime;

	private bool isGlowing;

	private float glow_scale;

	public Skill Skill
	{
		get
		{
			return this.skill.Skill;
		}
	}

	public void Initialize(SkillInfo inSkill, SkillButtonClickCallback inClickCallback)
	{
		this.skill = inSkill;
		this.clickCallback = inClickCallback;
		this.labelPos = this.LABEL_POS;
		this.setupBack();
		this.setupLabel();
	}

	public void StartCreating(CreatedCallback inSkillCreatedCallback)
	{
		// onSkillReady runs before the caller's callback, so the glow is already on when the
		// caller reacts.
		this.createdCallback = delegate(object inSkill)
		{
			this.onSkillReady();
			if (inSkillCreatedCallback != null)
			{
				inSkillCreatedCallback(inSkill);
			}
		};
		this.startCreatingSkill();
	}

	public void Cancel()
	{
		if (this.check != null)
		{
			this.check.renderer.enabled = false;
		}
	}

	private void onSkillReady()
	{
		this.isGlowing = true;
		this.updateSharedMaterial();
		this.glow.renderer.enabled = true;
	}

	private void updateSharedMaterial()
	{
		this.back.Material = this.sectorMaterial;
	}

	private void setupBack()
	{
		this.setupBack("images/gradients", this.skill.Src, this.BACK_POS);
		this.updateSharedMaterial();
		this.setTexture(this.panel, "images/main", "images/buttons/skills/text_back", this.PANEL_POS);
		this.glowFrame = this.setTexture(this.glow, "images/main", "images/buttons/skills/skillglow", this.GLOW_POS);
		this.setTexture(this.check, "images/main", "images/buttons/skills/skillcheck", this.CHECK_POS);
		// The glow and the check mark start hidden until the skill is ready or clicked.
		this.glow.renderer.enabled = false;
		this.check.renderer.enabled = false;
	}

	protected override void setupLabel()
	{
		this.setupLabel(TextAlignment.Center, TextAnchor.MiddleCenter);
		this.updateShells();
		this.updateLabelPosition();
	}

	private void updateShells()
	{
		this.label.Text = this.skill.Shells.ToString();
	}

	private void clearProgress()
	{
		this.prevProgress = (this.progress = 1f);
		this.updateSharedMaterial();
		this.startCreateTime = 0f;
	}

	private void startCreatingSkill()
	{
		// The timer starts only when idle, but the shell count label refreshes either way.
		if (this.startCreateTime == 0f)
		{
			this.startCreateTime = Time.time;
			this.progress = 0f;
		}
		this.updateShells();
	}

	private void Update()
	{
		if (this.startCreateTime > 0f)
		{
			// For example, with ReloadTime 4 s, progress is 0.25 one second after the start.
			this.progress = (Time.time - this.startCreateTime) / this.skill.ReloadTime;
			if (this.progress >= 1f)
			{
				this.clearProgress();
				if (this.createdCallback != null)
				{
					this.createdCallback((SkillInfo)this.skill.Clone());
				}
			}
		}
		else if (base.isClicked())
		{
			// This branch is reached only when no reload is running, so clicks during a reload are
			// ignored.
			if (this.clickCallback != null)
			{
				this.clickCallback((SkillInfo)this.skill.Clone());
			}
			// Pulsing stops here, so a non-immediate skill keeps its glow visible at its last
			// scale next to the check mark.
			this.isGlowing = false;
			if (this.skill.Immediate)
			{
				this.glow.renderer.enabled = false;
			}
			else
			{
				this.check.renderer.enabled = true;
			}
		}
		if (this.progress != this.prevProgress)
		{
			this.back.renderer.material.SetFloat("_Cutoff", this.progress);
			this.prevProgress = this.progress;
		}
		if (this.isGlowing)
		{
			// The scale moves 0.003 per frame and reverses above 1 and below 0.8. Starting from 0,
			// it first climbs for about 334 frames.
			this.glow_scale += 0.003f * this.glowDir;
			if (this.glow_scale > 1f)
			{
				this.glowDir = -1f;
			}
			else if (this.glow_scale < 0.8f)
			{
				this.glowDir = 1f;
			}
			// Re-initializing the sprite with the saved glow frame applies the new scale.
			this.glow.Initialize(this.glowFrame, this.glow_scale, this.glow_scale);
		}
	}

	protected override void dispose()
	{
		this.clickCallback = null;
		this.createdCallback = null;
		base.dispose();
	}

	private void OnDestroy()
	{
		this.dispose();
	}
}
