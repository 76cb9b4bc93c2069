/*
 * Fading marker for a player node. Setup places it at the node, following transitional nodes
 * through their first link to a real position. Show, Hide or SetState(CoverState) start a fade,
 * and Update advances it each frame by Env.realTime.Delta. A fade takes FadeTime; a finished
 * fade-out deactivates the object, and Show reactivates it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlayerNodeMark : MonoBehaviour
	{
		public enum CoverState
		{
			Safe,
			Danger,
			Blocked,
		}

		enum VisualState
		{
			Appearing,
			Disappearing,
			Visible,
			Invisible,
		}

		#region Public

		float _timeLeft;
		public float FadeTime = 0.5f;

		public PlayerNode Node { get; private set; }

		public void SetState(CoverState state)
		{
			// Only Blocked hides the mark; Safe and Danger both show it the same way.
			if (state == CoverState.Blocked)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}

		public void Setup(PlayerNode node)
		{
			Node = node;

			// The object's active state follows the node's visibility at setup, regardless of any
			// fade in progress.
			gameObject.SetActive(Node.IsVisible);

			var nodeInRealPosition = node;
			while (nodeInRealPosition.IsTransitional)
			{
				// Each transitional node is replaced by the node on its first link until a
				// non-transitional node is reached.
				nodeInRealPosition = nodeInRealPosition.Links[0].LinkedNode as PlayerNode;
			}
			transform.position = nodeInRealPosition.transform.position;
		}

		public void Hide()
		{
			SetState(VisualState.Disappearing);
		}
		
		public void Show()
		{
			SetState(VisualState.Appearing);
		}

		public void Clear()
		{
			Node = null;
			Hide();
		}

		#endregion

		#region MonoBehaviour

		void OnDestroy()
		{
			Node = null;
		}

		void Start()
		{
			var renderers = transform.GetComponentsInChildren<Renderer>();
			foreach (var renderer in renderers)
			{
				// Renderer.material returns a material instance for each renderer, so alpha
				// changes affect only this mark.
				_materials.Add(renderer.material);
			}
			
			// The mark starts invisible unless Show or Hide came before this first frame.
			if (_visualState == VisualState.Invisible)
				SetState(VisualState.Invisible);
		}
	
		void Update()
		{
			UpdateVisualState();
		}

		#endregion

		#region Private

		VisualState _visualState = VisualState.Invisible;
		List<Material> _materials = new List<Material>();

		void SetAlpha(float alpha)
		{
			foreach (var material in _materials)
			{
				var color = material.GetColor("_Color");
				color.a = alpha;
				material.SetColor("_Color", color);
			}
		}

		void SetState(VisualState state)
		{
			switch (state)
			{
			case VisualState.Visible:
				_timeLeft = 0.0f;
				SetAlpha(1.0f);
				break;
			case VisualState.Invisible:
				_timeLeft = 0.0f;
				gameObject.SetActive(false);
				break;
			case VisualState.Appearing:
				// Repeated Show calls do not restart a fade-in or drop a visible mark back to zero
				// alpha; Hide works the same way below.
				if (_visualState == VisualState.Visible || _visualState == VisualState.Appearing)
					break;
				_timeLeft = FadeTime;
				SetAlpha(0.0f);
				gameObject.SetActive(true);
				break;
			case VisualState.Disappearing:
				if (_visualState == VisualState.Disappearing || _visualState == VisualState.Invisible)
					break;
				_timeLeft = FadeTime;
				SetAlpha(1.0f);
				break;
			}

			// The new state is stored even when a case exits early. For Show on a Visible mark,
			// this sets Appearing with _timeLeft 0, and the next Update turns it straight back
			// into Visible at full alpha.
			_visualState = state;
		}

		void UpdateVisualState()
		{
			if(_visualState == VisualState.Appearing)
			{
				// Example with FadeTime 0.5: after 0.2 s, _timeLeft is 0.3 and alpha is 0.4.
				_timeLeft -= Env.realTime.Delta;
				if (_timeLeft <= 0)
				{
					// SetState(Visible) sets _timeLeft to zero first, so the alpha written below
					// is exactly 1.
					SetState(VisualState.Visible);
				}
				SetAlpha(1.0f - _timeLeft / FadeTime);
			}
			else if (_visualState == VisualState.Disappearing)
			{
				_timeLeft -= Env.realTime.Delta;
				if (_timeLeft <= 0)
				{
					// Invisible deactivates the object, and the alpha written below is 0 because
					// _timeLeft was set to zero.
					SetState(VisualState.Invisible);
				}
				SetAlpha(_timeLeft / FadeTime);
			}
		}

		#endregion
	}
}
