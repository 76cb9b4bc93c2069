using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// The plate above a unit or an explosive: its marks (the target mark) and its action
	/// buttons. It goes when its host is removed.
	/// </summary>
	public class UnitPlate : MonoBehaviour,
		Zenmetor.Message.ISubscriber,
		MessageUnitPlatePart.ISubscriber,
		MessageUnitPlateRemove.ISubscriber
	{
		public enum PlateType
		{
			Target,
		}

		public DestructibleActor Host;
		public GameObject TargetPart;
		public readonly ActionButtons ActionButtonController = new ActionButtons();

		void Awake()
		{
			GameMessenger.Get<MessageUnitPlatePart>().Subscribe(this);
			GameMessenger.Get<MessageUnitPlateRemove>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnUnitPlatePart(PlateType type, bool hidden, Unit unit)
		{
			if (unit == Host && type == PlateType.Target)
			{
				TargetPart.SetActive(!hidden);
			}
		}

		public void OnUnitPlateRemove(DestructibleActor actor)
		{
			if (actor == Host)
			{
				Destroy(gameObject);
			}
		}

		/// <summary>
		/// Keeps at most one action button of the plate shown.
		/// </summary>
		public class ActionButtons
		{
			readonly List<ActionButtonPlatePart> _shown = new List<ActionButtonPlatePart>();

			public void ShowPart(ActionButtonPlatePart part)
			{
				foreach (var other in _shown.ToArray())
				{
					HidePart(other);
				}
				part.SetVisibility(true);
				_shown.Add(part);
			}

			public void HidePart(ActionButtonPlatePart part)
			{
				part.SetVisibility(false);
				_shown.Remove(part);
			}
		}
	}
}
