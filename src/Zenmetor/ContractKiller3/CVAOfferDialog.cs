/*
 * Shows a modal offer dialog for a video ad in one of three modes, chosen by which child group is
 * active. Create loads the dialog from a prefab, fills its text and icon from the offer, sends a
 * navigation event and saves the previous navigation so Destroy can send it again. Only one WAIT
 * dialog is kept at a time, in a static field. While it is open, AddMessagesForCheck collects mail
 * messages without duplicate ids, and closing it grants rewards from them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using zenmetor.Telbeto;

namespace Zenmetor.ContractKiller3
{
  public class CVAOfferDialog : ModalDialogContent
  {
    private const string RESOURCE_PATH = "GUI/Common/Prefabs/CVADialog";

    public enum DialogType { NONE, WATCH, WAIT, REWARD }

    private static CVAOfferDialog _waitDialog = null;

    public GameObject watchGroup;
    public GameObject rewardGroup;
    public GameObject waitRewardGroup;

    public StoreItemIcon    Icon;
    public LabelLocalization watchTitle;
    public LabelLocalization watchMessage1;
    public LabelLocalization watchMessage2;

    private CVAOfferRef                 _offer;
    private List<MailMessage>           _collectedMessages;
    private string                      _originNav = string.Empty;    
    public DialogType cvaDialogType { get; private set; }

    public static CVAOfferDialog Create(CVAOfferRef offer, CVAOfferDialog.DialogType dialogType)
    {
      // The existing wait dialog is returned unchanged, so the new offer argument is ignored.
      if (dialogType == DialogType.WAIT && _waitDialog != null)
        return _waitDialog;

      var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as CVAOfferDialog;
       
      dlg.watchGroup.SetActive(dialogType == DialogType.WATCH);
      dlg.rewardGroup.SetActive(dialogType == DialogType.REWARD);
      dlg.waitRewardGroup.SetActive(dialogType == DialogType.WAIT);

      dlg.SetOffer(offer);
      dlg.cvaDialogType = dialogType;
      dlg.Init();
      
      // AddMessagesForCheck depends on this list, which is created for every type, but only WAIT
      // uses it.
      dlg._collectedMessages = new List<MailMessage>();

      if (dialogType == DialogType.WAIT)
        _waitDialog = dlg;

      Env.kontagent.NAV__NAVIGATION("CVAOfferDialog" + dialogType.ToString());
      // The origin is read after this dialog's own navigation event has been sent.
      dlg._originNav = Analytics.Calculator.GetOriginNavigation();

      return dlg;
    }

    public static CVAOfferDialog GetActiveWaitDialog()
    {
      return _waitDialog;
    }

    public void OnClosePressed()
    {
      Destroy();
    }

    public void OnWatchVideoPressed()
    {
      ADebug.Log("DDD: CVAOfferDialog.OnWatchVideoPressed -> " + _offer.id);

      string adColonyZoneId = string.Empty;
      // The last id containing "test2" wins, with that text replaced by the lowercased endpoint
      // name. If no id matches, no ad is shown.
      foreach(string id in _offer.adColonyZoneIds)
      {
        if(id.Contains("test2"))
          adColonyZoneId = id.Replace("test2", Env.ids.telbeToEndPoint.ToString().ToLower());
      }

      if(string.IsNullOrEmpty(adColonyZoneId))
      {
        ADebug.LogError("DDD: CVAOfferDialog.onWatchVideoPressed -> Failed to show adColony video with id = " + _offer.id);        
      }      
      else
        AAds_Wrapper.Instance.ShowCVAVideoAd(adColonyZoneId);

      Destroy();
    }

    public override void Destroy()
    {
      Env.kontagent.NAV__NAVIGATION(_originNav);
      base.Destroy();
      
      if (cvaDialogType == DialogType.WAIT)
      {
        // Clearing the static field lets the next WAIT request build a fresh dialog.
        _waitDialog = null;

        if (_collectedMessages != null && _collectedMessages.Count > 0)
          Env.play.AddRewardFrom(_collectedMessages);
      }
    }

    public void AddMessagesForCheck(IEnumerable<MailMessage> messages)
    {
      foreach(MailMessage message in messages)
      {
        MailMessage msg = message;
        // Messages are compared by id against all collected ones, including earlier items of the
        // same batch, so a repeated id is added once.
        if (_collectedMessages.Find(m => { return m.id == msg.id; }) == null)
          _collectedMessages.Add(msg);
      }
    }

    void SetOffer(CVAOfferRef offer)
    {
      _offer = offer;
      // A null offer leaves the prefab's text and icon in place.
      if (_offer == null) return;

      watchTitle.nonLocalizedText = Strings.GetString(_offer.lid_titleOffer);
      watchMessage1.nonLocalizedText = Strings.GetString(_offer.lid_text1Offer);
      watchMessage2.nonLocalizedText = Strings.GetString(_offer.lid_text2Offer);

      RewardRef reward = Env.play.reference.Find<RewardRef>(_offer.rewardItemId);
      if (reward != null && reward.store_item_ids.Count > 0)
      {
        // Only the reward's first store item sets the icon.
        StoreItemRef storeItem = Env.play.reference.Find<StoreItemRef>(reward.store_item_ids[0]);
        if (storeItem != null)
          Icon.Init(storeItem);
      }
    }
  }
}
