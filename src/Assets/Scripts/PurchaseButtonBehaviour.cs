/*
 * Runs a unit purchase button that also shows a production queue. A click passes a clone of the
 * unit to the click callback, but only when the unit has level info and the button is enabled and
 * not restricted. StartCreating queues one unit and starts a timer if none is running. Update
 * turns elapsed time into a 0–1 progress, writes it to the back material's _Cutoff, and on
 * completion hands a clone to the created callback and starts the next queued unit.
 */
using Bravelio.Entities.Units;
using System;
using UnityEngine;

internal class PurchaseButtonBehaviour : UnitButtonBehaviour, ICooldownable
{
	[SerializeField]
	private SpriteBehaviour frame;

	[SerializeField]
	private SpriteBehaviour block;

	[SerializeField]
	private TextBehaviour priceField;

	[SerializeField]
	private Material disabledMaterial;

	[SerializeField]
	private Material enabledMaterial;

	private readonly Vector2 LABEL_POS = new Vector2(37f, 42f);

	private readonly Vector2 PRICE_LABEL_POS = new Vector2(-50f, -60f);

	private readonly Vector3 BACK_POS = new Vector3(0f, -4f, 0.3f);

	private readonly Vector3 BLOCK_POS = new Vector3(0f, -4f, 0.2f);

	private readonly Vector3 FRAME_POS = new Vector3(0f, 0f, 0.1f);

	private readonly Vector3 STARS_POS = new Vector3(0f, 0f, 0f);

	private int _queueUnits;

	private float prevOrthoSize;

	private float progress = 1f;

	private float prevProgress;

	private float startCreateTime;

	private Vector3 priceLabelPos;

	private CreatedCallback unitCreatedCallback;

	private bool isRestricted;

	public bool Restricted
	{
		get
		{
			return this.isRestricted;
		}
		set
		{
			this.isRestricted = value;
			this.setupBack();
			this.setupLabel();
			// Restricting rebuilds the back and the label, then adds the block overlay; lifting
			// the restriction destroys the block object.
			if (this.isRestricted)
			{
				this.setupBlock();
			}
			else
			{
				UnityEngine.Object.Destroy(this.block.gameObject);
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

	public override void Initialize(UnitInfo inUnitInfo, UnitButtonClickCallback inCallback)
	{
		// isEnabled and both label positions are set before base.Initialize because it calls
		// setupBack and setupLabel, which read them for the material, the label and its placement.
		this.isEnabled = (inUnitInfo.LevelInfo != null);
		this.labelPos = this.LABEL_POS;
		this.priceLabelPos = this.PRICE_LABEL_POS;
		base.Initialize(inUnitInfo, inCallback);
		this.queueUnits = 0;
		this.clearProgress();
	}

	public void StartCreating(CreatedCallback inUnitCreatedCallback)
	{
		this.unitCreatedCallback = inUnitCreatedCallback;
		this.queueUnits++;
		this.startCreatingUnit();
	}

	protected void updateSharedMaterial()
	{
		this.back.Material = (this.isEnabled ? this.enabledMaterial : this.disabledMaterial);
	}

	protected override void setupBack()
	{
		this.setupBack("images/gradients", this.unit.IconSrc, this.BACK_POS);
		this.updateSharedMaterial();
		Rect rect = this.setTexture(this.frame, "images/main", "images/buttons/units/frame", this.FRAME_POS);
		this.button_width = rect.width;
		this.button_height = rect.height;
	}

	protected override void setupLabel()
	{
		if (this.isEnabled)
		{
			this.setupLabel(TextAlignment.Center, TextAnchor.MiddleCenter);
			this.updateLabelPosition();
		}
		else
		{
			UnityEngine.Object.Destroy(this.label.gameObject);
		}
		this.setupPriceLabel();
		this.updatePricePosition();
	}

	private void setupPriceLabel()
	{
		this.priceField.Font = this.skin.button.font;
		this.priceField.Text = "$" + this.unit.Price;
	}

	private void updatePricePosition()
	{
		this.priceField.transform.localPosition = this.priceLabelPos;
	}

	private int queueUnits
	{
		get
		{
			return this._queueUnits;
		}
		set
		{
			this._queueUnits = value;
			// Negative counts clamp to 0, and the count is shown only while the label still
			// exists.
			if (this._queueUnits < 0)
			{
				this._queueUnits = 0;
			}
			if (this.label != null)
			{
				this.label.Text = this._queueUnits.ToString();
			}
		}
	}

	private void setupBlock()
	{
		this.setTexture(this.block, "images/main", "images/buttons/units/block", this.BLOCK_POS);
	}

	private void clearProgress()
	{
		this.prevProgress = (this.progress = 1f);
		this.updateSharedMaterial();
		this.startCreateTime = 0f;
		// If units are still queued, the next one starts at once from the current time.
		if (this.queueUnits > 0)
		{
			this.startCreatingUnit();
		}
	}

	private void startCreatingUnit()
	{
		// A startCreateTime of 0 marks that no unit is in progress, so calls while the timer runs
		// only add to the queue.
		if (this.startCreateTime == 0f)
		{
			this.startCreateTime = Time.time;
			this.progress = 0f;
		}
	}

	private void Update()
	{
		if (this.unit.LevelInfo != null && this.isEnabled && !this.isRestricted && base.isClicked() && this.clickCallback != null)
		{
			this.clickCallback(this, (UnitInfo)this.unit.Clone());
		}
		if (this.startCreateTime > 0f)
		{
			// For example, with CreateTime 5 s started at 10 s, progress is 0.5 at 12.5 s and
			// reaches 1 at 15 s.
			this.progress = (Time.time - this.startCreateTime) / this.unit.LevelInfo.CreateTime;
			if (this.progress >= 1f)
			{
				// The queue is decremented before clearProgress so that production restarts only
				// if more units remain.
				this.queueUnits--;
				this.clearProgress();
				if (this.unitCreatedCallback != null)
				{
					this.unitCreatedCallback((UnitInfo)this.unit.Clone());
				}
			}
		}
		if (this.progress != this.prevProgress)
		{
			this.back.renderer.material.SetFloat("_Cutoff", this.progress);
			this.prevProgress = this.progress;
		}
	}

	protected override void dispose()
	{
		this.priceField = null;
		this.block = null;
		this.unitCreatedCallback = null;
		base.dispose();
	}

	private void OnDestroy()
	{
		this.dispose();
	}
}
