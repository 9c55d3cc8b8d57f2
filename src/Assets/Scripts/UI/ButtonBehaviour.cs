using Bravelio.Entities.Fonts;
using Bravelio.Utils;
using UnityEngine;

/// <summary>
/// The base of the buttons drawn in the scene: a sprite back, a label and a box collider that takes the clicks.
/// </summary>
public abstract class ButtonBehaviour : MonoBehaviour
{
	/// <summary>
	/// The design resolution that tuneUpSize scales to.
	/// </summary>
	private const float SCENE_WIDTH = 1280f;

	protected const float COLLIDER_DEPTH = 10f;

	protected readonly float SCENE_HEIGHT = 800f;

	#region Fields

	[SerializeField]
	protected SpriteBehaviour back;

	[SerializeField]
	protected TextBehaviour label;

	[SerializeField]
	protected GUISkin skin;

	/// <summary>
	/// Buttons start enabled. Enabled only stores the flag; subclasses read it for their looks and
	/// clicks.
	/// </summary>
	protected bool isEnabled = true;

	protected float button_width;

	protected float button_height;

	/// <summary>
	/// The label's position on the button.
	/// </summary>
	protected Vector2 labelPos;

	#endregion

	public bool Enabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}

	#region Setups

	/// <summary>
	/// Shows inViewSrc of inAtlas on the back at inLocalPos; the button takes its size for its own and for the collider's.
	/// </summary>
	protected virtual void setupBack(string inAtlas, string inViewSrc, Vector3 inLocalPos)
	{
		Rect frame = setTexture(back, inAtlas, inViewSrc, inLocalPos);
		button_width = frame.width;
		button_height = frame.height;
		setupCollider(button_width, button_height, COLLIDER_DEPTH);
	}

	protected virtual void setupLabel()
	{
		setupLabel(TextAlignment.Center, TextAnchor.MiddleCenter);
	}

	protected void setupLabel(TextAlignment inAlignment, TextAnchor inAnchor)
	{
		label.Alignment = inAlignment;
		label.Anchor = inAnchor;
		label.Font = Fonts.Instance.GetProperFont(skin.label.font);
	}

	protected void updateLabelPosition()
	{
		label.transform.localPosition = labelPos;
	}

	/// <summary>
	/// Fits the button to the screen: scales it by the smaller of the screen's ratios to the 1280x800 scene,
	/// the horizontal and the vertical one, which it gives.
	/// </summary>
	protected void tuneUpSize(out float outWidthScale, out float outHeightScale)
	{
		// Example: 1024x768 gives 0.8 and 0.96, so the button is scaled by 0.8.
		outWidthScale = Screen.width / SCENE_WIDTH;
		outHeightScale = Screen.height / SCENE_HEIGHT;
		float scale = Mathf.Min(outWidthScale, outHeightScale);
		// z stays 1 so the collider's depth and the layer offsets are not scaled.
		transform.localScale = new Vector3(scale, scale, 1f);
	}

	/// <summary>
	/// Sets the collider that takes the clicks: inWidth x inHeight around the button, inDepth behind it.
	/// </summary>
	protected void setupCollider(float inWidth, float inHeight, float inDepth)
	{
		BoxCollider box = GetComponent<BoxCollider>();
		// An existing box is reused, so repeated setups do not add colliders.
		if (box == null)
		{
			box = gameObject.AddComponent<BoxCollider>();
		}
		box.size = new Vector3(inWidth, inHeight, inDepth);
		box.center = new Vector3(0f, 0f, inDepth / 2f);
	}

	protected Rect setTexture(GameObject inObject, string inAtlas, string inSrc, Vector3 inLocalPos)
	{
		return setTexture(inObject.GetComponent<SpriteBehaviour>(), inAtlas, inSrc, inLocalPos);
	}

	/// <summary>
	/// Shows inSrc of inAtlas on inSprite at inLocalPos; gives the frame (its width and height in pixels).
	/// </summary>
	protected Rect setTexture(SpriteBehaviour inSprite, string inAtlas, string inSrc, Vector3 inLocalPos)
	{
		Rect frame = BitmapAtlases.Instance.Get(inAtlas).GetFrame(inSrc);
		inSprite.Initialize(frame, 1f, 1f);
		inSprite.transform.localPosition = inLocalPos;
		return frame;
	}

	#endregion

	/// <summary>
	/// Whether the left mouse button was let go over the button's collider in this frame and the button is enabled.
	/// </summary>
	protected bool isClicked()
	{
		RaycastHit hit;
		// Raycast gives the nearest hit, so a collider in front of this button takes the click
		// instead.
		return isEnabled && Input.GetMouseButtonUp(0) && collider != null
			&& Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, float.MaxValue) && hit.collider == collider;
	}

	protected virtual void dispose()
	{
		back = null;
		label = null;
		skin = null;
	}

	#region Monobehaviours

	// A disabled button hides its label too.
	protected void OnEnable()
	{
		// label is null after dispose.
		if (label != null)
		{
			label.Enabled = true;
		}
	}

	protected void OnDisable()
	{
		if (label != null)
		{
			label.Enabled = false;
		}
	}

	protected void OnDestroy()
	{
		dispose();
	}

	#endregion
}
