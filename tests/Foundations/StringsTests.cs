/*
 * Checks Strings lookups for a locale that has no table. Text then comes from the English table
 * read from en.json, a context-qualified id is looked up as "context|id", an unknown context falls
 * back to the plain id, and an unknown id is formatted as itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xunit;
using Zenmetor.Localization;

namespace Tests.Foundations
{
	[Collection("Engine")]
	public class StringsTests
	{
		[Fact]
		public void LocaleWithoutTableFallsBackToEnglishAndUnknownIdShowsItself()
		{
			Dictionary<string, string> en = JsonConvert.DeserializeObject<Dictionary<string, string>>(
				File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "Localization", "en.json")));
			// The locale is static state shared across the collection, so finally restores "en"
			// even when an assertion fails.
			try
			{
				Strings.Locale = "xx";
				Assert.Equal(en["LID_ABOUT_TITLE"], Strings.GetString("LID_ABOUT_TITLE"));
				Assert.Equal(string.Format(en["Blue|LID_ARMOR_DAMAGE"], 25), Strings.GetParticularStringFormat("Blue", "LID_ARMOR_DAMAGE", 25));
				Assert.Equal(en["LID_ABOUT_TITLE"], Strings.GetParticularString("No such context", "LID_ABOUT_TITLE"));
				// "NO_SUCH_ID {0}" is in no table, so the id itself serves as the format string
				// and yields "NO_SUCH_ID 3".
				Assert.Equal("NO_SUCH_ID 3", Strings.GetStringFormat("NO_SUCH_ID {0}", 3));
			}
			finally
			{
				Strings.Locale = "en";
			}
		}
	}
}
