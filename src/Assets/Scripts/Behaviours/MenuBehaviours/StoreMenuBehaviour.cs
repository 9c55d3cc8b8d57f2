/*
 * Shows the in-app store: a Back button through menuButtons and one StoreButtonBehaviour per
 * billing SKU, laid out in a single row. The header is removed, and the store button's scale is
 * based on screen width. OpenIAB events are subscribed in initializeButtons and unsubscribed in
 * OnDestroy. Tapping a SKU disables every store button until a purchase or consume success or
 * failure event turns them back on. A successful ads_0ff purchase rebuilds the row so it reflects
 * AdsManager.Enabled.
 */
using System;
using System.Collections.Generic;
using Bravelio.Ads;
using Bravelio.IAB;
using OnePF;
using UnityEngine;

public class StoreMenuBehaviour : MenuBehaviour
{
    # region Inspector variables

    /// <summary>
    /// Reference width for scale; a 1920-pixel-wide screen gives 1.5.
    /// </summary>
    private const float SCENE_WIDTH = 1280;

    private const int SMALLPACK_LABEL_OFFSET_Y = 5;
    private const int MEDPACK_LABEL_OFFSET_Y = 20;
    private const int BIGPACK_LABEL_OFFSET_Y = 5;
    private const float BUTTONS_DIVIDER = 0.7f;

    [SerializeField]
    private GameObject storeButtonPrefab = null;

    # endregion


    # region Private variables

    /// <summary>
    /// Store buttons in creation order; onButtonClicked uses a match's position here as the SKU
    /// index.
    /// </summary>
    private GameObject[] buttons = null;

    # endregion


    # region Overrides

    protected override void setupBackground()
    {
        // Set before the base call, from width rather than height as in the other menus.
        this.scale = Screen.width / SCENE_WIDTH;
        base.setupBackground();
        if (this.header != null)
        {
            // The store has no header, so it is destroyed and the reference cleared; layout below
            // therefore uses a header offset of 0.
            Destroy(this.header.gameObject);
            this.header = null;
        }
    }

    protected override void initializeButtons()
    {
        base.initializeButtons();

        this.menuButtons.TopPadding = BUTTONS_DIVIDER;

        MenuButtonViewHandler[] buttons = null;

        buttons = new MenuButtonViewHandler[] 
        { 
            new MenuButtonViewHandler("Back", new CallbackDelegate(this.onBackClicked))  
        };
        this.menuButtons.Initialize(buttons, buttons.Length);

        this.initializeBillingButtons();
        // Subscriptions are static events and must be matched by removeIABListeners, which
        // OnDestroy calls.
        this.addIABListeners();
    }

    # endregion


    # region Action listeners

    private void addIABListeners()
    {
        OpenIABEventManager.purchaseSucceededEvent += this.onPurchaseSucceeded;
        OpenIABEventManager.consumePurchaseSucceededEvent += this.onConsumePurchaseSucceeded;

        OpenIABEventManager.purchaseFailedEvent += this.onIABActionFailed;
        OpenIABEventManager.consumePurchaseFailedEvent += onIABActionFailed;
    }

    private void removeIABListeners()
    {
        OpenIABEventManager.purchaseSucceededEvent -= this.onPurchaseSucceeded;
        OpenIABEventManager.consumePurchaseSucceededEvent -= this.onConsumePurchaseSucceeded;

        OpenIABEventManager.purchaseFailedEvent -= this.onIABActionFailed;
        OpenIABEventManager.consumePurchaseFailedEvent -= onIABActionFailed;
    }

    # endregion


    # region Buttons callbacks

    private void disposeButtons()
    {
        // Destroys the instantiated GameObjects as well as dropping the array, so a rebuild leaves
        // no old buttons in the scene.
        if (this.buttons != null)
        {
            foreach (var button in this.buttons)
            {
                Destroy(button);
            }
            this.buttons = null;
        }
    }

    private void initializeBillingButtons()
    {
        // Clears any previous row first, because a successful ads purchase calls this again.
        this.disposeButtons();

        // Indexed by SKU position, so the i-th SKU uses the i-th image and label offset.
        string[] viewSources = new string[] 
        { 
            "images/billing/small_pack", 
            "images/billing/medium_pack", 
            "images/billing/big_pack",
            "images/billing/ads_off"
        };

        int[] labelOffsetYs = new int[]
        {
            SMALLPACK_LABEL_OFFSET_Y,
            MEDPACK_LABEL_OFFSET_Y,
            BIGPACK_LABEL_OFFSET_Y,
            0
        };

        float sceneWidth = Screen.width;
        float sceneHeight = Screen.height;
        float leftMargin = sceneWidth * this.menuButtons.LeftPadding;
        float rightMargin = sceneWidth * this.menuButtons.RightPadding;
        float headerOffsetY = 0;
        // Halved and scaled by width; with a 720 height, scale 1 and divider 0.7, this is 108,
        // giving buttonHeight 306.
        float btnsOffsetY = (int)(sceneHeight * (1 - this.menuButtons.TopPadding) * this.scale * 0.5f);

        // One slot per SKU plus one more while ads are enabled; with four SKUs and ads on, the row
        // has five slots.
        float buttonWidth = (Screen.width - leftMargin - rightMargin) / (InAppBilling.Skus.Length + (AdsManager.Enabled ? 1 : 0));
        float buttonHeight = (sceneHeight - headerOffsetY - btnsOffsetY) / 2;

        var buttonList = new List<GameObject>();
        
        for (int i = 0; i < InAppBilling.Skus.Length; i++)
        {
            // Skips the ads SKU once ads are disabled; positions still use i, so a skipped SKU
            // leaves its slot empty.
            if (InAppBilling.Skus[i].SkuKey != "ads_0ff" || AdsManager.Enabled)
            {
                var button = addButton(viewSources[i], labelOffsetYs[i], this.onButtonClicked);
                var x = leftMargin + buttonWidth * (i + 0.5f);
                // Centre x is leftMargin + buttonWidth * (i + 1); with buttonHeight 306 on a 720
                // screen, viewport y is 1 - 306 / 720, about 0.575.
                button.transform.position = Camera.mainCamera.ViewportToWorldPoint(new Vector3((x + buttonWidth / 2) / Screen.width, 
                                                                         1 - (headerOffsetY + buttonHeight) / sceneHeight,
                                                                         Camera.mainCamera.near + 10));
                button.transform.localScale = new Vector3(scale, scale, 1);

                var buttonBehaviour = button.GetComponent<StoreButtonBehaviour>();
                // A label is set only for positive values, so a zero-value SKU shows just its
                // image.
                if (InAppBilling.Skus[i].Value > 0)
                {
                    buttonBehaviour.SetLabel(InAppBilling.Skus[i].Value.ToString());
                }

                buttonList.Add(button);
            }
        }

        this.buttons = buttonList.ToArray();
    }

    private GameObject addButton(string inViewSrc, float inLabelOffsetY, Action<GameObject> inCallback)
    {
        // Each button is given its image, label offset and click callback before being returned
        // for placement.
        var result = Instantiate(this.storeButtonPrefab) as GameObject;
        var buttonBehaviour = result.GetComponent<StoreButtonBehaviour>();
        buttonBehaviour.Initialize(inViewSrc, inLabelOffsetY, inCallback);

        return result;
    }

    private void enableButtons(bool inEnable)
    {
        // Walks the current array, so after a rebuild it only touches the new buttons.
        foreach (var button in this.buttons)
        {
            var buttonBehaviour = button.GetComponent<StoreButtonBehaviour>();
            buttonBehaviour.Enabled = inEnable;
        }
    }

    # endregion


    # region Monobehaviours

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            this.openMenu("UpgradeMenu");
        }
    }

    void OnDestroy()
    {
        // Unsubscribes before dispose so the static events do not keep calling a destroyed menu.
        this.removeIABListeners();
        this.dispose();
    }

    # endregion


    # region Callbacks

    private void onBackClicked(MenuButtonViewHandler inButton)
    {
        this.openMenu("UpgradeMenu");
    }

    private void onButtonClicked(GameObject inButton)
    {
        for (int i = buttons.Length - 1; i >= 0; i--)
		{
            // Matching is by reference against the stored buttons; the index found is passed
            // straight to Skus.
            if (this.buttons[i] == inButton.gameObject)
            {
                if (InAppBilling.IsSupported)
                {
                    // Buttons stay disabled until an OpenIAB success or failure handler re-enables
                    // them, which blocks a second purchase in flight; when billing is unsupported
                    // nothing changes.
                    this.enableButtons(false);
                    InAppBilling.Purchase(InAppBilling.Skus[i].SkuKey);
                }

                break;
            }
		}
    }

    void onPurchaseSucceeded(Purchase inPurchase)
    {
        if (inPurchase.Sku == "ads_0ff")
        {
            // Rebuilding reruns the ads check, and enableButtons then acts on the new array.
            this.initializeBillingButtons();
        }
        this.enableButtons(true);
    }

    void onIABActionFailed(string inMessage)
    {
        // The failure handler is shared by purchase and consume failures and only restores the
        // buttons.
        this.enableButtons(true);
    }

    private void onConsumePurchaseSucceeded(Purchase inPurchase)
    {
        this.enableButtons(true);
    }

    # endregion
}
