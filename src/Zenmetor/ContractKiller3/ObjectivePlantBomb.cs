namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Won once a bomb is planted at every bomb place of the level.
	/// </summary>
	public class ObjectivePlantBomb : Objective, MessageBombPlanted.ISubscriber
	{
		public int BombsPlanted { get; private set; }

		protected override void Awake()
		{
			base.Awake();
			GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
		}

		public void OnBombPlanted()
		{
			BombsPlanted++;
			if (BombsPlanted >= FindObjectsOfType(typeof(BombPlace)).Length)
			{
				SetFinalSequence(EndSequence.Create());
				SetObjectiveResult(ObjectiveResult.AllBombsPlanted);
			}
		}
	}
}
