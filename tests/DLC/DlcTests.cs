/*
 * Tests the startup download of asset-bundle packs against a local ContentServer. The constructor
 * points the A/B data's bundle URLs at that server through the "__base_url__" entry, serves a
 * version file and a bundle for each pack, and gives a store item a pack. Each test then drives a
 * DLCFlow, or its dlc, by stepping the Runner and calling the service's Update. It checks pack
 * statuses, how often each path was fetched, the cached files and Runner.Errors. Dispose clears
 * the A/B data, sets the locale back to "en" and stops the server, so changes a test makes to them
 * do not carry into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DLC;
using Services;
using Tests.Model;
using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.Localization;

namespace Tests.DLC
{
	/// <summary>
	/// The online build with asset bundles on: packs come from the A/B data and are fetched from a
	/// content server on 127.0.0.1 that each test starts and stops.
	/// </summary>
	[Collection("Engine")]
	public class DlcTests : Game, IDisposable
	{
		private readonly ContentServer _server = new ContentServer();

		public DlcTests()
		{
			ModelFixture.StartUp();
			Env.play.AssignGameState(GameStateFactory.CreateInitial(Env.play.reference));
			// As Env.Startup's GameProperties.Load would give them from a "GameProperties" text asset.
			Env.props = new GameProperties { Online = true, UseAssetBundles = true };
			Env.telbeto = new TelbeTo();
			var data = DynamicContent.ABTestingResolution.Data;
			// The bundle URLs below start with "__base_url__", so this entry is what sends every
			// pack request to the local server.
			data["__base_url__"] = _server.Url;
			data["localization_bundle_url"] = "__base_url__/__platform__/pack_localization_en.version";
			data["weapons_bundle_url"] = "__base_url__/__platform__/weapons_pack.version";
			// Each version file holds a version number and then the bundle's file name. The first
			// test relies on the shipped localization pack being at "1", so serving "2" makes that
			// pack outdated.
			Serve("pack_localization_en.version", "2\nloc_en.bundle");
			Serve("loc_en.bundle", "texts");
			Serve("weapons_pack.version", "1\nweapons.bundle");
			Serve("weapons.bundle", "models");
			// Giving a store item this pack is what makes the startup tests expect weapons_pack to
			// be fetched as a missing pack.
			Env.play.reference.Get<StoreItemRef>("item_sniper_02").pack_id = "weapons_pack";
		}

		public void Dispose()
		{
			// The A/B data is reached through the type rather than through an instance, so its URL
			// entries would otherwise be left in place for the next test.
			DynamicContent.ABTestingResolution.Data.Clear();
			Strings.Locale = "en";
			_server.Dispose();
		}

		private void Serve(string name, string text)
		{
			// The served and counted paths assume that "__platform__" resolves to "Android" in
			// this run.
			_server.Serve("/Android/" + name, text);
		}

		private int Fetches(string name)
		{
			return _server.Count("/Android/" + name);
		}

		/// <summary>Runs frames (and the service's tick) until the condition holds; downloads run on real threads.</summary>
		private static bool Pump(Service service, Func<bool> condition)
		{
			// The loop is capped at 1000 rounds, which is 1000 virtual frames (about 33 seconds at
			// the default 1/30 s step) and at least 5 seconds of real sleep. The check after the
			// loop lets a condition that first holds on the last round still pass.
			for (int i = 0; i < 1000 && !condition(); i++)
			{
				Runner.Step();
				service.Update();
				Thread.Sleep(5);
			}
			return condition();
		}

		private static string Cached(string name)
		{
			return Path.Combine(Application.temporaryCachePath, "AssetBundles", name);
		}

		[Fact]
		public void StartUpDownloadsMissingPacksThenKeepsUpToDateOnesFromTheCache()
		{
			Strings.Locale = "fr";
			var flow = new DLCFlow();
			bool done = false;
			// One frame and one Update must not be enough to finish the startup: the false check
			// on done shows the callback arrives only after the downloads complete.
			flow.StartGame(false, () => done = true);
			Runner.Step();
			flow.Update();
			Assert.False(done);
			Assert.True(Pump(flow, () => done));

			// The shipped localization pack ("1") is outdated and the store's weapon pack missing:
			// both are fetched; "fr" has no pack, so the "en" one is loaded.
			Assert.Equal(AssetBundlePack.Status.UpToDate, flow.dlc.GetPackStatus("pack_localization_en"));
			Assert.Equal(AssetBundlePack.Status.UpToDate, flow.dlc.GetPackStatus("weapons_pack"));
			// The bundle is written to the AssetBundles folder under the temporary cache path, so
			// its text can be compared with what the server served.
			Assert.Equal("models", File.ReadAllText(Cached("weapons.bundle")));
			Assert.Equal(1, Fetches("loc_en.bundle"));
			Assert.Equal(1, Fetches("weapons.bundle"));

			// Next start: the cached packs are checked against the server; only the changed one is fetched again.
			Serve("weapons_pack.version", "2\nweapons.bundle");
			Serve("weapons.bundle", "models v2");
			flow = new DLCFlow();
			done = false;
			flow.StartGame(false, () => done = true);
			Assert.True(Pump(flow, () => done));
			// The localization pack's version file still says "2", which matches the cache, so its
			// bundle is not fetched a second time.
			Assert.Equal(1, Fetches("loc_en.bundle"));
			Assert.Equal(2, Fetches("weapons.bundle"));
			Assert.Equal("models v2", File.ReadAllText(Cached("weapons.bundle")));
			Assert.Equal(AssetBundlePack.Status.UpToDate, flow.dlc.GetPackStatus("weapons_pack"));
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void FailedPackDownloadOffersARetryThatFinishesTheStartUp()
		{
			// With the version file served as null, the startup stops at a modal dialog instead of
			// calling done.
			Serve("weapons_pack.version", null);
			var flow = new DLCFlow();
			bool done = false;
			flow.StartGame(false, () => done = true);
			Assert.True(Pump(flow, () => ModalDialog.Top != null));

			var dialog = Assert.IsType<StandardDialog>(ModalDialog.Top);
			Assert.Equal("Error during bundles loading", dialog.Message.nonLocalizedText);
			Assert.Equal(AssetBundlePack.Status.Unknown, flow.dlc.GetPackStatus("weapons_pack"));
			// A later soft restart treats the broken pack as one to download on demand.
			flow.dlc._tempSetAsNotPresent();
			Assert.Equal(AssetBundlePack.Status.NotPresent, flow.dlc.GetPackStatus("weapons_pack"));

			Serve("weapons_pack.version", "1\nweapons.bundle");
			// The retry is pressed by sending OnClick to the OK button, which is found through the
			// dialog's path of child names.
			dialog.transform.Find("OkGroup/ButtonOk").gameObject.SendMessage("OnClick");
			Assert.True(Pump(flow, () => done));
			Assert.Equal(AssetBundlePack.Status.UpToDate, flow.dlc.GetPackStatus("weapons_pack"));
			Assert.Null(ModalDialog.Top);
			// The bundle is fetched once in total, because the failed version check came before
			// any bundle request.
			Assert.Equal(1, Fetches("weapons.bundle"));
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void AfterARetryThePacksStillLoadOneAtATime()
		{
			DynamicContent.ABTestingResolution.Data["location_rs_bundle_url"] = "__base_url__/__platform__/location_rs_pack.version";
			Serve("location_rs_pack.version", "1\nlocation_rs.bundle");
			Serve("location_rs.bundle", "map");
			// A third pack on another store item lets the retry queue three packs at once.
			Env.play.reference.Get<StoreItemRef>("item_sniper_01").pack_id = "location_rs_pack";
			Serve("weapons_pack.version", null);
			var flow = new DLCFlow();
			bool done = false;
			flow.StartGame(false, () => done = true);
			Assert.True(Pump(flow, () => ModalDialog.Top != null));

			// The retry queues all three packs again, the one that failed on top.
			Serve("weapons_pack.version", "1\nweapons.bundle");
			ModalDialog.Top.transform.Find("OkGroup/ButtonOk").gameObject.SendMessage("OnClick");
			// most keeps the highest number of the three packs seen in Loading at any one check
			// between frames. If it ends at 1, no two packs were loading at the same time.
			int most = 0;
			Assert.True(Pump(flow, () =>
			{
				most = Math.Max(most, new[] { "pack_localization_en", "weapons_pack", "location_rs_pack" }.Count(p => flow.dlc.GetPackStatus(p) == AssetBundlePack.Status.Loading));
				return done;
			}));
			Assert.Equal(1, most);
			Assert.Equal(AssetBundlePack.Status.UpToDate, flow.dlc.GetPackStatus("location_rs_pack"));
		}

		[Fact]
		public void DownloadWidgetFetchesAPackAndRetriesAfterAFailure()
		{
			Env.dlc = new DLCFlow();
			bool checkedAll = false;
			Env.dlc.dlc.Init(new ABTestingPacksProvider(new ABTestingPacksSizeProvider()));
			Env.dlc.dlc.Check(() => checkedAll = true);
			Assert.True(Pump(Env.dlc, () => checkedAll));
			// Missing outranks outdated; with asset bundles off every pack counts as up to date.
			Assert.Equal(AssetBundlePack.Status.NotPresent, DLCDownloadManager.GetPacksStatus("pack_localization_en", "weapons_pack"));
			Assert.Equal(AssetBundlePack.Status.Outdated, DLCDownloadManager.GetPacksStatus(null, "pack_localization_en"));
			Env.props.UseAssetBundles = false;
			Assert.Equal(AssetBundlePack.Status.UpToDate, DLCDownloadManager.GetPacksStatus("weapons_pack"));
			Env.props.UseAssetBundles = true;

			var manager = new GameObject("Download").AddComponent<DLCDownloadManager>();
			manager.DownloadProgressPlate = new GameObject("Progress").AddComponent<DLCDownloadProgressPlate>();
			manager.DownloadProgressPlate.Label = manager.DownloadProgressPlate.gameObject.AddComponent<UILabel>().gameObject.AddComponent<LabelLocalization>();
			manager.DownloadErrorPlate = new GameObject("Error").AddComponent<DLCDownloadErrorPlate>();
			// 2 * 1048576 bytes is 2 MiB, which the progress label later shows as "2.00mb".
			Env.play.reference.Get<PackRef>("pack_localization_en").size = 2 * 1048576;
			Serve("loc_en.bundle", null);
			Action changed = null;
			// changed passes itself to Init, so whenever the manager invokes its callback, it is
			// initialized again for the same pack.
			changed = () => manager.Init(changed, "pack_localization_en");
			changed();
			Assert.True(manager.DownloadProgressPlate.gameObject.activeSelf);

			// The failed download makes the owner show the error plate.
			Assert.True(Pump(Env.dlc, () => manager.DownloadErrorPlate.gameObject.activeSelf));
			Assert.False(manager.DownloadProgressPlate.gameObject.activeSelf);
			Assert.Equal(AssetBundlePack.Status.Unknown, manager.GetStatus());

			Serve("loc_en.bundle", "texts");
			manager.DownloadErrorPlate.OnRetryPressed();
			// One frame runs after the retry before the progress plate is checked, so the plate is
			// expected to change on a frame rather than inside OnRetryPressed.
			Runner.Step();
			Assert.True(manager.DownloadProgressPlate.gameObject.activeSelf);
			Assert.True(Pump(Env.dlc, () => manager.GetStatus() == AssetBundlePack.Status.UpToDate));
			Assert.EndsWith(" / 2.00mb", manager.DownloadProgressPlate.Label.nonLocalizedText);
			// A further frame after the pack is up to date is needed before both plates are
			// expected to be hidden.
			Runner.Step();
			Assert.False(manager.DownloadProgressPlate.gameObject.activeSelf);
			Assert.False(manager.DownloadErrorPlate.gameObject.activeSelf);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void OnlineHashesDecideTheCheckWithoutAskingTheServer()
		{
			var flow = new DLCFlow();
			bool checkedAll = false;
			// The super-pack XML lists only pack_localization_en, with hash "1". The check then
			// reports that pack as up to date and weapons_pack as not present, and the empty
			// request list shows the server was never asked.
			flow.dlc.SetSuperPackData(Encoding.UTF8.GetBytes("<SuperPack><Records><Record><Id>pack_localization_en</Id><Hash>1</Hash></Record></Records></SuperPack>"));
			flow.dlc.Init(new ABTestingPacksProvider(new ABTestingPacksSizeProvider()));
			flow.dlc.Check(() => checkedAll = true);
			Assert.True(Pump(flow, () => checkedAll));
			Assert.Equal(AssetBundlePack.Status.UpToDate, flow.dlc.GetPackStatus("pack_localization_en"));
			Assert.Equal(AssetBundlePack.Status.NotPresent, flow.dlc.GetPackStatus("weapons_pack"));
			Assert.Empty(_server.Requests);
		}
	}
}
