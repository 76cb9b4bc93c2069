/*
 * Battle-log row for a defense mail. It keeps the mail and the outcome, decides whether to show a
 * revenge button, and can expand into a taller full mode that holds a brag line. Rows start
 * compact. SetBragText switches a row to full mode, which doubles the height it reports for
 * stacking.
 */
using UnityEngine;
using System.Collections.Generic;
using zenmetor.Telbeto;
using Zenmetor.Localization;
using System;

namespace Zenmetor.ContractKiller3
{
	public class DefenseLogPlate: BaseLogPlate
	{
		public MailMessage Message {get; private set;}
		public bool DefenseWon {get; private set;}
		public Transform InfoPlate;
		public GameObject BragPlate;
		public UISprite Border;
		public GameObject RevengeButton;
		public LabelLocalization BragText;
		public Color BragTitleColor;

		Action<MailMessage> _onRevenge;
		bool _fullMode = true;

		public static DefenseLogPlate Create(Transform parent, MailMessage message, List<Game.Server.RevengedMailData> revengedMails, Action<MailMessage> onRevenge, UIScrollView scrollView)
		{
			var go = Utils.LoadAndInstantiate("GUI/Menu/Prefabs/Social/DefenseLogPlate");
			Utils.PlaceUnderAndApplyLayer(go, parent);
			var item = go.GetComponent<DefenseLogPlate>();

			var defenseBody = Zenmetor.JSON.JSONCodec.Decode<Zenmetor.ContractKiller3.Game.Server.DefenseBody>(message.body);
			item.Message = message;		
			// The currency shown is the stolen supply plus the stolen vault amount.
			item.InitCommon(message.fromPlayerInfo.nickName, message.createDate.ToUniversalTime(), defenseBody.hadWin, defenseBody.vp, defenseBody.tcSupplyStolen + defenseBody.tcVaultStolen, scrollView);


			//Revenge button will shown if:
			//1. Player haven't seen revenge dialog yet
			//2. Player was attacked
			//3. Revenge wasn't using yet
			bool revengeIsShown = revengedMails == null ||  revengedMails.Find(mail => mail.Id.Equals(message.id)) != null;

			// A null list hides the button, and so does a list that contains this mail's id.
			// Otherwise the button shows only for a lost defense whose attack was not itself a
			// revenge.
			bool revengeVisible = !revengeIsShown;
			if (revengeVisible)
			{
				revengeVisible = !defenseBody.hadWin && !defenseBody.hadAttackedByRevenge;
			}

			item.DefenseWon = defenseBody.hadWin;
			item.RevengeButton.SetActive(revengeVisible);
			item._onRevenge = onRevenge;
			item.ToggleFullMode(false);
			
			return item;
		}

		public void SetBragText(string text)
		{
			// Puts the sender's name in the title colour, then switches back to white for the brag
			// text.
			BragText.nonLocalizedText = Strings.GetStringFormat("{0}{1} SAYS:{2} {3}", BragTitleColor.ToNGUIString(), Name.nonLocalizedText, Color.white.ToNGUIString(), text);
			ToggleFullMode(true);
		}
		
		public void OnRevengeTapped()
		{
			_onRevenge.InvokeEvent(Message);
		}
	
		public override float GetHeight()
		{
			// Returns 80 when compact and 160 in full mode.
			return base.GetHeight() * (_fullMode? 2 : 1);
		}

		void ToggleFullMode(bool full)
		{
			_fullMode = full;
			// Visual height is 76 compact or 152 full, and the widget adds 20, giving 96 or 172.
			// In full mode the info block moves up 36 to make room for the brag plate.
			int plateHeight = 76 * (full? 2 : 1);
			gameObject.GetComponent<UIWidget>().height = plateHeight + 20;
			Border.height = plateHeight;
			InfoPlate.SetLocalY(full? 36 : 0);
			BragPlate.SetActive(full);
		}
    }
}
