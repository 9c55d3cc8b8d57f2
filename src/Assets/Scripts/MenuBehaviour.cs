using UnityEngine;
using Bravelio.Ads;

/// <summary>
/// The base of the menu scenes: on start it sets up the background, the ads and the menu buttons.
/// </summary>
public class MenuBehaviour : MonoBehaviour
{
	protected const float SCREEN_HEIGHT = 800f;

	protected const float LABEL_WIDTH = 500f;

	/// <summary>
	/// The header's top edge under the screen's top in scene pixels.
	/// </summary>
	protected const float HEADER_TOP = 50f;

	#region Fields

	[SerializeField]
	protected GUISkin skin;

	[SerializeField]
	protected GameObject header;

	[SerializeField]
	protected GameObject back;

	[SerializeField]
	private Material fontMaterial;

	protected MenuButtonsHandler menuButtons;

	/// <summary>
	/// The screen's ratio to the scene the menus are drawn for.
	/// </summary>
	protected float scale = 1f;

	#endregion

	#region Initializations

	/// <summary>
	/// Centers the back in the view, puts the header at the top.
	/// </summary>
	protected virtual void setupBackground()
	{
		// The back is centred on the camera but keeps its own z, so depth order is unchanged.
		Camera camera = Camera.mainCamera;
		if (back != null)
		{
			back.transform.position = new Vector3(camera.transform.position.x, camera.transform.position.y, back.transform.position.z);
		}
		if (header != null)
		{
			header.transform.localScale = new Vector3(scale, scale, 1f);
			// The gap above the header is scaled too: 50 scene pixels become 37.5 on a 600-pixel
			// screen. Position is the sprite's centre, so the header is lowered by half its
			// rendered height to put its top edge there.
			Vector3 top = camera.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height - HEADER_TOP * scale, 0f));
			header.transform.position = new Vector3(top.x, top.y - header.renderer.bounds.size.y / 2f, header.transform.position.z);
		}
	}

	protected virtual void setupAds()
	{
		AdsManager.Show(isAdsAvailable());
	}

	/// <summary>
	/// By default there are no ads; scenes override this to show them.
	/// </summary>
	protected virtual bool isAdsAvailable()
	{
		return false;
	}

	/// <summary>
	/// Starts new menu buttons; the scenes give them their buttons.
	/// </summary>
	protected virtual void initializeButtons()
	{
		// A second call disposes the previous handler before replacing it.
		if (menuButtons != null)
		{
			menuButtons.Dispose();
		}
		menuButtons = new MenuButtonsHandler();
		menuButtons.Skin = skin;
		menuButtons.FontMaterial = fontMaterial;
	}

	#endregion

	protected void drawMenuButtons()
	{
		if (menuButtons != null)
		{
			menuButtons.OnGUI();
		}
	}

	protected void openMenu(string inScene)
	{
		Application.LoadLevel(inScene);
	}

	protected virtual void dispose()
	{
		if (menuButtons != null)
		{
			menuButtons.Dispose();
			menuButtons = null;
		}
		skin = null;
		header = null;
		back = null;
		fontMaterial = null;
	}

	#region Monobehaviours

	protected void Start()
	{
		// Must run first, because setupBackground reads scale. A 600-pixel-tall screen gives 0.75.
		scale = Screen.height / SCREEN_HEIGHT;
		setupBackground();
		setupAds();
		initializeButtons();
	}

	protected void OnGUI()
	{
		drawMenuButtons();
	}

	protected void OnDestroy()
	{
		dispose();
	}

	#endregion
}
