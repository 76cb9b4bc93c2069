using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Content of a modal dialog: Init is called last, once the fields are filled, and shows it.
	/// </summary>
	public class ModalDialogContent : MonoBehaviour
	{
		public virtual void Init()
		{
			Show();
		}

		public virtual void Show()
		{
			gameObject.SetActive(true);
			if (IsScaleAnimationEnabled() && Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
			{
				NGUITools.AddMissingComponent<UIAnimationScaleAbsolute>(gameObject).Setup(0.001f, 1f, 0f, 0.2f, Interpolators.EasingType.CircularOut).ForcePlay();
			}
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		public virtual void Destroy()
		{
			ModalDialog.Forget(this);
			Destroy(gameObject);
		}

		public virtual bool IsScaleAnimationEnabled()
		{
			return true;
		}

		protected virtual void OnDestroy()
		{
			ModalDialog.Forget(this);
		}
	}
}
