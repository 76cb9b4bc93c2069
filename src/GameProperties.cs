using UnityEngine;
using Zenmetor.JSON;

/// <summary>
/// Build settings. The offline build without asset bundles is the default; a "GameProperties"
/// text asset in Resources overrides it.
/// </summary>
public class GameProperties
{
	public const string ResourcePath = "GameProperties";

	public bool Online = false;
	public bool UseAssetBundles = false;
	/// <summary>The content server the online build reads its dynamic content from.</summary>
	public string ContentUrl;

	public static GameProperties Load()
	{
		TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
		if (asset == null)
		{
			return new GameProperties();
		}
		return JSONCodec.Decode<GameProperties>(asset.text);
	}
}
