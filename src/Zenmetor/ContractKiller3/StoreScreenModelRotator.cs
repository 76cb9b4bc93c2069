using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows a store model and turns it when dragged.
	/// </summary>
	public class StoreScreenModelRotator : MonoBehaviour
	{
		public float Speed = 0.5f;

		private GameObject _model;

		public void Init(string prefabPath)
		{
			Clear();
			_model = Utils.LoadAndInstantiate(prefabPath);
			if (_model != null)
			{
				Utils.PlaceUnderAndApplyLayer(_model, transform);
			}
		}

		public void Clear()
		{
			if (_model != null)
			{
				Destroy(_model);
				_model = null;
			}
		}

		/// <summary>
		/// NGUI drag message.
		/// </summary>
		private void OnDrag(Vector2 delta)
		{
			if (_model != null)
			{
				_model.transform.Rotate(0f, -delta.x * Speed, 0f);
			}
		}
	}
}
