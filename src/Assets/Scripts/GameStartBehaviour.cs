/*
 * Starts the game once the Start scene wakes. It loads the game XML and passes each of its seven
 * named sections to the matching Initialize, paired by position in the two arrays. It then
 * connects the billing plug-in's eight events to InAppBilling, initializes billing and the ads,
 * and requests the MainMenu scene. The event handlers are added only by the first Awake in a
 * process, while the data, billing and ads are initialized on every Awake.
 */
using Bravelio.Ads;
using Bravelio.Entities.Armies;
using Bravelio.Entities.Blockers;
using Bravelio.Entities.Bullets;
using Bravelio.Entities.Drops;
using Bravelio.Entities.Ranks;
using Bravelio.Entities.Skills;
using Bravelio.Entities.Sounds;
using Bravelio.IAB;
using Bravelio.Utils;
using OnePF;
using UnityEngine;

/// <summary>
/// The game's start (the only behaviour of the first scene, "Start"): loads the game data,
/// starts billing (its handlers registered once a process) and the ads, then opens the main menu.
/// </summary>
public class GameStartBehaviour : MonoBehaviour
{
    #region Constants

    /// <summary>The game data: src/Assets/Resources/data/game.xml.</summary>
    public const string GAME_DATA = "data/game";

    #endregion


    #region Private variables

    /// <summary>
    /// Static, so it outlives the scene: a later Awake in the same process skips adding the
    /// handlers again, which would otherwise deliver each billing event to InAppBilling once more.
    /// </summary>
    private static bool isRegistered;

    #endregion


    #region Monobehaviours

    private void Awake()
    {
        XmlParser.ParseXmlNode(XmlParser.LoadAndGetRoot(GAME_DATA),
            new string[] { "drops", "blockers", "bullets", "skills", "ranks", "sounds", "armies" },
            new XmlChildMatchDelegate[] { Drops.Initialize, Blockers.Initialize, Bullets.Initialize,
                Skills.Initialize, Ranks.Initialize, Sounds.Initialize, Armies.Initialize });

        if (!isRegistered)
        {
            isRegistered = true;
            OpenIABEventManager.billingSupportedEvent += InAppBilling.OnBillingSupported;
            OpenIABEventManager.billingNotSupportedEvent += InAppBilling.OnBillingNotSupported;
            OpenIABEventManager.queryInventorySucceededEvent += InAppBilling.OnQueryInventorySucceeded;
            OpenIABEventManager.queryInventoryFailedEvent += InAppBilling.OnQueryInventoryFailed;
            OpenIABEventManager.purchaseSucceededEvent += InAppBilling.OnPurchaseSucceded;
            OpenIABEventManager.purchaseFailedEvent += InAppBilling.OnPurchaseFailed;
            OpenIABEventManager.consumePurchaseSucceededEvent += InAppBilling.OnConsumePurchaseSucceeded;
            OpenIABEventManager.consumePurchaseFailedEvent += InAppBilling.OnConsumePurchaseFailed;
        }

        InAppBilling.Initialize();
        AdsManager.Initialize(new AdMobProviderCreator());

        // The scene change happens after this Awake returns, at the end of the frame, not here.
        Application.LoadLevel("MainMenu");
    }

    #endregion
}
