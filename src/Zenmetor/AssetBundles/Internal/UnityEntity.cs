/*
 * Supplies one lazily created component instance that survives scene loads. After the first lookup
 * it is cached. Otherwise an object with a fixed name is found in the scene or newly created with
 * DontDestroyOnLoad.
 */
using UnityEngine;

namespace Zenmetor.AssetBundles.Internal
{
  public class UnityEntity : MonoBehaviour
  {
    private static UnityEntity m_instance = null;

    public static UnityEntity Instance
    { 
      get
      {
        if (m_instance != null)
        {
          return m_instance;
        }

        const string GAMEOBJECT_NAME = "Zenmetor.AssetBundles GameObject";
        
        // An object already in the scene under this name is reused, and it must carry the
        // ZenmetorAssetBundlesUnityEntity component.
        GameObject gameObject = GameObject.Find(GAMEOBJECT_NAME);
        if (gameObject != null)
        {
          m_instance = gameObject.GetComponent<ZenmetorAssetBundlesUnityEntity>();
          Assertion.Check(m_instance != null, "Instance");
          return m_instance;
        }

        gameObject = new GameObject(GAMEOBJECT_NAME);
        gameObject.AddComponent<ZenmetorAssetBundlesUnityEntity>();
        DontDestroyOnLoad(gameObject);
        m_instance = gameObject.GetComponent<ZenmetorAssetBundlesUnityEntity>();
        m_instance.useGUILayout = false;
        // Disabling the component stops Unity's per-frame callbacks on it, since the object is
        // only a persistent instance.
        m_instance.enabled = false;

        return m_instance;
      }
    }
  }
}

/// <summary>
/// The concrete component type that Instance adds and looks up.
/// </summary>
public class ZenmetorAssetBundlesUnityEntity : Zenmetor.AssetBundles.Internal.UnityEntity
{
}
