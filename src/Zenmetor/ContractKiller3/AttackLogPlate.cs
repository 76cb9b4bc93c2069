/*
 * Builds one battle-log row for an attack mail. It instantiates the row prefab under the given
 * parent, decodes the mail body, and passes a display name, the UTC send date, the win flag,
 * victory points and a currency total to the shared row setup.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3
{
	public class AttackLogPlate: BaseLogPlate
	{	
		public static AttackLogPlate Create(Transform parent, zenmetor.Telbeto.MailMessage message, UIScrollView scrollView)
		{
			var go = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Social/AttackLogPlate");
			Utils.PlaceUnderAndApplyLayer(go, parent);
			var item = go.GetComponent<AttackLogPlate>();
			
			var attackBody = JSONCodec.Decode<AttackBody>(message.body);
			
			string name = message.fromPlayerInfo.nickName;	
			// When the body names a bot, the name comes from that bot's reference data instead of
			// the sender's nickname.
			if (attackBody.botId != null)
			{
				var refData = Env.play.reference.Get<Zenmetor.ContractKiller3.Model.PVPWalledGardenBotRef>(attackBody.botId);
				name = Env.play.GetPVPWalledGardenBotName(refData);
			}
			
			// The currency shown is the sum of three amounts, so 100, 50 and 25 display as "+175".
			item.InitCommon(name, message.createDate.ToUniversalTime(), attackBody.data.Win, attackBody.data.VictoryPoints, attackBody.data.ThirdCurrency + attackBody.data.ThirdCurrencyVault + attackBody.data.ThirdCurrencySupply, scrollView);			
			return item;
		}
	}
}
