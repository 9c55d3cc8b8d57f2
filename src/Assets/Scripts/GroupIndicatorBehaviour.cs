/// <summary>
/// Shows a numeric amount as green text beside an arrow sprite and pins the indicator's world
/// rotation every frame. Setting Amount refreshes the text, and Show turns the label and the arrow
/// on or off together.
/// </summary>
internal class GroupIndicatorBehaviour : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private TextBehaviour label;

	[UnityEngine.SerializeField]
	private SpriteBehaviour arrow;

	private UnityEngine.Renderer arrowRenderer;

	private int amount;

	private void Start()
	{
		this.arrow.Initialize("images/units", "images/units/grouparrow", 1f, 1f);
		this.arrow.SetCenterPoint(new UnityEngine.Vector2(0.5f, 1f));
		this.arrowRenderer = this.arrow.renderer;
		this.label.Color = UnityEngine.Color.green;
		this.label.transform.localPosition = UnityEngine.Vector3.zero;
		this.updateLabel();
	}

	public void Show(bool inShow)
	{
		if (this.label != null)
		{
			this.label.Enabled = inShow;
		}
		if (this.arrowRenderer != null)
		{
			this.arrowRenderer.enabled = inShow;
		}
	}

	public int Amount
	{
		get
		{
			return this.amount;
		}
		set
		{
			this.amount = value;
			this.updateLabel();
		}
	}

	private void updateLabel()
	{
		if (this.label != null)
		{
			this.label.Text = this.amount.ToString();
		}
	}

	private void Update()
	{
		// Overwrites the world rotation with Euler(0, 1, 0) every frame, so a rotating parent
		// never turns the indicator.
		base.transform.rotation = UnityEngine.Quaternion.Euler(UnityEngine.Vector3.up);
	}

	private void OnDestroy()
	{
		this.label = null;
		this.arrowRenderer = null;
	}
}
