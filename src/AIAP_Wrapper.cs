using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// Singleton over AInAppPurchase and Marketplace. Init must run before Instance is used.
/// </summary>
public class AIAP_Wrapper
{
    private static AIAP_Wrapper _instance;
    public static AIAP_Wrapper Instance
    {
        get
        {
            return _instance;
        }
    }

    public static void Init()
    {
        if (_instance == null)
        {
            ADebug.Log("DDD: AIAP init");
            // The plug-in is initialised before the instance exists, so Instance stays null if
            // this throws.
            AInAppPurchase.Init();
            _instance = new AIAP_Wrapper();
        }
    }

    /// <summary>
    /// IsSupported
    /// Query if the marketplace (e.g. Android Market) supports our requirements
    /// </summary>
    public Boolean IsSupported(StoreCapability arg)
    {
        return Marketplace.IsSupported(arg);
    }

    /// <summary>
    /// LauchGetMoreGames
    /// Launch get more games. iTunes/GetJar store submission support for Get More Games
    /// </summary>
    public void LauchGetMoreGames()
    {
        // Launches nothing when the store lacks this capability.
        if (_instance.IsSupported(StoreCapability.GET_MORE_GAMES))
            Marketplace.LaunchGetMoreGames();
    }

    /// <summary>
    /// Query Owned Items
    /// </summary>
    public void QueryOwnedItems()
    {
        AInAppPurchase.QueryOwnedItems();
    }

    /// <summary>
    /// Query Store Items
    /// </summary>
    public void QueryStoreItems(IList<String> skus)
    {
        AInAppPurchase.QueryStoreItems(skus);
    }

    /// <summary>
    /// Request Purchase
    /// </summary>
    /// <param name="sku"></param>
    /// <param name="iType"></param>
    /// <param name="devPayload"></param>
    public void RequestPurchase(String sku, ItemType iType = ItemType.Managed, String devPayload = null)
    {
        // Defaults to a managed item with no developer payload.
        AInAppPurchase.RequestPurchase(sku, iType, devPayload);
    }
	
	    /// <summary>
    /// LaunchRateGame
    /// Launch rate the game. iTunes/GetJar store submission support for Rate The Game... Requires environment settings
    /// </summary>
    public void LaunchRateGame()
    {
        // Unlike LauchGetMoreGames, this logs when the capability is missing.
        if (Marketplace.IsSupported(StoreCapability.RATE_THE_GAME))
            Marketplace.LaunchRateTheGame();
        else
            ADebug.Log("JCZ --> Rate Game not supported");
    }
    
}
