/*
 * Loads the shipped reference data through ModelFixture.StartUp and checks that everything
 * start-up looks up is present. The first test walks the packs, the IAPs' store items, the
 * tutorial missions, a new player's rules and one localized string. The second parses a patch
 * schedule from a JSON stream and reads a patched field through its getter.
 */
using System.Collections.Generic;
using Services;
using Tests.Start;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Tests.Model
{
	[Collection("Engine")]
	public class ReferenceTests : Game
	{
		[Fact]
		public void ShippedDataParsesAndTheStartUpLookupsResolve()
		{
			ModelFixture.StartUp();
			Reference reference = Env.play.reference;

			// DLCFlow needs a localization pack holding "en".
			Assert.Contains(reference.GetAll<PackRef>(), p => p.IsLocalization() && p.ContainsLocale("en"));
			foreach (IAPRef iap in reference.GetAll<IAPRef>())
			{
				Assert.NotNull(reference.Find<StoreItemRef>(iap.Get_store_item_id()));
			}
			foreach (string step in new[] { "001", "002", "003", "004", "005", "1001" })
			{
				Assert.NotNull(reference.Find<MissionRef>(RefUtils.GetString(reference, "tutorial_mission_" + step)));
			}

			// A new player's state, as startSession makes it, works with the rules.
			PlayRules rules = new PlayRules(reference, GameStateFactory.CreateInitial(reference), Env.play);
			Assert.Equal(1, rules.GetPlayerLevel());
			Assert.Equal(RefUtils.GetInt(reference, "energy_max_bars"), rules.GetEnergy());
			Assert.NotNull(rules.GetRefillEnergyItem(true));
			Assert.NotNull(rules.GetRefillEnergyItem(false));
			Assert.Equal(CountableItem.Type.sc, rules.GetPvpFindCurrency());
			Assert.NotNull(rules.GetCurrentWalledGardenBot());

			// The locale is set before the lookup, so LID_OK resolves from the English table.
			Strings.Locale = "en";
			Assert.Equal("OK", Strings.GetString("LID_OK"));
		}

		[Fact]
		public void AnOverridePatchChangesAFieldWhileItRuns()
		{
			ModelFixture.StartUp();
			Reference reference = Env.play.reference;
			System.DateTime now = Env.serverTime.UtcNow;
			// The window runs from an hour before to an hour after server time, so the patch is
			// active at once; the "o" format writes round-trip ISO 8601 timestamps.
			string schedule = "{\"patches\":[{\"changes\":[{\"id\":\"item_armor_light\",\"property\":\"new_price_SC\",\"value\":150}]," +
				"\"timings\":[{\"start\":\"" + now.AddHours(-1).ToString("o") + "\",\"end\":\"" + now.AddHours(1).ToString("o") + "\"}]}]}";
			reference.ParsePatchingSchedule(new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(schedule)));
			// The parsed schedule takes effect through RefreshEntities, which is called before the
			// field is read.
			reference.RefreshEntities();

			StoreItemRef armor = reference.Get<StoreItemRef>("item_armor_light");
			Assert.Equal(150, armor.Get_new_price_SC());
			// The getter returns the patched 150 while the raw field keeps its shipped 0, so a
			// patch never overwrites stored data.
			Assert.Equal(0, armor.new_price_SC);
			Assert.NotNull(reference.GetPatchForProperty("item_armor_light", "new_price_SC"));
		}
	}
}
