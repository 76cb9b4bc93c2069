using System;

namespace Services
{
	/// <summary>
	/// One step of the network flow run by Netflow: Execute starts (or restarts) it, Update is called
	/// each frame while it runs, and it ends with Succeed or Fail.
	/// </summary>
	public abstract class NetworkOperation
	{
		public Action OnSucceed;

		internal Netflow owner;

		/// <summary>
		/// Real seconds since the last Execute.
		/// </summary>
		protected float elapsed;

		internal void Run()
		{
			elapsed = 0f;
			Execute();
		}

		internal void Tick(float delta)
		{
			elapsed += delta;
			Update();
		}

		protected abstract void Execute();

		protected virtual void Update()
		{
		}

		protected void Succeed()
		{
			owner.OnOperationFinished(this, null);
		}

		protected void Fail(string printout)
		{
			owner.OnOperationFinished(this, printout);
		}
	}
}
