/*
 * Lays out an upgrade's description panel in viewport fractions. Start prepares a half-scale star
 * and records its size. SetIcon sizes and places the icon. SetUnitDescription or
 * SetSkillDescription then positions and fills the name, price, availability and description
 * labels. Every position goes through the main camera, so the layout follows screen size.
 */
using Bravelio;
using Bravelio.Entities.Units;
using Bravelio.Enums;
using Bravelio.Utils;
using UnityEngine;

class UpgradeDescBehaviour : MonoBehaviour
{
    /// <summary>
    /// World depth shared by the panel and all its labels.
    /// </summary>
    private const float Z = -1f;

    private const float ICON_X = .37f;
    private const float ICON_Y = .26f;
    /// <summary>
    /// The icon box as fractions of screen width and height.
    /// </summary>
    private const float ICON_WIDTH = 3f / 32;
    private const float ICON_HEIGHT = .15f;
    private const float ICON_PADDING = .01f;

    private const float NAME_Y = .33f;
    private const float LEVEL_Y = NAME_Y + .05f;
    private const float LEVEL_HEIGHT = .03f;

    private const float NAME_WIDTH = .16f;
    private const float DESC_WIDTH = .24f;


    private const float STAR_OFFSET = .01f;

    #region Fields

    [SerializeField]
    private SpriteBehaviour icon;

    [SerializeField]
    private TextBehaviour nameLabel;

	[SerializeField]
	private TextBehaviour priceLabel;

	[SerializeField]
	private SpriteBehaviour star;

	[SerializeField]
	private TextBehaviour availabilityLabel;

	[SerializeField]
	private TextBehaviour descLabel;

	private Vector2 starDimensions;

    #endregion



	private void Start()
	{
        transform.position = new Vector3(0f, 0f, Z);

        // Star.
        var starHolder = BitmapAtlases.Instance.Get("images/main");
        var starFrame = starHolder.GetFrame("images/buttons/upgrade/xp");

        var scaleStarMultiplier = .5f;

        // The star's size as a fraction of the screen, used to put the price label just after the
        // star. A 32-pixel-wide frame on a 1280-wide screen gives 0.0125. It stays zero until
        // Start has run.
        starDimensions = new Vector2(
            (scaleStarMultiplier * starFrame.width) / Screen.width,
            (scaleStarMultiplier * starFrame.height) / Screen.height);

        // Hidden until a description call decides whether a price is shown.
        star.renderer.enabled = false;

        // With a top-left pivot, the star's position is its top-left corner.
        star.SetCenterPoint(new Vector2(0f, 1f));
        star.Initialize(starFrame, scaleStarMultiplier, scaleStarMultiplier);
	}

    public void SetIcon(string inAtlas, Material inMaterial, string inIconSrc)
    {
        var iconHolder = BitmapAtlases.Instance.Get(inAtlas);
        var iconFrame = iconHolder.GetFrame(inIconSrc);

        icon.Material = inMaterial;

        // The smaller ratio fits the icon inside the box and keeps its aspect. On a 1280 by 720
        // screen the box is 40 by 108 pixels, so an 80 by 80 frame gets 0.5.
        var scaleIconMultiplier = Mathf.Min(
            (Screen.width * ICON_WIDTH) / iconFrame.width,
            (Screen.height * ICON_HEIGHT) / iconFrame.height);

        icon.SetCenterPoint(new Vector2(0f, 1f));
        icon.Initialize(iconFrame, scaleIconMultiplier, scaleIconMultiplier);

        // The third value is a distance from the camera. Z minus the camera's z puts the point at
        // world depth Z when the camera looks along positive z.
        icon.transform.position = Camera.mainCamera.ViewportToWorldPoint(
            new Vector3(ICON_X, 1f - ICON_Y, Z - Camera.mainCamera.transform.position.z));
    }

    public void SetUnitDescription(string inName, int inPrice, bool inTop, int inLevel, string inDescription)
    {
        var camera = Camera.mainCamera;

        // A top-level unit shows no star, price or next level.
        star.renderer.enabled = !inTop;

        if (!inTop)
        {
            star.transform.position = camera.ViewportToWorldPoint(
                new Vector3(ICON_X + ICON_WIDTH + ICON_PADDING, NAME_Y + .40f, Z - camera.transform.position.z));

            priceLabel.transform.position = camera.ViewportToWorldPoint(
                new Vector3(ICON_X + ICON_WIDTH + ICON_PADDING + starDimensions.x, NAME_Y + .41f, Z - camera.transform.position.z));
            priceLabel.Text = inPrice.ToString();

            availabilityLabel.transform.position = camera.ViewportToWorldPoint(
                new Vector3(ICON_X + ICON_WIDTH + ICON_PADDING, NAME_Y + .29f, Z - camera.transform.position.z));
            // The level shown is inLevel plus 2, so an inLevel of 0 reads "Level 2".
            availabilityLabel.Text = Localizer.Localize("Level")  + " " + (inLevel + 2);
        }
        else
        {
            priceLabel.Text = string.Empty;
            availabilityLabel.Text = string.Empty;
        }

        nameLabel.transform.position = camera.ViewportToWorldPoint(
			new Vector3(ICON_X + ICON_WIDTH + ICON_PADDING, NAME_Y + .34f, Z - camera.transform.position.z));
        nameLabel.Text = Localizer.Localize(inName);

        descLabel.transform.position = camera.ViewportToWorldPoint(
			new Vector3(ICON_X + ICON_PADDING, NAME_Y + .26f, Z - camera.transform.position.z));
        descLabel.Color = new Color(.8f, .8f, .8f);
        // Unit descriptions are shown as passed, while skill descriptions go through Localizer.
        descLabel.Text = inDescription;
    }

    public void SetSkillDescription(string inName, int inPrice, int inShells, string inDescription)
    {
        var camera = Camera.mainCamera;

        // A skill always shows its price next to the star.
        star.renderer.enabled = true;

        star.transform.position = camera.ViewportToWorldPoint(
			new Vector3(ICON_X + ICON_WIDTH + ICON_PADDING, NAME_Y + .40f, Z - camera.transform.position.z));

        priceLabel.transform.position = camera.ViewportToWorldPoint(
			new Vector3(ICON_X + ICON_WIDTH + ICON_PADDING + this.starDimensions.x, NAME_Y + .41f, Z - camera.transform.position.z));
        priceLabel.Text = inPrice.ToString();
        
        nameLabel.transform.position = camera.ViewportToWorldPoint(
			new Vector3(ICON_X + ICON_WIDTH + ICON_PADDING, NAME_Y + .34f, Z - camera.transform.position.z));
        // Wrap widths are in pixels, taken from the screen width: 0.16 of 1280 is 204.8.
        nameLabel.WrapWidth = NAME_WIDTH * Screen.width;
        nameLabel.Text = Localizer.Localize(inName);

        availabilityLabel.transform.position = camera.ViewportToWorldPoint(
			new Vector3(ICON_X + ICON_PADDING / 2, NAME_Y + .255f, Z - camera.transform.position.z));
        availabilityLabel.Text = Localizer.Localize("YouHave") + " " + inShells;

        descLabel.transform.position = camera.ViewportToWorldPoint(
			new Vector3(ICON_X + ICON_PADDING / 2, NAME_Y + .19f, Z - camera.transform.position.z));
        descLabel.WrapWidth = DESC_WIDTH * Screen.width;
        descLabel.Color = new Color(.8f, .8f, .8f);
        descLabel.Text = Localizer.Localize(inDescription);
    }

    private void OnDestroy()
    {
        icon = null;
        star = null;
        nameLabel = null;
        priceLabel = null;

        availabilityLabel = null;

        descLabel = null;
    }
}
