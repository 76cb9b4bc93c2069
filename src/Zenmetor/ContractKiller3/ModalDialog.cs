using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Builds modal dialogs from their views and keeps the open ones, the latest last.
	/// </summary>
	public static class ModalDialog
	{
		private static readonly List<ModalDialogContent> _opened = new List<ModalDialogContent>();

		public static ModalDialogContent CreateFrom(string path)
		{
			var go = Utils.LoadAndInstantiate(path);
			Assertion.Check(go != null, "No dialog view at {0}", path);
			var content = go.GetComponent<ModalDialogContent>();
			_opened.Add(content);
			return content;
		}

		/// <summary>
		/// The latest open dialog, or null.
		/// </summary>
		public static ModalDialogContent Top
		{
			get
			{
				_opened.RemoveAll(d => d == null);
				return _opened.Count > 0 ? _opened[_opened.Count - 1] : null;
			}
		}

		internal static void Forget(ModalDialogContent content)
		{
			_opened.Remove(content);
		}
	}
}
