/*
 * Boots the online build on data folders made by NewFolder and steers the content server through
 * Content's Serve, Down, Up and Count. The tests check how packs reach the bundle cache at
 * start-up, and how the start-up dialog and the store's weapon detail recover after a failed
 * download is retried. Two lower-level tests run PrefetchedFile on its own. Fetch blocks in real
 * time until the file leaves its Prefetching and Checking states, and AnswerOnce serves one raw
 * HTTP response from a loopback socket.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.AssetBundles.Internal;
using Zenmetor.ContractKiller3.Game.Server;

namespace Tests.Online
{
	/// <summary>
	/// The online build's packs: listed by the dynamic content the content server holds, downloaded
	/// into the cache when neither shipped nor cached, and updated when the server has a newer one.
	/// </summary>
	[Collection("Engine")]
	public class ContentTests : Start.Online
	{
		/// <summary>
		/// Server paths of the weapon's version file and bundle; Count on the bundle path tells how
		/// many times it was downloaded.
		/// </summary>
		private const string Pack = "/Android/Assault_XM8_pack.version", Bundle = "/Android/Assault_XM8.bundle";

		/// <summary>A player past the tutorial who carries the weapon only the content server has the pack of.</summary>
		private static string PlayerWithTheServersWeapon()
		{
			return NewFolder(s =>
			{
				s.TutorialData.step = TutorialData.Step.Completed;
				s.Inventory.AddWeapon("weapon_assault_01");
				s.Inventory.EquipWeapon("weapon_assault_01");
			});
		}

		private static string Cached(string data)
		{
			// Downloaded bundles land under cache/AssetBundles inside the data folder.
			return Path.Combine(data, "cache", "AssetBundles", "Assault_XM8.bundle");
		}

		[Fact]
		public void StartUpDownloadsAPackIntoTheCacheAndUpdatesItWhenTheServerHasANewerOne()
		{
			string data = PlayerWithTheServersWeapon();
			Boot(data);
			Assert.True(Until(OnLandingScreen));
			Assert.True(File.Exists(Cached(data)));
			// The first boot downloads the bundle exactly once.
			Assert.Equal(1, Content.Count(Bundle));

			// The version file is replaced with one that reads 2 and names the bundle, and new
			// bundle bytes are served, so the next boot finds a newer pack and downloads again:
			// the file then reads "v2" and the count is 2.
			Content.Serve(Pack, "2\nAssault_XM8.bundle");
			Content.Serve(Bundle, "v2");
			Boot(data);

			Assert.True(Until(OnLandingScreen));
			Assert.Equal("v2", File.ReadAllText(Cached(data)));
			Assert.Equal(2, Content.Count(Bundle));
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void WithTheServerDownTheStartUpOffersARetryThatFinishesOnceItIsBack()
		{
			string data = PlayerWithTheServersWeapon();
			Boot(data);
			Assert.True(Until(OnLandingScreen));
			// The device clears its temporary cache; the dynamic content read last stays in the data folder.
			Directory.Delete(Path.Combine(data, "cache"), true);
			Content.Down();
			Boot(data);

			Assert.True(Until(() => ModalDialog.Top is StandardDialog));
			var dialog = (StandardDialog)ModalDialog.Top;
			Assert.Equal("Error during bundles loading", dialog.Message.nonLocalizedText);
			// The server is brought back before OK is pressed, so the retry the button starts can
			// succeed.
			Content.Up();
			dialog.transform.Find("OkGroup/ButtonOk").gameObject.SendMessage("OnClick");

			Assert.True(Until(OnLandingScreen));
			Assert.True(File.Exists(Cached(data)));
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void TheWeaponDetailDownloadsItsPackWithItsPlatesThenShowsItsButtons()
		{
			// This player does not own the assault weapon, so its bundle is fetched only when the
			// store shows the item; the server is taken down first so that fetch fails.
			Boot(NewFolder(s => s.TutorialData.step = TutorialData.Step.Completed));
			Assert.True(Until(OnLandingScreen));
			Content.Down();
			ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
			{
				(s as StoreScreen).Init("category_weapons", false);
				(s as StoreScreen).Select("item_assault_01");
			});
			var weapon = Object.FindObjectOfType<StoreScreenContentWeapon>();
			var buy = weapon.GetComponentInChildren<StoreBuyButton>().Price.GetComponent<UIButton>();
			Assert.True(weapon.DownloadManager.DownloadProgressPlate.gameObject.activeSelf);
			// The buy button stays disabled while the pack is downloading.
			Assert.False(buy.isEnabled);

			Assert.True(Until(() => weapon.DownloadManager.DownloadErrorPlate.gameObject.activeSelf, 10f));
			Content.Up();
			weapon.DownloadManager.DownloadErrorPlate.transform.Find("RetryButton").gameObject.SendMessage("OnClick");
			// The two frames let the retry show the progress plate again.
			Runner.Step();
			Runner.Step();
			Assert.True(weapon.DownloadManager.DownloadProgressPlate.gameObject.activeSelf);

			Assert.True(Until(() => !weapon.DownloadManager.DownloadProgressPlate.gameObject.activeSelf, 10f));
			Assert.False(weapon.DownloadManager.DownloadErrorPlate.gameObject.activeSelf);
			// The button is looked up again rather than reused, and must be enabled once the pack
			// has arrived.
			Assert.True(weapon.GetComponentInChildren<StoreBuyButton>().Price.GetComponent<UIButton>().isEnabled);
			Assert.Empty(Runner.Errors);
		}

		/// <summary>Fetches url with the given timeout (ms) and waits, in real time, until the fetch ends.</summary>
		private static PrefetchedFile Fetch(string url, int timeout)
		{
			// Prefetch starts the download; the file's result changes while the spin wait polls
			// it.
			var file = new PrefetchedFile(url, timeout, "file");
			file.Prefetch();
			// SpinUntil gives up after 10000 ms and the file is returned either way, so a stuck
			// fetch shows up as a wrong result in the caller's assertion.
			SpinWait.SpinUntil(() => file.result != PrefetchedFile.Result.Prefetching && file.result != PrefetchedFile.Result.Checking, 10000);
			return file;
		}

		/// <summary>Answers one request on a loopback port with the given response; returns the file's address there.</summary>
		private static string AnswerOnce(string response)
		{
			// Port 0 lets the system pick a free port, and LocalEndpoint gives the actual port
			// only after Start.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			string url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/file";
			Task.Run(() =>
			{
				using (TcpClient client = listener.AcceptTcpClient())
				{
					// The listener stops as soon as one client is accepted, so only a single
					// request is ever answered.
					listener.Stop();
					NetworkStream stream = client.GetStream();
					// Up to 4096 bytes of the request are read and ignored before the fixed
					// response is written.
					stream.Read(new byte[4096], 0, 4096);
					byte[] bytes = Encoding.ASCII.GetBytes(response);
					stream.Write(bytes, 0, bytes.Length);
				}
			});
			return url;
		}

		[Fact]
		public void AFileTheServerLacksStaysNotAvailableOnlineAfterItsTimeout()
		{
			PrefetchedFile file = Fetch(Content.Url + "/missing", 1000);
			Assert.Equal(PrefetchedFile.Result.NotAvailableOnline, file.result);
			// Sleeping 1600 ms, past the 1000 ms timeout, shows that the result does not later
			// change to another state.
			Thread.Sleep(1600);
			Assert.Equal(PrefetchedFile.Result.NotAvailableOnline, file.result);
		}

		[Fact]
		public void ADownloadWithTheStandardContentMD5HeaderIsReady()
		{
			// The Content-MD5 value is the base64 of the raw 16-byte digest of the body, not a hex
			// string. Content-Length 6 matches the six-byte body "models".
			string md5 = System.Convert.ToBase64String(MD5.HashData(Encoding.ASCII.GetBytes("models")));
			string url = AnswerOnce("HTTP/1.1 200 OK\r\nContent-Length: 6\r\nContent-MD5: " + md5 + "\r\n\r\nmodels");
			Assert.Equal(PrefetchedFile.Result.Ready, Fetch(url, 5000).result);
		}
	}
}
