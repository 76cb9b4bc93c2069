using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

namespace Services
{
	/// <summary>
	/// Runs network operations one at a time, in the order they were given. A failed operation
	/// holds the queue and shows the network error dialog, whose Retry runs it again and whose Close
	/// drops it. With the auto resolver on, a failure is first retried silently; with exception
	/// handling on, an exception thrown by an operation is turned into a restart dialog.
	/// </summary>
	public class Netflow : Service
	{
		public const int AutoResolveRetries = 2;

		private readonly List<NetworkOperation> _queue = new List<NetworkOperation>();
		private NetworkOperation _current;
		private NetworkOperation _failed;
		private int _autoRetries;
		private bool _exceptionsHandling;
		private bool _autoResolver;

		public void ExecuteOperation(NetworkOperation operation)
		{
			operation.owner = this;
			_queue.Add(operation);
			Pump();
		}

		/// <summary>
		/// Calls onFlushed once every operation given before it has finished.
		/// </summary>
		public void FlushOperationsQueue(Action onFlushed)
		{
			ExecuteOperation(new FlushMarker { OnSucceed = onFlushed });
		}

		public void EnableExceptionsHandling()
		{
			_exceptionsHandling = true;
		}

		public void DisableExceptionsHandling()
		{
			_exceptionsHandling = false;
		}

		public void EnableAutoResolver()
		{
			_autoResolver = true;
		}

		public void DisableAutoResolver()
		{
			_autoResolver = false;
		}

		/// <summary>
		/// Drops every queued and running operation without calling them back.
		/// </summary>
		public void Restart()
		{
			_queue.Clear();
			_current = null;
			_failed = null;
			_autoRetries = 0;
		}

		public void Retry()
		{
			if (_failed == null)
			{
				return;
			}
			_queue.Insert(0, _failed);
			_failed = null;
			Pump();
		}

		/// <summary>
		/// Gives up the failed operation and goes on with the rest of the queue.
		/// </summary>
		public void Close()
		{
			_failed = null;
			_autoRetries = 0;
			Pump();
		}

		public float GetOperationTimeout(OperationCode code)
		{
			switch (code)
			{
				case OperationCode.TelbeToCGSMessage:
					return 30f;
				case OperationCode.TelbeToMail:
					return 20f;
				default:
					return 15f;
			}
		}

		public override void Update()
		{
			base.Update();
			if (_current != null)
			{
				NetworkOperation operation = _current;
				Guard(operation, () => operation.Tick(Env.realTime.Delta));
			}
		}

		internal void OnOperationFinished(NetworkOperation operation, string failure)
		{
			if (operation != _current)
			{
				return;
			}
			_current = null;
			if (failure == null)
			{
				_autoRetries = 0;
				operation.OnSucceed.InvokeEvent();
				Pump();
				return;
			}
			GlobalLogger.Error("NETFLOW: operation {0} failed: {1}", operation.GetType().Name, failure);
			_failed = operation;
			if (_autoResolver && _autoRetries < AutoResolveRetries)
			{
				++_autoRetries;
				Retry();
				return;
			}
			Dispatch(ErrorDialogType.Retry, failure);
		}

		private void Pump()
		{
			while (_current == null && _failed == null && _queue.Count > 0)
			{
				NetworkOperation operation = _queue[0];
				_queue.RemoveAt(0);
				_current = operation;
				Guard(operation, operation.Run);
			}
		}

		private void Guard(NetworkOperation operation, Action step)
		{
			if (!_exceptionsHandling)
			{
				step();
				return;
			}
			try
			{
				step();
			}
			catch (Exception e)
			{
				GlobalLogger.Critical("NETFLOW: exception in {0}: {1}", operation.GetType().Name, e);
				Restart();
				Dispatch(ErrorDialogType.Restart, e.Message);
			}
		}

		private void Dispatch(ErrorDialogType type, string printout)
		{
			NetworkErrorDesc desc = new NetworkErrorDesc();
			desc.caption = Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR");
			desc.message = Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
			desc.dialogType = type;
			desc.printoutUI = printout;
			Env.networkWatchdog.ErrorDispatch(desc);
		}

		/// <summary>
		/// Queue entry that only calls back once the operations before it are done.
		/// </summary>
		private class FlushMarker : NetworkOperation
		{
			protected override void Execute()
			{
				Succeed();
			}
		}
	}
}
