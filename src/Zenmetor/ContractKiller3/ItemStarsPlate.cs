using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ItemStarsPlate : MonoBehaviour
	{	
		public UISprite	Stars;
		public UISprite	StarsBack;
		public LabelLocalization	MultLabel;
		public bool IsMirrored;


		public void SetCount( EntityRef entity )
		{
			// Null and non-weapon entities count as 0 stars, which hides the plate.
			SetCount( entity != null && entity is PlayerWeaponRef ? ( entity as PlayerWeaponRef ).stars : 0 );
		}

		/// <summary>
		/// Zero or less hides the plate. Up to 5, stars are drawn to scale, so 3.5 gives a bar 3.5
		/// sprites wide over a 4-sprite background. Above 5, one star is shown with a multiplier
		/// label such as "x 7.0", or "7.0 x" when mirrored.
		/// </summary>
		public void SetCount( float count )
		{
			gameObject.SetActive( count > 0 );

			float starsCount = count > 5 ? 1 : count;
			MultLabel.nonLocalizedText = count > 5 ? IsMirrored ? count.ToString("#.0")+" x" : "x "+ count.ToString("#.0") : string.Empty;
			
			Stars.width = Mathf.FloorToInt( starsCount * Stars.GetAtlasSprite().width );
			StarsBack.width = Mathf.FloorToInt( Mathf.Ceil( starsCount ) * StarsBack.GetAtlasSprite().width );
		}


	}
}
