/*
 * Wraps the in-game ad and reward plugins as one lazily created singleton. Init builds the
 * instance and starts the base ad plugins; AAdsInitWithUserId later configures the player-bound
 * networks from properties and subscribes the event handlers, only once per run. Rewards arrive as
 * plugin events: video rewards grant hard currency with a dialog, or a store item when
 * ShowCVAVideoAd stored a zone id first. Sponsor and gifting rewards add currency locally and
 * mirror it to the server through SendReward. ShowPlacementAd picks a generic interstitial or a
 * Facebook ad from a property-listed placement set, a cooldown since the last recorded impression,
 * and real-money spending.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.Plugins.AAds;
using VideoAds = Zenmetor.Plugins.AAds.VideoAds;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

using zenmetor.Telbeto;
using static AStats;
using Services;

public class AAds_Wrapper
{
    public static bool waitingOnTelbeToSignIn = true;

    /// <summary>
    /// Time of the last Facebook request response or impression, written only by
    /// OnPlacementStatusChanged; starting at MinValue makes the first cooldown check pass.
    /// </summary>
    DateTime lastAdShownTime = DateTime.MinValue;

    private static bool _aAdsInitialized = false;
    /// <summary>
    /// Reset to true after every video reward; RewardItem clears it so that reward grants an item
    /// instead of the hard-currency payout.
    /// </summary>
    private static bool notCVA = true;
    /// <summary>
    /// Zone id stored by ShowCVAVideoAd and consumed, then cleared, by the next video reward.
    /// </summary>
    private static string cvaZoneId;
    private static AAds_Wrapper _instance;
    public static AAds_Wrapper Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Created only by InitGiftingButton; stays null until then, which ShowOrHideGifting tolerates.
    /// </summary>
    private static GameObject _giftingButton
    {
        get;
        set;
    }

    /// <summary>
    /// Must run before AAdsInitWithUserId, because that method and InitCallbacks reach the handlers
    /// through Instance; repeated calls do nothing once the instance exists.
    /// </summary>
    public static void Init()
    {
        if (_instance == null)
        {
            _instance = new AAds_Wrapper();

            // Initializing AAds.
            AAds.Init(EnvComponent.Instance.gameObject);

            // Initializing AAds: PlayHaven.
            // Pass in the name of the game object that will receive unity messages.
            AAds.PlayHaven.Init(EnvComponent.Instance.gameObject.name);

            // Initializing Chartboost.
            AAds.ChartBoost.Init();
            
            // Initializing the Gifting API
            Zenmetor.Plugins.AAds.Gifting.Init();
        }
    }

    private int count = 1;

    /// <summary>
    /// Needs the signed-in player's id, since every network here is keyed to it; the
    /// _aAdsInitialized flag keeps handlers from being subscribed twice.
    /// </summary>
    public void AAdsInitWithUserId()
    {
        if (_aAdsInitialized)
        {
            return;
        }

        String playerID = Telbeto.Instance.playerInfo.playerId;

        ADebug.Log("DDD: AAds_Wrapper.AAdsInitWithUserId() with id -> " + playerID);

        Flurry.SetUserId(playerID);

        Flurry.StartSession(CustomAndroidUtils.Instance.getFlurryKey(), playerID);

        // Endpoint "TEST3" selects the "_STAGE" property suffix, any other endpoint "_LIVE"; both
        // the STAGE and LIVE option keys are filled from that one suffixed property, and missing
        // properties become empty strings.
        var spEnv = "_LIVE";
        if (Env.ids.telbeToEndPoint.ToString().ToUpper().Equals("TEST3"))
            spEnv = "_STAGE";

        var spUserOptions = new SponsorPayProperties
        {
            UserId = playerID
        };
        spUserOptions.Properties["SPONSOR_PAY_CURRENCY_NAME"] = "Gold";
        spUserOptions.Properties["SPONSOR_PAY_APPID_STAGE"] = AJavaTools.Properties.GetProperty("SPONSOR_PAY_APPID" + spEnv, string.Empty);
        spUserOptions.Properties["SPONSOR_PAY_APPID_LIVE"] = AJavaTools.Properties.GetProperty("SPONSOR_PAY_APPID" + spEnv, string.Empty);
        spUserOptions.Properties["SPONSOR_PAY_SECURITY_TOKEN_STAGE"] = AJavaTools.Properties.GetProperty("SPONSOR_PAY_SECURITY_TOKEN" + spEnv, string.Empty);
        spUserOptions.Properties["SPONSOR_PAY_SECURITY_TOKEN_LIVE"] = AJavaTools.Properties.GetProperty("SPONSOR_PAY_SECURITY_TOKEN" + spEnv, string.Empty);
        SponsorPay.Init(spUserOptions);

        // Init TapJoy
        AAds.Tapjoy.SetUserID(playerID);
        AAds.Tapjoy.Init(EnvComponent.Instance.gameObject.name, null);

        // Init Adcolony
        var adcEnv = string.Empty;
        // On "TEST3" the app id and zone ids read the "_STAGE" properties and the zone mapping
        // "_TEST_3"; otherwise the app id uses the unsuffixed property and the mapping "_PROD_2".
        var adcPEnv = "_PROD_2";
        if (Env.ids.telbeToEndPoint.ToString().ToUpper().Equals("TEST3"))
        {
            adcEnv = "_STAGE";
            adcPEnv = "_TEST_3";
        }
        var AdcolonyUserOptions = new VideoAdsProperties
        {
            CustomId = playerID
        };
        AdcolonyUserOptions.Properties["AADS_ADCOLONY_APPID"] = AJavaTools.Properties.GetProperty("ADCOLONY_APPID" + adcEnv, string.Empty);
        AdcolonyUserOptions.Properties["AADS_ADCOLONY_ADZONE_MAPPING"] = AJavaTools.Properties.GetProperty("AADS_ADCOLONY_ADZONE_MAPPING" + adcPEnv, string.Empty);

        AdcolonyUserOptions.Properties["ADCOLONY_APPID"] = AJavaTools.Properties.GetProperty("ADCOLONY_APPID" + adcEnv, string.Empty);
        AdcolonyUserOptions.Properties["ADCOLONY_VIDEO_ZONE_IDS"] = AJavaTools.Properties.GetProperty("ADCOLONY_VIDEO_ZONE_IDS" + adcEnv, string.Empty);
        VideoAds.Init(AdcolonyUserOptions);

        ADebug.Log("DDD: Adcolony -> AADS_ADCOLONY_ADZONE_MAPPING" + adcPEnv + " -> " + AJavaTools.Properties.GetProperty("AADS_ADCOLONY_ADZONE_MAPPING" + adcPEnv, string.Empty));
        ADebug.Log("DDD: Adcolony -> ADCOLONY_APPID" + adcEnv + " -> " + AJavaTools.Properties.GetProperty("ADCOLONY_APPID" + adcEnv, string.Empty));
        ADebug.Log("DDD: Adcolony -> ADCOLONY_VIDEO_ZONE_IDS" + adcEnv + " -> " + AJavaTools.Properties.GetProperty("ADCOLONY_VIDEO_ZONE_IDS" + adcEnv, string.Empty));
        FacebookAds.Init();

        // Handlers are subscribed before the reward query so a SponsorPay answer to QueryRewards
        // is not missed.
        AAds_Wrapper.Instance.InitCallbacks();

        AAds_Wrapper._instance.QueryRewards();
        _aAdsInitialized = true;
    }

    /// <summary>
    /// Each call adds another subscription, so a second call would deliver every reward twice;
    /// AAdsInitWithUserId's guard keeps it to one.
    /// </summary>
    void InitCallbacks()
    {
        //VideoAds callbacks
        VideoAds.VideoAdStatusChanged += new EventHandler<VideoAdsStatusChangedEventArgs>(AAds_Wrapper.Instance.OnVideoAdStatusChanged);
        VideoAds.RewardsReceived += new EventHandler<RewardsReceivedEventArgs>(AAds_Wrapper.Instance.OnVideoAdReward);

        //SponsorPay callbacks
        SponsorPay.RewardsReceived += new EventHandler<RewardsReceivedEventArgs>(AAds_Wrapper.Instance.OnSponsorPayRewardsReceived);

        //Gifting callbacks
        Gifting.RewardsReceived += new EventHandler<RewardsReceivedEventArgs>(AAds_Wrapper.Instance.OnGiftingRewardsReceived);

        //Facebook callbacks
        FacebookAds.PlacementStatusChanged += new EventHandler<PlacementStatusChangedEventArgs>(AAds_Wrapper.Instance.OnPlacementStatusChanged);
    }

    public void ShowPlacementAd(string placement)
    {        
        Debug.Log("FFF: RealMoneySpent " + Env.play.rules.gameState.PlayerData.RealMoneySpent);

        // Parsed as "not listed OR (cooldown done AND spent > 0)". An unlisted placement always
        // gets the generic interstitial; a listed one goes to Facebook unless the cooldown has
        // passed and the player has spent real money, e.g. listed, cooldown done, spent 0 leads to
        // FacebookAds.Show.
        if (!isFacebookPlacementTrigger(placement.ToLower()) || isFacebookAdDelayComplete() && Env.play.rules.gameState.PlayerData.RealMoneySpent > 0)
        {
            Debug.Log("FFF: InvokeEvent(...) - Zenmetor.Plugins.AAds.Advertising.ShowInterstitial(" + placement.ToLower() + ")");
            Zenmetor.Plugins.AAds.Advertising.ShowInterstitial(placement.ToLower());
        }
        else if (isFacebookPlacementTrigger(placement.ToLower()))
        {
            Debug.Log("FFF: InvokeEvent(...) - Zenmetor.Plugins.AAds.FacebookAds.Show(" + placement.ToLower() + ")");
            Zenmetor.Plugins.AAds.FacebookAds.Show(placement.ToLower());
        }
    }

    public void QueryRewards() // Check for Reward
    {

        ADebug.Log("JCZ --> sending SP query");
        // Results arrive later through OnSponsorPayRewardsReceived, not as a return value.
        SponsorPay.QueryRewards();
    }

    public void TestCVA()
    {
    }

    /// <summary>
    /// Free Credits
    /// </summary>
    public void LaunchFreeCredits()
    {
        Zenmetor.Plugins.AAds.Advertising.LaunchGetFreeCredits();
    }

    /// <summary>
    /// Gifting
    /// </summary>
    public bool IsGiftingSupported { get { return false; /* Not currently viable */ } }
    
    public void LaunchGifting()
    {
        // IsGiftingSupported returns false, so this always logs and never launches the plugin.
        if (_instance.IsGiftingSupported)
        {
            ADebug.Log("JCZ --> we are supported");
            Zenmetor.Plugins.AAds.Gifting.Launch();
        }
        else
            ADebug.Log("JCZ --> gifting is unsupported");
    }

    public void InitGiftingButton()
    {
        // Expects a "BottomBoard" object in the loaded scene; the button is parented to it and
        // copies its scale.
        var bottomBoard = GameObject.Find("BottomBoard");

        _giftingButton = (GameObject)GameObject.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/AAdsGiftingButton"));
        _giftingButton.transform.parent = bottomBoard.transform;
        _giftingButton.transform.localScale = bottomBoard.transform.localScale;
        // Offset in world units from the board's position: 1.65 left, 0.7 up, at z 0.
        _giftingButton.transform.position = new Vector3(bottomBoard.transform.position.x - 1.65f, bottomBoard.transform.position.y + 0.7f, 0.0f);

        UIButton giftingButton = _giftingButton.GetComponent<UIButton>();
        giftingButton.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.LaunchGifting)));
    }

    public void ShowOrHideGifting(bool visible)
    {
        // A no-op until InitGiftingButton has created the button.
        if (_giftingButton != null)
        {
            if (visible)
            {
                _giftingButton.SetActive(true);
            }
            else
            {
                _giftingButton.SetActive(false);
            }
        }
    }

    void OnVideoAdStatusChanged(object sender, VideoAdsStatusChangedEventArgs e)
    {
        ADebug.Log("DDD: AAds_Wrapper.OnVideoAdStatusChanged()");
        switch (e.Status)
        {
            case VideoAdsStatus.Preloaded:
                ADebug.Log(String.Format("DDD:AAds_Wrapper.OnVideoAdStatusChanged -> Video preloaded: {0}", e.Source));
                break;
            case VideoAdsStatus.Started:
                ADebug.Log(String.Format("DDD:AAds_Wrapper.OnVideoAdStatusChanged -> Video started: {0}", e.Source));
                break;
            case VideoAdsStatus.Finished:
                ADebug.Log(String.Format("DDD:AAds_Wrapper.OnVideoAdStatusChanged -> Video finished: {0}, completed={1}", e.Source, e.Completed));
                break;
            case VideoAdsStatus.Failed:
                ADebug.LogError(String.Format("DDD:AAds_Wrapper.OnVideoAdStatusChanged -> Video failed: {0}, reason={1}", e.Source, e.Error));
                break;
            default:
                break;
        }
    }

    void OnVideoAdReward(object sender, RewardsReceivedEventArgs e)
    {
        ADebug.Log("DDD: AAds_Wrapper.OnVideoAdReward()");
        ADebug.Log("DDD: AAds_Wrapper.OnVideoAdReward -> Local Rewarding");

        int amount = 0;
        string type = string.Empty;

        // Amounts from all rewards in the event are summed; only the last reward's type is kept.
        foreach (IReward reward in e.Rewards)
        {
            String sponsorAwardStat = "CREDIT_IN_GAME_AWARD";

            switch (reward.Source)
            {
                case "adcolony":
                    sponsorAwardStat = "CREDIT_AD_COLONY_AWARD";
                    break;
                case "flurry":
                    sponsorAwardStat = "CREDIT_FLURRY_AWARD";
                    break;
                default:
                    break;
            }
            // Each reward is confirmed as it is read, whatever its source.
            reward.Confirm();
            amount += reward.Amount;
            type = reward.Type;
        }

        // The item grant runs before the notCVA check because RewardItem clears notCVA, which
        // suppresses the currency payout; if the trimmed zone has no mapped item, notCVA stays
        // true and currency is granted instead.
        if (cvaZoneId != null)
        {
            LocalRewarding("ADCOLONY", cvaZoneId);
            cvaZoneId = null;
        }

        // Adds the summed amount as hard currency locally, mirrors it to the server, then shows a
        // dialog with the amount.
        if (notCVA == true)
        {
            Env.play.rules.AddCurrency(amount, CountableItem.Type.hc, CurrencySource.VIDEOADS);
            SendReward(new Cheat { addHC = amount });

            string title = Zenmetor.Localization.Strings.GetString("video_ads_reward_title");
            string text = Zenmetor.Localization.Strings.GetStringFormat("video_ads_reward_text", amount);
            StandardDialog.CreateOK(title, text);
        }

        // Restored here so the next video reward defaults to the currency path.
        notCVA = true;
    }

    public bool IsCVAVideoAvailable()
    {
        return false;
    }

    public void ShowCVAVideoAd(String id)
    {
       
		ADebug.LogError("DDD: AAds_Wrapper.ShowCVAVideo(" + id + ")");
        // The item is granted when the video's reward arrives (OnVideoAdReward), not on show.
        cvaZoneId = id;
        VideoAds.Show(id);

    }

    void OnSponsorPayRewardsReceived(object sender, RewardsReceivedEventArgs e)
    {
        ADebug.Log("DDD: AAds_Wrapper.OnSponsorPayRewardsReceived()");
        // Unsuccessful events are dropped without confirming any reward.
        if (!e.Successful)
        {
            return;
        }

        int amount = 0;
        foreach (IReward reward in e.Rewards)
        {
            amount += reward.Amount;
            reward.Confirm();
        }

        string title = Zenmetor.Localization.Strings.GetString("video_ads_reward_title");
        string text = Zenmetor.Localization.Strings.GetStringFormat("video_ads_reward_text", amount);
        StandardDialog.CreateOK(title, text);

        // The dialog appears at once, but the currency grant is deferred to a coroutine on the
        // environment component because rules may not exist yet.
        EnvComponent.Instance.StartCoroutine(AwardingSponsorPay(amount));
    }

    IEnumerator AwardingSponsorPay(int amount)
    {
        // Polls once per frame until gameplay rules are available, so a reward answered during
        // startup is not lost.
        while (Env.play.rules == null)
        {
            yield return null;
        }

        Env.play.rules.AddCurrency(amount, CountableItem.Type.hc, CurrencySource.SPONSORPAY);
        SendReward(new Cheat { addHC = amount });
        ADebug.Log("DDD: AAds_Wrapper.AwardingSponsorPay -> Rewarding " + amount + " hard currency");
    }

    void OnGiftingRewardsReceived(object sender, RewardsReceivedEventArgs e)
    {
        foreach (IReward reward in e.Rewards)
        {
            int amount = reward.Amount;
            // Types are matched case-insensitively; a null or unknown type grants nothing, but the
            // reward is still confirmed below.
            switch ((reward.Type != null) ? reward.Type.ToLower() : null)
            {
                case "hc":
                    Env.play.rules.AddCurrency(amount, CountableItem.Type.hc, CurrencySource.GIFTING);
                    SendReward(new Cheat { addHC = amount });
                    break;
                case "sc":
                    Env.play.rules.AddCurrency(amount, CountableItem.Type.sc, CurrencySource.GIFTING);
                    SendReward(new Cheat { addSC = amount });
                    break;
                default:
                    break;
            }
            reward.Confirm();
        }
    }

    public bool isFacebookPlacementTrigger(string placement)
    {
        // The property is one string; a placement counts as listed when it occurs anywhere in it
        // as a substring, and a missing or empty property lists nothing.
        String facebookAdEventsList = AJavaTools.Properties.GetProperty("AADS_FACEBOOK_INTERSTITIAL_PLACEMENT_MAPPING", null);
        Debug.Log("DDD: isFacebookPlacementTrigger(" + placement + ") - facebookAdEventsList = " + facebookAdEventsList);

        if (string.IsNullOrEmpty(facebookAdEventsList) || !facebookAdEventsList.Contains(placement))
        {
            Debug.Log("DDD: isFacebookPlacementTrigger(" + placement + ") - return false");
            return false;
        }
        else
        {
            Debug.Log("DDD: isFacebookPlacementTrigger(" + placement + ") - return true");
            return true;
        }
    }

    public bool isFacebookAdDelayComplete()
    {

        // Measured from lastAdShownTime, which only OnPlacementStatusChanged updates.
        TimeSpan timeSinceLastAdShown = DateTime.Now - lastAdShownTime;

        // The timeout property is in seconds and defaults to "600", i.e. 600 × TicksPerSecond = 10
        // minutes; a non-numeric value makes int.Parse throw.
        TimeSpan adDelayTimespan = new TimeSpan(int.Parse(AJavaTools.Properties.GetProperty("AADS_INTERSTITIAL_TIMEOUT_SECONDS", "600")) * TimeSpan.TicksPerSecond);

        Debug.Log("DDD: isFacebookAdDelayComplete() - timeSinceLastAdShown.TotalMinutes = " + timeSinceLastAdShown.TotalMinutes + " adDelayTimespan = " + adDelayTimespan.TotalMinutes);

        // Strictly greater, so exactly the timeout still counts as not complete.
        if (timeSinceLastAdShown > adDelayTimespan)
        {
            Debug.Log("DDD: isFacebookAdDelayComplete() - return true");
            return true;
        }
        else
        {
            Debug.Log("DDD: isFacebookAdDelayComplete() - return false");
            return false;
        }

    }

    public void OnPlacementStatusChanged(object sender, PlacementStatusChangedEventArgs args)
    {

        Debug.Log("DDD: OnPlacementStatusChanged - args.Placement = " + args.Placement + " args.Status = " + args.Status.ToString() + " args.Source = " + args.Source);

        // Events for placements not in the Facebook list are ignored entirely.
        if (!isFacebookPlacementTrigger(args.Placement))
        {
            return;
        }

        // Either status restarts the cooldown used by isFacebookAdDelayComplete.
        if (args.Status == PlacementStatus.RequestResponse || args.Status == PlacementStatus.ImpressionRecorded)
        {
            Debug.Log("DDD: OnPlacementStatusChanged - lastAdShownTime = DateTime.Now;");
            lastAdShownTime = DateTime.Now;
        }
        else if(!String.IsNullOrEmpty(args.Source) && args.Source.Equals("facebook") && args.Status == PlacementStatus.NoFill )
        {
            // A Facebook no-fill for a listed placement falls back to the generic interstitial for
            // the same placement.
            Debug.Log("DDD: OnPlacementStatusChanged - Zenmetor.Plugins.AAds.Advertising.ShowInterstitial(" + args.Placement + ");");
            Zenmetor.Plugins.AAds.Advertising.ShowInterstitial(args.Placement);
        }
        
    }

    private void LocalRewarding(string sponsor, string zone_id = "")
    {
        // Only "ADCOLONY" (any case) is handled; other sponsors do nothing.
        switch (sponsor.ToUpper())
        {
            case "ADCOLONY":
                // Strips the last underscore and everything after it, e.g.
                // "ad_colony_offer_fail_pve_zone_id_2" becomes "ad_colony_offer_fail_pve_zone_id";
                // an id without an underscore gives Remove(-1), which throws.
                string moduleId = zone_id.Remove(zone_id.LastIndexOf("_"));
                String rewardmodulename;
                // An unmapped key leaves rewardmodulename null, which RewardItem ignores.
                localRewards.TryGetValue(moduleId, out rewardmodulename);

                RewardItem(rewardmodulename);

                break;
        }
    }

    private void RewardItem(String item)
    {
        if (item != null)
        {
            ADebug.LogError("DDD: AAds_Wrapper.RewardItem -> " + item);
            // Cleared before the grant so OnVideoAdReward skips its currency payout for this
            // reward.
            notCVA = false;
            StoreItemRef storeItem = Env.play.rules.reference.Get<StoreItemRef>(item);
            // Sends the item's hard-currency price to the server as an HC cheat, then grants the
            // item locally through the play environment.
            SendReward(new Cheat { addHC = storeItem.price_HC });
            Env.play.RewardItem(storeItem, CountableItem.Type.hc);
        }
    }

    public void SendReward(Cheat thisCheat)
    {
        // Sends a cheat command to the game server so locally granted values reach it; the empty
        // callback ignores the reply.
        Env.cgs.SendCmd_cheat(new Cmd_cheat.Request.Parameters { cheat = thisCheat }, s =>
        {
        });
    }

    private Dictionary<String, CountableItem.Type> localRewardsType =
        new Dictionary<string, CountableItem.Type>()
    {
        { "ad_colony_offer_one_energy_zone_id", CountableItem.Type.full_energy_recharger },
        { "ad_colony_offer_full_energy_zone_id", CountableItem.Type.one_energy_recharger },
        { "ad_colony_offer_success_pve_zone_id", CountableItem.Type.knife },
        { "ad_colony_offer_fail_pve_zone_id", CountableItem.Type.medkit },
        { "ad_colony_offer_success_pvp_zone_id", CountableItem.Type.medkit },
        { "ad_colony_offer_fail_long_pvp_zone_id", CountableItem.Type.law_rocket },
        { "ad_colony_offer_fail_short_pvp_zone_id", CountableItem.Type.sticky_grenade },
        {"ad_colony_offer_success_pve_long_zone_id", CountableItem.Type.law_rocket },
        {"ad_colony_offer_success_pve_short_zone_id", CountableItem.Type.knife },
        {"HC", CountableItem.Type.hc},
        {"SC", CountableItem.Type.sc},
        {"TC", CountableItem.Type.tc}
    };

    /// <summary>
    /// Keys are zone ids after LocalRewarding trims the final underscore segment; values are store
    /// item ids looked up in the rules reference.
    /// </summary>
    private Dictionary<String, String> localRewards =
        new Dictionary<string, string>()
    {
        { "ad_colony_offer_one_energy_zone_id", "item_full_energy_bar" },
        { "ad_colony_offer_full_energy_zone_id", "item_energy_bar" },
        { "ad_colony_offer_success_pve_zone_id", "item_knife_small_pack" },
        { "ad_colony_offer_fail_pve_zone_id", "item_medkit_small_pack" },
        { "ad_colony_offer_success_pvp_zone_id", "item_medkit_small_pack" },
        { "ad_colony_offer_fail_long_pvp_zone_id", "item_law_rocket_small_pack" },
        { "ad_colony_offer_fail_short_pvp_zone_id", "item_s_grenade_small_pack" },
        {"ad_colony_offer_success_pve_long_zone_id", "item_law_rocket_small_pack" },
        {"ad_colony_offer_success_pve_short_zone_id", "item_knife_small_pack" }
    };
}
