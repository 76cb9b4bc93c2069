/*
 * Shows one leaderboard. On each enable it syncs the leaderboards, then requests the top entries
 * and the player's own entry, counting the two replies down in _actionsToDo. When both replies are
 * in and the page is active, it builds a row for each top entry, places the player's entry if it
 * falls outside the top range, and starts an automatic scroll toward the player's row that
 * LateUpdate drives each frame. Init must provide the id, prefab path and layout values before the
 * sync completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
	public class LeaderboardsPage : MonoBehaviour
	{
		public LeaderboardPlate PlayerLowPlate;
		/// <summary>
		/// Height added to the scroll view's bottom anchor when the separate player row is shown.
		/// </summary>
		public int PlayerLowPlateSize;

		public GameObject loadingPlate;
		public GameObject errorPlate;

		protected int _actionsToDo;

		private List<RankedLeaderboardEntry> _allEntries;
		private RankedLeaderboardEntry _playerEntry;
		private string _id;
		private string _platePrefab;
		private int _maxEntries;
		private int _initialScrollViewBottomOffset;
		private UIScrollView _scrollView;
		private UIGrid _uiGrid;
		private System.Action<RankedLeaderboardEntry> _onLeaderboardPlayerEntryReceived;
		private Transform _scrollTarget;
		private bool _scrollToTarget;


		void OnEnable()
		{
			// Two replies are expected: the top entries and the player's entry.
			_actionsToDo = 2;
			GetLeaderBoards();

		}

		void LateUpdate()
		{
			UpdateAutoScroll();
		}

		void OnDestroy()
		{
			_allEntries = null;
			_playerEntry = null;
		}

		public void GetLeaderBoards()
		{
			loadingPlate.SetActive(true);
			errorPlate.SetActive(false);

			Env.leaderboards.SyncIfNeeded(OnLeaderboardsUpdated);
		}

		public void Init(string id, string platePrefab, int maxEntries, UIScrollView scrollView, UIGrid uiGrid, int initialScrollViewBottomOffset, Action<RankedLeaderboardEntry> onLeaderboardPlayerEntryReceived)
		{
			_id = id;
			_platePrefab = platePrefab;
			_maxEntries = maxEntries;
			_initialScrollViewBottomOffset = initialScrollViewBottomOffset;
			_scrollView = scrollView;
			_uiGrid = uiGrid;
			_onLeaderboardPlayerEntryReceived = onLeaderboardPlayerEntryReceived;
		}

		protected virtual void OnLeaderboardsUpdated()
		{
			// Requests ranks 1 through _maxEntries.
			Env.telbeto.GetLeaderboardEntriesByRankRange(_id, 1, _maxEntries, OnLeaderboardEntriesReceived);
			Env.telbeto.GetLeaderboardPlayerEntry(_id, OnLeaderboardPlayerEntryReceived);
		}

		protected void OnLeaderboardEntriesReceived(GetLeaderboardEntriesByRankRangeMessage message)
		{
			if (message.succeeded)
			{
				_allEntries = message.response.entries;
				loadingPlate.SetActive(false);
				errorPlate.SetActive(false);
			}
			else
			{
				_allEntries = null;
				// On failure the error plate shows and no top rows are built, but the player entry
				// can still be placed.
				AppLogger.Error("Get GetLeaderboardEntriesByRankRange failed. {0}", message.response.description);

				loadingPlate.SetActive(false);
				errorPlate.SetActive(true);
			}

			ActionComplete();
		}

		/// <summary>
		/// The player's entry is the first one returned. An empty or failed reply leaves none, and
		/// the callback still receives null before the countdown step.
		/// </summary>
		protected void OnLeaderboardPlayerEntryReceived(GetLeaderboardEntriesMessage message)
		{
			if (message.succeeded)
			{
				if (message.response.entries.Count > 0)
				{
					_playerEntry = message.response.entries[0];
				}
				else
				{
					_playerEntry = null;
				}

				loadingPlate.SetActive(false);
				errorPlate.SetActive(false);
			}
			else
			{
				_playerEntry = null;
				AppLogger.Error("Get GetLeaderboardEntriesByRankRange failed. {0}", message.response.description);
			}

			_onLeaderboardPlayerEntryReceived.InvokeEvent(_playerEntry);
			ActionComplete();
		}

		private void FocusOnPlate()
		{
			_scrollToTarget = true;
			// Turns off any spring on the scroll view, since UpdateAutoScroll abandons the scroll
			// while a spring is active.
			_scrollView.DisableSpring();
		}

		protected void ActionComplete()
		{
			_actionsToDo --;
			// Rows are built when the second reply since the enable arrives, and only while the page is
			// active; replies beyond two, such as late ones of an earlier enable, build nothing more.
			if ((_actionsToDo == 0) && gameObject.activeInHierarchy)
			{
				if (_allEntries != null)
				{
					ShowLeaderboardEntries();
				}
				if (_playerEntry != null)
				{
					ShowPlayerLeaderboardEntry();
				}
				FocusOnPlate();
			}
		}

		private void ShowLeaderboardEntries()
		{
			foreach (var entry in _allEntries)
			{
				CreateLeaderboardPlate(entry);
			}
		}

		private void ShowPlayerLeaderboardEntry()
		{
			long placeNumber = _playerEntry.entryValueRank;
			// A rank inside the top range already has a highlighted row. With 100 entries, rank
			// 101 is appended as one more grid row. Rank 150 goes to the separate low plate
			// instead: the scroll view is shortened by that plate's size, and the scroll target
			// becomes the last grid row.
			if (placeNumber > _maxEntries)
			{
				if (placeNumber == (_maxEntries + 1))
				{
					var plate = CreateLeaderboardPlate(_playerEntry);
					_scrollTarget = plate.transform;
				}
				else
				{
					PlayerLowPlate.Init(_playerEntry, _scrollView, true);
					PlayerLowPlate.gameObject.SetActive(true);
					_scrollView.panel.bottomAnchor.absolute = _initialScrollViewBottomOffset + PlayerLowPlateSize;
					_scrollView.UpdatePosition();

					_scrollTarget = _uiGrid.GetChild(_uiGrid.transform.childCount - 1);
				}
			}
		}

		private LeaderboardPlate CreateLeaderboardPlate(RankedLeaderboardEntry entry)
		{
			GameObject prefab = Utils.LoadAndInstantiate(_platePrefab);

			Utils.PlaceUnderAndApplyLayer(prefab, _uiGrid.transform);
			LeaderboardPlate plate = prefab.GetComponent<LeaderboardPlate>();
			// The match is by owner id, so the player's row in the top list becomes the scroll
			// target.
			bool isPlayer = (entry != null) && (_playerEntry != null) && (entry.ownerId == _playerEntry.ownerId);
			plate.Init(entry, _scrollView, isPlayer);
			if (isPlayer)
			{
				_scrollTarget = plate.transform;
			}
			// Rows are spaced 82 units apart, and the grid is laid out again after each row is
			// added.
			_uiGrid.cellHeight = 82;
			_uiGrid.Reposition();
			return plate;
		}

		private void UpdateAutoScroll()
		{
			// Runs only while a target exists and the content is taller than the view.
			if (_scrollToTarget && (_scrollTarget != null) && _scrollView.shouldMoveVertically)
			{
				SpringPanel springPanel = _scrollView.gameObject.GetComponent<SpringPanel>();
				// Any drag momentum or an active spring cancels the auto scroll, so it does not
				// fight the user.
				if ((Mathf.Abs(_scrollView.currentMomentum.y) > 0.005f) || ((springPanel != null) && springPanel.enabled))
				{
					_scrollToTarget = false;
					return;
				}

				Camera UIcamera = NGUITools.FindCameraForLayer(gameObject.layer);
				Vector3 screenPoint = UIcamera.WorldToViewportPoint(_scrollTarget.position) ;

				// Measures the target's offset from the viewport's vertical middle and moves a
				// fraction of it each frame, scaled by screen width. A target at 0.8 is 0.3 off;
				// at 60 fps the fraction is about 0.033, so the content moves down by about 0.01
				// of the screen width.
				float postionToCorrect = screenPoint.y - 0.5f;
				Vector3 moveVector = new Vector3(0, -Mathf.Sign(postionToCorrect) * UIUtil.ScreenWidth() * Mathf.Lerp(0, Mathf.Abs(postionToCorrect), Time.deltaTime * 2), 0);
				_scrollView.MoveRelative(moveVector);

				// Stops when the view reaches its bounds or the target is within 0.01 of the
				// middle.
				if (_scrollView.RestrictWithinBounds(true) || (Mathf.Abs(postionToCorrect) < 0.01f))
				{
					_scrollToTarget = false;
				}
			}
		}
	}
}
