using System.Collections.Generic;
using UnityEngine;
using Zenmetor.JSON;

namespace Zenmetor.Localization
{
	/// <summary>
	/// The game's texts for the current locale, from the table Resources/Localization/&lt;locale&gt;
	/// (a JSON object, id → text); a locale without a table uses "en". An id missing from the table
	/// shows as itself. A text of a particular context is kept under "context|id" and falls back to
	/// the id's own text.
	/// </summary>
	public static class Strings
	{
		private const string DefaultLocale = "en";

		private static string _locale = DefaultLocale;
		private static Dictionary<string, string> _table;

		/// <summary>Setting it (even to the same value) reloads the table.</summary>
		public static string Locale
		{
			get { return _locale; }
			set
			{
				_locale = value;
				_table = null;
			}
		}

		public static string GetString(string id)
		{
			string text;
			return Table.TryGetValue(id, out text) ? text : id;
		}

		public static string GetStringFormat(string id, params object[] args)
		{
			return string.Format(GetString(id), args);
		}

		public static string GetParticularString(string context, string id)
		{
			string text;
			return Table.TryGetValue(context + "|" + id, out text) ? text : GetString(id);
		}

		public static string GetParticularStringFormat(string context, string id, params object[] args)
		{
			return string.Format(GetParticularString(context, id), args);
		}

		private static Dictionary<string, string> Table
		{
			get
			{
				if (_table == null)
				{
					TextAsset asset = Resources.Load<TextAsset>("Localization/" + _locale);
					if (asset == null)
					{
						asset = Resources.Load<TextAsset>("Localization/" + DefaultLocale);
					}
					_table = asset != null ? JSONCodec.Decode<Dictionary<string, string>>(asset.text) : new Dictionary<string, string>();
				}
				return _table;
			}
		}
	}
}
