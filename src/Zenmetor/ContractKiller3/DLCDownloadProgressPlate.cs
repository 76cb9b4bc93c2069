/*
 * Shows combined download progress in megabytes for a set of packs. SetItem records each pack's
 * size, and Update sums progress weighted by those sizes every frame. SetItem must run before the
 * first Update, which reads _packs.
 */
using System;
using UnityEngine;
using DLC.Workers;

using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class DLCDownloadProgressPlate : MonoBehaviour
	{
		public LabelLocalization	Label;

		private string[]			_packs;
		private float[]				_packSizes;



		public void SetVisible( bool visible )
		{
			gameObject.SetActive( visible );
		}

		public void SetItem( params string[] packs )
		{
			_packs = packs;
			_packSizes = packs.Length > 0 ? new float[ packs.Length ] : null;

			for( int i = 0; i < packs.Length; ++i )
			{
				if( String.IsNullOrEmpty( packs[ i ] ) )
				{
					continue;
				}
				PackRef packRef = Env.play.reference.Get<PackRef>( packs[ i ] );
				// Dividing by 1024×1024 turns the pack size into the megabytes the label shows;
				// empty pack ids keep a size of 0.
				_packSizes[ i ] = packRef.size / 1048576f;
			}
		}



		//////////////////////////////////////////////////

		private void Update()
		{
			float loaded = 0f;
			float total = 0f;

			for( int i = 0; i < _packs.Length; ++i )
			{
				if( String.IsNullOrEmpty( _packs[ i ] ) )
				{
					continue;
				}
				float packProgress = Env.dlc.dlc.GetLoadingProgress( _packs[ i ] );
				// Example: a 10 MB pack at progress 0.5 and a 30 MB pack at 0 give "5.00 /
				// 40.00mb".
				loaded += packProgress * _packSizes[ i ];
				total += _packSizes[ i ];
			}

			Label.nonLocalizedText = string.Format( "{0:0.00} / {1:0.00}mb", loaded, total );
		}
	}
}
