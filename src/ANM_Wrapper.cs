/*
 * Wraps the notification manager in a singleton that Init creates once, initialising the manager
 * and applying the enabled flag; afterwards Instance forwards scheduling and clearing calls
 * directly to the manager.
 */
using UnityEngine;
using System;

public class ANM_Wrapper
{
    private static ANM_Wrapper _instance;
    /// <summary>
    /// Null until Init runs.
    /// </summary>
    public static ANM_Wrapper Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Keeps no local copy; each get or set goes to the manager.
    /// </summary>
    public Boolean Enable
    {
        get { return ANotificationManager.IsEnabled(); }
        set { ANotificationManager.SetEnabled(value); }
    }

    
    //Init Notifications
    public static void Init(Boolean enable = true)
    {
        if (_instance == null)
        {            
            _instance = new ANM_Wrapper();
            ANotificationManager.Init();
            // Repeat Init calls skip this block, so a later call with a different enable value
            // changes nothing; set Enable instead.
            _instance.Enable = enable;
        }
    }

    //Android Notifications
    //A future time in seconds.
    public void SendNotificationSecsFromNow(int seconds, string msg, string uri)
    {
        ANotificationManager.ScheduleNotificationSecFromNow(seconds, msg, uri);
    }
    
    //A future time, represented in milliseconds from the epoch.
    public void SendNotificationMillisFromEpoch(long time, string msg, string uri)
    {
        ANotificationManager.ScheduleNotificationMillisFromEpoch(time, msg, uri);
    }

    public void ClearActive()
    {
        ANotificationManager.ClearActiveNotifications();
    }

    public void ClearScheduled()
    {
        ANotificationManager.ClearScheduledNotifications();
    }

}
