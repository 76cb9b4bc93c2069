using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Opens the menu screens one at a time from their views ("GUI/Menu/Prefabs/Screens/" plus the
	/// type name), keeps the way back and sets up the top and bottom boards for each screen.
	/// </summary>
	public class ScreensManager : MonoBehaviour
	{
		private const string SCREENS_PATH = "GUI/Menu/Prefabs/Screens/";
		private const string TOP_BOARD_PATH = "GUI/Menu/Prefabs/TopBoard";
		private const string BOTTOM_BOARD_PATH = "GUI/Menu/Prefabs/BottomBoard";

		private struct Entry
		{
			public Type type;
			public Action<BaseScreen> init;
		}

		private static Type _startScreen = typeof(LandingScreen);
		private static readonly List<GameObject> _preloaded = new List<GameObject>();

		private readonly List<Entry> _history = new List<Entry>();
		private BaseScreen _current;
		private Entry _currentEntry;

		public static ScreensManager Instance { get; private set; }

		public TopBoard TopBoard { get; private set; }
		public BottomBoard BottomBoard { get; private set; }

		public static bool Exists()
		{
			return Instance != null;
		}

		/// <summary>
		/// The next menu opens on T with an empty way back.
		/// </summary>
		public static void StartFrom<T>() where T : BaseScreen
		{
			_startScreen = typeof(T);
			if (Instance != null)
			{
				Instance._history.Clear();
			}
		}

		/// <summary>
		/// Loads the views of the boards ahead of the menu.
		/// </summary>
		public static void PreloadUI()
		{
			if (_preloaded.Count == 0)
			{
				_preloaded.Add(Utils.Load(TOP_BOARD_PATH) as GameObject);
				_preloaded.Add(Utils.Load(BOTTOM_BOARD_PATH) as GameObject);
			}
		}

		public void SwitchTo<T>() where T : BaseScreen
		{
			SwitchTo<T>(null, false, true);
		}

		public void SwitchTo<T>(bool clearHistory) where T : BaseScreen
		{
			SwitchTo<T>(null, clearHistory, true);
		}

		public void SwitchTo<T>(Action<BaseScreen> init) where T : BaseScreen
		{
			SwitchTo<T>(init, false, true);
		}

		/// <summary>
		/// Closes the current screen and opens T, running init on it before it activates. The closed
		/// screen is remembered for GoBack unless the way back is cleared or rememberCurrent is false.
		/// </summary>
		public void SwitchTo<T>(Action<BaseScreen> init, bool clearHistory, bool rememberCurrent) where T : BaseScreen
		{
			var previous = _current != null ? _currentEntry : (Entry?)null;
			Close();
			if (clearHistory)
			{
				_history.Clear();
			}
			else if (previous.HasValue && rememberCurrent)
			{
				_history.Add(previous.Value);
			}
			Open(new Entry { type = typeof(T), init = init });
		}

		/// <summary>
		/// Reopens the previous screen; with no previous screen nothing happens.
		/// </summary>
		public void GoBack()
		{
			if (_history.Count == 0)
			{
				return;
			}
			var entry = _history[_history.Count - 1];
			_history.RemoveAt(_history.Count - 1);
			Close();
			Open(entry);
		}

		public BaseScreen GetCurrentScreen()
		{
			return _current;
		}

		private void Close()
		{
			if (_current != null)
			{
				_current.OnClosed();
				_current.Deactivate();
				_current = null;
			}
		}

		private void Open(Entry entry)
		{
			var screen = (BaseScreen)UIElement.Create(entry.type, SCREENS_PATH + entry.type.Name);
			Utils.PlaceUnder(screen.gameObject, transform);
			_current = screen;
			_currentEntry = entry;
			if (entry.init != null)
			{
				entry.init(screen);
			}
			screen.Activate();

			TopBoard.Init(screen.HasBackButton && _history.Count > 0 ? (Action)GoBack : null, screen.TopPanelTitle);
			BottomBoard.Reinit(screen.HasBottomBoard, screen.Play);
			BottomBoard.Select(screen.BottomBoardCategory);
			screen.OnOpened();
		}

		private void Awake()
		{
			Instance = this;
			TopBoard = LoadBoard(TOP_BOARD_PATH).GetComponent<TopBoard>();
			BottomBoard = LoadBoard(BOTTOM_BOARD_PATH).GetComponent<BottomBoard>();
		}

		/// <summary>
		/// The board keeps its view's name: other parts find it by that name.
		/// </summary>
		private GameObject LoadBoard(string path)
		{
			var board = Utils.LoadAndInstantiate(path);
			board.name = path.Substring(path.LastIndexOf('/') + 1);
			Utils.PlaceUnder(board, transform);
			return board;
		}

		private void Start()
		{
			Open(new Entry { type = _startScreen });
			_startScreen = typeof(LandingScreen);
			LoadingScreen.HideImmediately();
			// Back in the menu after a mission, the reminders may be offered.
			Env.notifications.TryShowEnableAnyNotificationsPopup();
			// The menu has opened: the active limited-time offer, and the one-time offers of the
			// mission played last, show once each.
			Env.offers.TryShowLimitedTimeOfferPopup();
			Env.play.TryToShowOneTimeOffer();
		}

		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}
	}
}
