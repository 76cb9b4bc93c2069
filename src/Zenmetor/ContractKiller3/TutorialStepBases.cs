using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Waits until the mission's level is finished (after its result dialog); the hooks follow the
	/// way there.
	/// </summary>
	public abstract class TutorialStep_WaitForLevelFinished : TutorialStep,
		Message.ISubscriber, MessageGame.ISubscriber, MessageUnitDied.ISubscriber
	{
		bool _levelFinished;

		protected override void OnStart()
		{
			_levelFinished = false;
			GameMessenger.Get<MessageGame>().Subscribe(this);
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			GameMessenger.Get<MessageGame>().Unsubscribe(this);
			GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _levelFinished;
		}

		public void OnGame(MessageGame.Type type)
		{
			switch (type)
			{
				case MessageGame.Type.GameplayFinished:
					OnGameplayFinished();
					break;
				case MessageGame.Type.ResultDialogClosed:
					OnResultDialogClosed();
					break;
				case MessageGame.Type.LevelFinished:
					_levelFinished = true;
					break;
			}
		}

		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
		{
			OnUnitDied();
		}

		protected virtual void OnGameplayFinished()
		{
		}

		protected virtual void OnResultDialogClosed()
		{
		}

		protected virtual void OnUnitDied()
		{
		}
	}

	/// <summary>
	/// Shows its text and waits until the current wave of enemies is killed.
	/// </summary>
	public abstract class TutorialStep_WaitForWaveKilled : TutorialStep, Message.ISubscriber, MessageLastUnitDied.ISubscriber
	{
		readonly string _text;
		bool _waveKilled;

		protected TutorialStep_WaitForWaveKilled(string text)
		{
			_text = text;
		}

		protected override string Text()
		{
			return _text;
		}

		protected override void OnStart()
		{
			_waveKilled = false;
			GameMessenger.Get<MessageLastUnitDied>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			hud.Message.Hide();
			GameMessenger.Get<MessageLastUnitDied>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _waveKilled;
		}

		public void OnLastUnitDied()
		{
			_waveKilled = true;
		}
	}

	/// <summary>
	/// Waits until the player has gone into the next room.
	/// </summary>
	public abstract class TutorialStep_WaitForRoomChangeFinished : TutorialStep, Message.ISubscriber, MessagePlayerChangedRoom.ISubscriber
	{
		bool _roomChanged;

		protected override void OnStart()
		{
			_roomChanged = false;
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _roomChanged;
		}

		public void OnPlayerChangedRoom(Room room)
		{
			_roomChanged = true;
		}
	}

	/// <summary>
	/// Points at one cover button with its text and waits until the player reached the cover.
	/// </summary>
	public abstract class TutorialStep_ChangeCover : TutorialStep, Message.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber
	{
		readonly TutorialElements.ItemType _button;
		readonly UIWidget.Pivot _pivot;
		readonly string _text;
		bool _coverChanged;

		protected TutorialStep_ChangeCover(TutorialElements.ItemType button, UIWidget.Pivot pivot, string text)
		{
			_button = button;
			_pivot = pivot;
			_text = text;
		}

		protected override string Text()
		{
			return _text;
		}

		protected override void OnStart()
		{
			_coverChanged = false;
			ShowAndUnlock(_button);
			// The button had no node while hidden.
			GameplayController.PlayerController.PublishDirections();
			hud.Message.Show(LocalizedText);
			hud.Focus.FocusOn(_button);
			hud.Arrow.PointAt(hud.Elements.GetFirst(_button), _pivot);
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			hud.Focus.ClearFocus();
			hud.Arrow.Hide();
			hud.Message.Hide();
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _coverChanged;
		}

		public void OnPlayerNodeChangeFinished(PlayerNode node)
		{
			_coverChanged = true;
		}
	}

	/// <summary>
	/// Points at the knife button and waits until the player takes the knife.
	/// </summary>
	public abstract class TutorialStep_TapKnifeButton : TutorialStep, Message.ISubscriber, MessageHUDState.ISubscriber
	{
		bool _knifeTaken;

		protected override void OnStart()
		{
			_knifeTaken = false;
			HideAll();
			ShowAndUnlock(TutorialElements.ItemType.KnifeButon);
			hud.Focus.FocusOn(TutorialElements.ItemType.KnifeButon);
			hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.KnifeButon), UIWidget.Pivot.TopRight);
			GameMessenger.Get<MessageHUDState>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			hud.Focus.ClearFocus();
			hud.Arrow.Hide();
			GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _knifeTaken;
		}

		public void OnHUDStateChanged(HUDState state)
		{
			if (state == HUDState.KnifeThrowing)
			{
				_knifeTaken = true;
			}
		}
	}

	/// <summary>
	/// A step on a menu screen: it begins once that screen is open, or at once if it already is.
	/// A step that ignores other screens is over when it starts on another screen.
	/// </summary>
	public abstract class TutorialStep_BaseScreen<T> : TutorialStep where T : BaseScreen
	{
		bool _screenStarted;

		protected TutorialStep_BaseScreen(TutorialData.Step chapter)
			: base(chapter)
		{
		}

		protected virtual bool IgnoreIfOnAnotherScreen
		{
			get { return false; }
		}

		protected override void OnStart()
		{
			_screenStarted = false;
			// While the menu loads there is no screen yet: the step waits for the first one.
			var current = ScreensManager.Instance != null ? ScreensManager.Instance.GetCurrentScreen() : null;
			if (current is T)
			{
				OnScreenStarted();
			}
			else if (current != null && IgnoreIfOnAnotherScreen)
			{
				_screenStarted = true;
			}
			else
			{
				BaseScreen.OnScreenOpened += OnScreenOpened;
			}
		}

		protected override void OnFinish()
		{
			BaseScreen.OnScreenOpened -= OnScreenOpened;
		}

		protected override bool IsComplete()
		{
			return _screenStarted;
		}

		void OnScreenOpened(BaseScreen screen)
		{
			if (screen is T && !_screenStarted)
			{
				OnScreenStarted();
			}
		}

		protected virtual void OnScreenStarted()
		{
			_screenStarted = true;
		}
	}
}
