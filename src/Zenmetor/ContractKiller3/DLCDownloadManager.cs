/*
 * Tracks whether the asset-bundle packs behind some content are ready, and drives a progress or
 * error plate while they are not. Static helpers fold the statuses of several packs into one. Init
 * stores the packs and callback and hides both plates. It then starts a download, shows progress
 * or shows the error plate, depending on the combined status. Update polls every frame: in
 * Downloading it watches for loading to stop, in Error it waits for a retry press, and it reports
 * through the onStateChanged callback.
 */
using System;

using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

using DLC.Workers;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadManager : MonoBehaviour
	{
		public DLCDownloadProgressPlate	DownloadProgressPlate;
		public DLCDownloadErrorPlate	DownloadErrorPlate;


		private enum State
		{
			Normal,
			Downloading,
			Error
		}

		private State _state;
		private Action _onStateChanged;
		private string[] _packs;



		public static DLC.AssetBundlePack.Status GetItemPackStatus( PlayerWeaponRef weapon )
		{
			return GetItemPackStatus( ( IPackRef )weapon );
		}

		public static DLC.AssetBundlePack.Status GetItemPackStatus( EntityRef entityRef )
		{
			// Entities that don't implement IPackRef have no pack and count as UpToDate.
			return entityRef is IPackRef ? GetItemPackStatus( entityRef as IPackRef ) : DLC.AssetBundlePack.Status.UpToDate;
		}

		public static DLC.AssetBundlePack.Status GetItemPackStatus( IPackRef packRef )
		{
			return GetPacksStatus( packRef.pack_id );
		}

		public static DLC.AssetBundlePack.Status GetPacksStatus( params string[] packIds )
		{
			// With asset bundles turned off, every pack counts as UpToDate.
			if(!Env.props.UseAssetBundles)
			{
				return DLC.AssetBundlePack.Status.UpToDate;
			}
			DLC.AssetBundlePack.Status result = DLC.AssetBundlePack.Status.UpToDate;
			// Statuses are folded by priority NotPresent, then Outdated, Loading, Unknown, with
			// UpToDate last, and a worse status is never replaced by a milder one. Null or empty
			// ids are skipped, and an empty list yields UpToDate. Example: packs at Loading and
			// Outdated give Outdated.
			foreach( string packId in packIds )
			{
				if( String.IsNullOrEmpty( packId ) )
				{
					continue;
				}
				switch( Env.dlc.dlc.GetPackStatus( packId ) )
				{
				case DLC.AssetBundlePack.Status.NotPresent:
					result = DLC.AssetBundlePack.Status.NotPresent;
					break;

				case DLC.AssetBundlePack.Status.Outdated:
					if(result != DLC.AssetBundlePack.Status.NotPresent)
					{
						result = DLC.AssetBundlePack.Status.Outdated;
					}
					break;

				case DLC.AssetBundlePack.Status.Loading:
					if(result != DLC.AssetBundlePack.Status.NotPresent && result != DLC.AssetBundlePack.Status.Outdated)
					{
						result = DLC.AssetBundlePack.Status.Loading;
					}
					break;

				case DLC.AssetBundlePack.Status.Unknown:
					if(result != DLC.AssetBundlePack.Status.NotPresent && result != DLC.AssetBundlePack.Status.Outdated && result != DLC.AssetBundlePack.Status.Loading)
					{
						result = DLC.AssetBundlePack.Status.Unknown;
					}
					break;
				}
			}
			return result;
		}

		public void Init( Action onStateChanged, params string[] packs )
		{
			_packs = packs;
			_state = State.Normal;
			_onStateChanged = onStateChanged;

			DownloadProgressPlate.SetVisible( false );
			DownloadErrorPlate.SetVisible( false );

			// NotPresent or Outdated starts a download before showing progress. Loading only shows
			// progress, since loading is already under way. UpToDate leaves the state Normal with
			// both plates hidden.
			switch( GetStatus() )
			{
			case DLC.AssetBundlePack.Status.UpToDate:
				break;

			case DLC.AssetBundlePack.Status.NotPresent:
			case DLC.AssetBundlePack.Status.Outdated:
				DownloadItem();
				ShowDownloadableItem();
				break;

			case DLC.AssetBundlePack.Status.Loading:
				ShowDownloadableItem();
				break;

			case DLC.AssetBundlePack.Status.Unknown:
				ShowBrokenItem();
				break;

			default:
				Assertion.Fail( "packs are in unacceptable state" );
				break;
			}
		}

		public DLC.AssetBundlePack.Status GetStatus()
		{
			return GetPacksStatus( _packs );
		}

		private void ShowDownloadableItem()
		{
			_state = State.Downloading;

			DownloadProgressPlate.SetVisible( true );
			DownloadProgressPlate.SetItem( _packs );
		}

		private void ShowBrokenItem()
		{
			_state = State.Error;

			DownloadErrorPlate.SetVisible( true );
			DownloadErrorPlate.Init();
		}

		private void UpdateDownloadableItem()
		{
			// Runs every frame in Downloading; the callback is raised whenever the combined status
			// is anything but Loading, and the state is not changed here.
			if( GetStatus() != DLC.AssetBundlePack.Status.Loading )
			{
				LangUtils.InvokeEvent( _onStateChanged );
			}
		}

		private void UpdateBrokenItem()
		{
			// A retry queues the packs again and switches to Downloading, so from the next frame
			// the manager polls the load instead of the plate.
			if( DownloadErrorPlate.RetryPressed )
			{
				_state = State.Downloading;
				DownloadItem();
				LangUtils.InvokeEvent( _onStateChanged );
			}
		}

		private void DownloadItem()
		{
			foreach( string pack in _packs )
			{
				if( String.IsNullOrEmpty( pack ) )
				{
					continue;
				}
				// Each non-empty pack is queued first, then a single Load call starts loading the
				// queue.
				Env.dlc.dlc.AddPackToLoad( pack );
			}
			Env.dlc.dlc.Load( null );
		}

		//////////////////////////////////////////////////

		private void Update()
		{
			switch( _state )
			{
			case State.Normal:
				break;

			case State.Downloading:
				UpdateDownloadableItem();
				break;

			case State.Error:
				UpdateBrokenItem();
				break;
			}
		}
	}
}
