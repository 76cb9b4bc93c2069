/*
 * Fades the screen and calls back once the fade time has passed. Init has to run first: it finds
 * the HUD FadeToBlack and remembers its base color. When that HUD object exists, Fade forwards to
 * its FadeIn or FadeOut and waits in a coroutine. Otherwise Fade only times the fade in Update
 * against Env.realTime and invokes the callback when time runs out.
 */
using System;
using System.Collections;
using UnityEngine;
using HUDFadeToBlack = Zenmetor.ContractKiller3.HUD.FadeToBlack;

namespace Zenmetor.ContractKiller3
{
	public class FadeToBlackController : MonoBehaviour
    {
        private System.Action _onFinish;

        private bool _isActive;
        private float _startTime;
        private float _fadeTime;

        private Texture2D _fadeTexture;

        private HUDFadeToBlack _fadeToBlackOnHUD;
        private Color _defaultColor;

        public void Init()
        {
            _fadeTexture = new Texture2D(1, 1);
            _fadeTexture.SetPixel(0, 0, Color.black);
            _fadeTexture.Apply();

            _fadeToBlackOnHUD = Utils.FindObjectOfType< HUDFadeToBlack >();
            if (_fadeToBlackOnHUD != null)
            {
                _defaultColor = _fadeToBlackOnHUD.BaseColor;
            }
        }

        /// <summary>
        /// A direction of true selects FadeIn, false selects FadeOut.
        /// </summary>
        public void Fade(System.Action onFinish,bool direction, float fadeTime)
        {
            if (_fadeToBlackOnHUD != null)
            {
                if (direction)
                {
                    _fadeToBlackOnHUD.FadeIn(fadeTime);
                }
                else
                {
                    _fadeToBlackOnHUD.FadeOut(fadeTime);
                }

                StartCoroutine(WaitAndFinish(onFinish, fadeTime));
            }
            else
            {       
                _isActive = true;
                _onFinish = onFinish;
                _fadeTime = fadeTime;
                _startTime = Env.realTime.SinceStartup;
            }
        }
        
        /// <summary>
        /// Sets the overlay color and fades in with zero duration, so the color appears at once.
        /// StopFadeWithColor only restores the color saved in Init.
        /// </summary>
        public void PlayFadeWithColor(Color col)
        {
            if (_fadeToBlackOnHUD != null)
            {
                _fadeToBlackOnHUD.BaseColor = col;
                _fadeToBlackOnHUD.FadeIn(0);
            }
        }
        
        public void StopFadeWithColor()
        {
            if(_fadeToBlackOnHUD != null)
            {
                _fadeToBlackOnHUD.BaseColor = _defaultColor;
            }
        }

        IEnumerator WaitAndFinish( System.Action onFinish, float interval )
        {
	        // WaitForSeconds counts scaled time, so multiplying by timeScale keeps the wait near
	        // the requested real time: 2 seconds at timeScale 0.5 waits 1 scaled second, which is
	        // 2 real seconds.
	        yield return new WaitForSeconds(interval * Time.timeScale);

            if (onFinish != null)
            {
                onFinish();
            }
        }


		void Update()
        {
            if(_isActive)
            {
                // A zero or negative fade time finishes on the first Update. With fadeTime 2 and 1
                // second elapsed, t is 0.5 and the wait continues.
                float t = _fadeTime > 0 ? (Env.realTime.SinceStartup - _startTime) / _fadeTime : 1f;
                if (t >= 1f)
                {
                    // Cleared before the callback so it fires once, and a Fade started inside the
                    // callback isn't switched off afterwards.
                    _isActive = false;
                    if (_onFinish != null)
                    {
                        _onFinish();
                    }
                }
            }
        }
    }
}
