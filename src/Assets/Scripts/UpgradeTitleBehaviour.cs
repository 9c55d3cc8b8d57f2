/*
 * Shows the current-stars heading, a star and the live XP balance from Cache, 80 pixels below the
 * top edge at 55 percent of screen width. GUIText positions are viewport fractions, so pixel
 * offsets are divided by the screen size.
 */
using Bravelio;
using Bravelio.Utils;
using UnityEngine;

class UpgradeTitleBehaviour : MonoBehaviour
{
    private const float SCENE_WIDTH = 1280f;
    public const float BUDGET_LABEL_TOP = 80f;
    public const float BUDGET_VALUE_DIVIDER = .55f;

    #region Fields

    [SerializeField]
    private GUIText labelText;

	[SerializeField]
	private SpriteBehaviour star;

    [SerializeField]
    private GUIText balanceText;

    #endregion


	private void Start()
	{
        // The z of 1 is the distance in front of the camera.
        transform.position = Camera.mainCamera.ScreenToWorldPoint(
			new Vector3(Screen.width * BUDGET_VALUE_DIVIDER, Screen.height - BUDGET_LABEL_TOP, 1f));

		this.labelText.text = Localizer.Localize("Current stars:");
        this.labelText.transform.position = new Vector3(BUDGET_VALUE_DIVIDER, 1f - BUDGET_LABEL_TOP / Screen.height, 0f);

		// Star
		var starHolder = BitmapAtlases.Instance.Get("images/main");
		var starFrame = starHolder.GetFrame("images/buttons/upgrade/xp");

		var starPaddingY = 5f;

        star.SetCenterPoint(new Vector2(0f, 0.5f));
        star.Initialize(starFrame, 1f, 1f);

        // Raises the star 5 units in its parent's space.
        star.transform.localPosition = Vector3.up * starPaddingY;

        // The balance starts one star-frame width, as a fraction of screen width, to the right of
        // the divider.
        balanceText.transform.position = new Vector3(
            BUDGET_VALUE_DIVIDER + (starFrame.width / Screen.width),
            1f - BUDGET_LABEL_TOP / Screen.height, 0f);
    }

    private void Update()
    {
		if (balanceText != null)
        {
			// Set again every frame so the text follows changes to Cache.Instance.XP.
			this.balanceText.text = Cache.Instance.XP.ToString();
        }
    }

	private void OnDestroy()
	{
        labelText = null;
		star = null;
        balanceText = null;
    }
}
