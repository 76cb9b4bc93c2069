/*
 * Keeps one game services manager in a singleton; the first Init creates it and starts sign-in,
 * and later calls only log.
 */
using UnityEngine;

public class ASocial_Wrapper
{
    private static ASocial_Wrapper _instance;
    public static ASocial_Wrapper Instance
    {
        get
        {
            return _instance;
        }
    }

    private AndroidGameServicesManager mAgsManager;
    public AndroidGameServicesManager AndroidGameServices { get { return mAgsManager; } }

    public static void Init()
    {

        ADebug.Log("DDD: ASocial_Wrapper.Init()");

        if (_instance == null)
        {
            _instance = new ASocial_Wrapper();

            _instance.mAgsManager = new AndroidGameServicesManager();
            // Sign-in begins as soon as the manager exists, and only once.
            _instance.mAgsManager.SignIn();
        }
    }
}
