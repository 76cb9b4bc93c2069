/*
 * Keeps one customer-support wrapper that tracks the unread notification count. Init creates it
 * once, starts the plugin, subscribes to notification events and seeds the count from the plugin.
 * Each notification event then replaces the count, while launching the viewer and querying
 * notifications are forwarded directly.
 */
using UnityEngine;
using System;

using Zenmetor.Plugins.ACustomerSupport;

public class ACS_Wrapper
{
    private static ACS_Wrapper _instance;
    public static ACS_Wrapper Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Overwritten, not incremented, by each notification event.
    /// </summary>
    private int _notifCount;
    public int NotificationCount
    {
        get { return _instance._notifCount;}
        set { _notifCount = value; }
    }
    /// <summary>
    /// Initialization
    /// </summary>
    public static void Init()
    {
        if (_instance == null)
        {
            _instance = new ACS_Wrapper();
            _instance._notifCount = 0;
            CustomerSupport.Init();
            CustomerSupport.NotificationReceived += new EventHandler<NotificationReceivedEventArgs>(_instance.OnCustomerSupportNotificationReceived);
            
            // Seeded after subscribing, so the count starts from the plugin's current value.
            _instance._notifCount = CustomerSupport.NotificationCount;
        }
    }

    private void OnCustomerSupportNotificationReceived(object sender, NotificationReceivedEventArgs e)
    {
        // The event carries the total count, which replaces the stored value.
        _instance._notifCount = e.NotificationCount;
    }

    /// <summary>
    /// Launch
    /// Get _instance.NotificationCount to see how many new notifications were found in the customer support viewer      
    /// </summary>
    public void LaunchCustomerCare()
    {
        CustomerSupport.Launch();
    }
    
    /// <summary>
    /// QueryNotifications
    /// Performs a call to check store for latest bulletins, if there are any
    /// </summary>
    public void QueryNotifications()
    {
        CustomerSupport.QueryNotifications();
    }
}
