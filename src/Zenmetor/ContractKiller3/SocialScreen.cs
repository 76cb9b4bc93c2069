/*
 * Hosts the social screen with three tabs (battle log, leaderboards and a GC page) that share one
 * scroll view and grid. The tab callbacks set the page name, and Select then shows one page,
 * clears the grid and resets scrolling. Start records the scroll panel's bottom offset, passes it
 * to the leaderboards page and restores it on every selection.
 */
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class SocialScreen : BaseScreen
	{
		public UIScrollView	ScrollView;
		public UIGrid		UIGrid;
		public TabControl	TabControl;
		public TabButton	SelectedButton;
		public BattleLogPage	BattleLog;
		public LeaderboardsPage	Leaderboards;
		public Transform	GCPage;

		protected int		_actionsToDo;

		private int				_initialScrollViewBottomOffset;
		private GameObject		_activePage;
		/// <summary>
		/// Empty until a tab is chosen, so GetScreenName returns plain "Social" before the first
		/// selection.
		/// </summary>
		private string			_pageName = string.Empty;

		public override string TopPanelTitle { get { return "LID_LEADER_BOARD_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.Social; } }

		public override string GetScreenName()
		{
			// For example, after the battle log tab this returns "BattleLogSocial".
			return _pageName + "Social";
		}

		public void OnBattleLogSelected()
		{
			_pageName = "BattleLog";
			Select(BattleLog);
		}

		public void OnLeaderboardsSelected()
		{
			_pageName = "Leaderboard";
			Select(Leaderboards);
		}

		public void OnGCSelected()
		{
			_pageName = "GCLeaderboard";
			Select(GCPage);
		}

		public void OnGCTapped()
		{
			Env.achievements.ShowAchievements();
		}
		
		private void Select(Component page)
		{
			GameObject newPage = page.gameObject;

			if (_activePage != newPage)
			{
				// Navigation is logged only when switching away from an existing page, using the
				// name of the new page, because callers set _pageName before Select.
				if (_activePage != null)
					Env.kontagent.NAV__NAVIGATION(GetScreenName());
				_activePage = newPage;

				BattleLog.gameObject.SetActive(false);
				Leaderboards.gameObject.SetActive(false);
				GCPage.gameObject.SetActive(false);

				// The grid children are destroyed because all three pages fill the same grid, so
				// items from the previous page would otherwise remain.
				UIGrid.transform.DestroyChilds();
				ScrollView.ResetPosition();

				_activePage.SetActive(true);
			}

			// The bottom anchor is restored even when the same page is selected again, undoing any
			// offset a page may have applied.
			ScrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset;
		}

		void Start()
		{
			// The bottom offset must be captured before Init, because the leaderboards page
			// receives this value.
			_initialScrollViewBottomOffset = ScrollView.panel.bottomAnchor.absolute;

			string leaderboard = Env.play.GetLeaderboardName();
			Leaderboards.Init(leaderboard, "GUI/Menu/Prefabs/Social/LeaderboardPlate", Env.staticData.MaxPlayersInLeaderboard,
			                  ScrollView, UIGrid, _initialScrollViewBottomOffset, null);
			
			BattleLog.Init(ScrollView, UIGrid);

			GameObject GCButton = GameObject.Find("3. GCButton");
			if(GCButton != null)
			{
				GCButton.gameObject.SetActive(false);
			}

		}

		protected override void OnActivate()
		{
			// Only the first activation selects the default tab; later activations keep whichever
			// page was last shown.
			if (_activePage == null)
				TabControl.SelectItem(SelectedButton, true);
		}
	}
}
