using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A hint shown during a mission the first time a countable item can help: it points at the
	/// item's button and is over once the item is used.
	/// </summary>
	public abstract class ContextualTutorialStep : TutorialStep, Message.ISubscriber, MessageCountableAmountChanged.ISubscriber
	{
		readonly string _itemId;
		readonly string _text;
		bool _used;

		protected ContextualTutorialStep(CountableItem.Type item, string text)
		{
			_itemId = CountableItem.id(item);
			_text = text;
		}

		protected override string Text()
		{
			return _text;
		}

		protected override void OnStart()
		{
			_used = false;
			hud.Message.Show(LocalizedText);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		protected override void OnFinish()
		{
			hud.Message.Hide();
			GameMessenger.Get<MessageCountableAmountChanged>().Unsubscribe(this);
		}

		protected override bool IsComplete()
		{
			return _used;
		}

		public void OnCountableAmountChanged(string itemId, int amount)
		{
			if (itemId == _itemId)
			{
				_used = true;
			}
		}
	}

	public class ContextualTutorialStep_Medkit : ContextualTutorialStep
	{
		public ContextualTutorialStep_Medkit()
			: base(CountableItem.Type.medkit, "LID_MEDKIT")
		{
		}
	}

	public class ContextualTutorialStep_Grenade : ContextualTutorialStep
	{
		public ContextualTutorialStep_Grenade()
			: base(CountableItem.Type.sticky_grenade, "LID_STICKY_GRENADE")
		{
		}
	}
}
