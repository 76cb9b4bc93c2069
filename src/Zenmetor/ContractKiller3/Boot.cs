/*
 * Plays the intro on the first start and starts the game when it ends; later starts skip it.
 * StartGame maps Traditional or Simplified Chinese device locales to a localization locale and
 * creates the EnvComponent object if none exists yet.
 */
using UnityEngine;
using Zenmetor.SoundManager;
using Zenmetor.Cinematic;
using System;

namespace Zenmetor.ContractKiller3
{
	public class Boot : MonoBehaviour
	{	
		/// <summary>
		/// Static, so it lasts for the whole process: a later Boot in a reloaded scene skips the
		/// intro.
		/// </summary>
		static bool _introPlayed = false;
		
		void Start()
		{
			if( ! _introPlayed )
			{
				Intro.Play(()=>{StartGame();});
				_introPlayed = true;
			}
			else
			{
				StartGame();
			}
		}
		
		void StartGame()
		{
			String locale = AJavaTools.DeviceInfo.GetDeviceLocale();
			
			
			Debug.Log("Boot::StartGame locale is " + locale);
			
			if( locale == "zhtw" || locale == "zhhk")
				Localization.Strings.Locale = "zh-Hant";
			else if( locale == "zhcn" )
				Localization.Strings.Locale = "zh-Hans";
			
			UnityEngine.Object env = UnityEngine.Object.FindObjectOfType(typeof(EnvComponent));
			
			if (env == null)
			{
					EnvComponent.Create();
			}
		}

	}
}
