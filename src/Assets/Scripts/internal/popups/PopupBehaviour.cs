/*
 * Base popup that adds a background sprite as a child when Unity calls Start, then calls the
 * setupOther hook. It creates the menu buttons in Initialize and routes Unity's OnGUI and
 * OnDestroy to the overridable onGUI and dispose. skin can be set before or after Initialize,
 * because the Skin setter and Initialize each pass it to menuButtons once it exists.
 */
using Bravelio.Utils;
using UnityEngine;
using Bravelio.Ads;

internal class PopupBehaviour : MonoBehaviour
{
	protected const float SCREEN_WIDTH = 1280;

	protected const float SCREEN_HEIGHT = 800;

	protected const float PADDING = 50;

	protected GUISkin skin;

	protected MenuButtonsHandler menuButtons;

	protected float scale;

	// Properties //

	public Material Material { get; set;}

	public GUISkin Skin {
		get {
			return skin;
		}
		set {
			skin = value;
			if (menuButtons != null) {
				menuButtons.Skin = skin;
			}
		}

	}

	// Methods //

	private void Start()
	{
		scale = Screen.height / SCREEN_HEIGHT;
		BitmapAtlas atlas = BitmapAtlases.Instance.Get("images/main");
		Rect frame = atlas.GetFrame("images/popup_back");
		GameObject shelter = new GameObject("Shelter");
		SpriteBehaviour sprite = shelter.AddComponent<SpriteBehaviour>();
		sprite.renderer.castShadows = sprite.renderer.receiveShadows = false;
		sprite.Material = Material;
		// Stretches the frame to 1330 by 850 units, slightly larger than the 1280 by 800 reference
		// screen, so the back covers it.
		sprite.Initialize(frame, 1330 / frame.width, 850 / frame.height);	
		shelter.transform.parent = this.transform;
		shelter.transform.localPosition = Vector3.zero;
		setupOther();
	}

	protected virtual void setupOther()
	{

	}

	protected virtual void dispose()
	{
		AdsManager.Show(false);
		skin = null;
		if (menuButtons != null) {
			menuButtons.Dispose();
			menuButtons = null;
		}
	}

	// Public //

	public virtual void Initialize(MenuButtonViewHandler[] inButtons, int inColumns)
	{
		// Ads are shown only on screens at least 1280 pixels wide with a dpi below 150; dispose
		// hides them again.
		if (Screen.width >= SCREEN_WIDTH && Screen.dpi < 150) {
			AdsManager.Show(true);
		}
		menuButtons = new MenuButtonsHandler();
		if (skin != null) {
			menuButtons.Skin = skin;
		}
		menuButtons.Initialize(inButtons, false, inColumns);
	}

	protected void OnDestroy()
	{
		dispose();
	}

	private void OnGUI()
	{
		onGUI();
	}

	protected virtual void onGUI()
	{
		if (menuButtons != null) {
			menuButtons.OnGUI();
		}
	}
}
