/*
 * Builds the options screen: a mute toggle and a back button go through the inherited menuButtons,
 * and four language flag buttons are instantiated from a prefab into a two-column grid under the
 * header. Choosing a language writes it to Cache.Instance.Locale and runs initializeButtons again,
 * so the text buttons are rebuilt with the new locale while the flags are kept. Leaving by Back or
 * Escape stores the current mute state in the cache and opens the main menu.
 */
using UnityEngine;
using Bravelio;
using Bravelio.Ads;
using Bravelio.Enums;
using Bravelio.Utils;
using Bravelio.Entities.Sounds;


public class OptionsMenuBehaviour : MenuBehaviour
{
    # region Inspector variables

    [SerializeField]
    private const float BUTTONS_DIVIDER_Y = 0.8f;
    
    [SerializeField]
    private GameObject buttonPrefab = null;

    # endregion


    # region Private variables

    /// <summary>
    /// Created once by initializeLanguageButtons and reused afterwards; onLanguageClicked walks it
    /// to keep exactly one flag selected.
    /// </summary>
    LanguageButtonBehaviour[] languageButtons = null;

    # endregion
    	
    # region Monobehaviours

    void Update()
    {
        // Escape goes to the same handler as the Back button; the handler ignores its argument, so
        // null is passed.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.onBackClicked(null);
        }
    }

    # endregion


    # region Implementations

    protected override void setupAds()
    {
        AdsManager.Show(false);
    }

    protected override void initializeButtons()
    {
        base.initializeButtons();

        menuButtons.TopPadding = BUTTONS_DIVIDER_Y;

        menuButtons.Initialize(new MenuButtonViewHandler[] 
        { 
            new MenuButtonViewHandler(Bravelio.Entities.Sounds.Sounds.MuteSounds ? "SoundsOn" : "SoundsOff", new CallbackDelegate(this.onMuteClicked)),
            new MenuButtonViewHandler("Back", new CallbackDelegate(this.onBackClicked)) 
        });

        // Runs on every initializeButtons call, including the one setLocale makes after a language
        // change.
        this.initializeLanguageButtons();
    }

    private void initializeLanguageButtons()
    {
        // Stops the flags from being created a second time when setLocale rebuilds the buttons.
        if (this.languageButtons != null) return;

        LanguageInfo[] infos = new LanguageInfo[] 
        {
            new LanguageInfo(Locale.EN, "English", "images/flags/en"),
            new LanguageInfo(Locale.RU, "Russian", "images/flags/ru"),
            new LanguageInfo(Locale.FR, "French", "images/flags/fr"),
            new LanguageInfo(Locale.DE, "German", "images/flags/de")
        };

        this.languageButtons = new LanguageButtonBehaviour[infos.Length];

        int index = 0;

        float sceneWidth = Screen.width;
        float sceneHeight = Screen.height;
        float scale = sceneHeight / SCREEN_HEIGHT;
        float leftMargin = sceneWidth * this.menuButtons.LeftPadding;
        float rightMargin = sceneWidth * this.menuButtons.RightPadding;
        // Offsets are truncated to whole pixels; together with the button offset they give the
        // vertical band the flag rows fill.
        float headerOffsetY = (int)((HEADER_TOP + this.header.renderer.bounds.size.y) * scale);
        float btnsOffsetY = (int)(sceneHeight * (1 - this.menuButtons.TopPadding) * scale);
        float buttonWidth = (Screen.width - leftMargin - rightMargin) / 3;
        float buttonHeight = (sceneHeight - headerOffsetY - btnsOffsetY) / 3;

        LanguageButtonBehaviour defaultButton = null;

        foreach (var info in infos)
        {
            // Columns come from index % 2 and rows from 1 + index / 2; for index 3 that is column
            // 1, row 2, and the centre lands at leftMargin + 2 * buttonWidth horizontally.
            var x = leftMargin + buttonWidth * (index % 2 + 0.5f);
            var button = Instantiate(this.buttonPrefab) as GameObject;
            button.transform.position = Camera.mainCamera.ViewportToWorldPoint(new Vector3((x + buttonWidth / 2) / Screen.width, 
                                                                         1 - (headerOffsetY + buttonHeight * (1 + index / 2)) / sceneHeight,
                                                                         Camera.mainCamera.near + 10));
            var buttonBehaviour = button.GetComponent<LanguageButtonBehaviour>();
            buttonBehaviour.Initialize(info.Locale, info.LabelKey, info.IconSrc, this.onLanguageClicked);
            // Remembers the flag that matches the locale already in the cache, so it starts
            // selected.
            if (Cache.Instance.Locale == info.Locale)
            {
                defaultButton = buttonBehaviour;
            }
            this.languageButtons[index++] = buttonBehaviour;
        }

        // Selects the cached locale's flag and applies that locale again, which also rebuilds the
        // text buttons.
        this.onLanguageClicked(defaultButton);
    }

    void OnDestroy()
    {
        this.dispose();
    }

    private void setLocale(Locale inLocale)
    {
        Cache.Instance.Locale = inLocale;
        this.initializeButtons();
    }

    private void onLanguageClicked(LanguageButtonBehaviour inButton)
    {
        foreach (var button in this.languageButtons)
        {
            // Compares by reference, so only the clicked flag stays selected.
            button.Selected = button == inButton;
        }
        this.setLocale(inButton.Locale);
    }

    private void onMuteClicked(MenuButtonViewHandler inButton)
    {
        Sounds.MuteSounds = !Sounds.MuteSounds;
        // Re-initializes the same handler in place so its label follows the new mute state.
        inButton.Initialize(Sounds.MuteSounds ? "SoundsOn" : "SoundsOff", new CallbackDelegate(this.onMuteClicked));
    }

    private void onBackClicked(MenuButtonViewHandler inButton)
    {
        // The mute state reaches the cache only on leaving this screen.
        Cache.Instance.MuteSounds = Sounds.MuteSounds;
        this.openMenu("MainMenu");
    }

    # endregion


    # region Entities

    /// <summary>
    /// Bundles a locale with the label key and icon resource path passed to
    /// LanguageButtonBehaviour.Initialize.
    /// </summary>
    private struct LanguageInfo
    {
        private Locale locale;
        private string labelKey;
        private string iconSrc;

        public LanguageInfo(Locale inLocale, string inLabelKey, string inIconSrc)
        {
            this.locale = inLocale;
            this.labelKey = inLabelKey;
            this.iconSrc = inIconSrc;
        }


        # region Properties

        public Locale Locale { get { return this.locale; } }
        public string LabelKey { get { return this.labelKey; } }
        public string IconSrc { get { return this.iconSrc; } }

        # endregion
    }

    # endregion
}
