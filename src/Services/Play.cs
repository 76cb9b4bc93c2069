/*
 * Connects UI and gameplay code to the local rules model and the command channel. It loads the
 * reference tables, builds a PlayRules over the game state, and exposes store, VIP, mission, duel,
 * purchase and mail-reward operations. Many write operations change local state through rules
 * first and then send a matching Env.cgs command with an empty callback. Others, such as starting
 * missions and duels, timed upgrades and mystery boxes, wait for the command's response before
 * touching rules or closing the wait dialog, and some flush Env.netflow's queue first. Small
 * pieces of state live in PlayerPrefs: the pending CVA offer id, the last objective result,
 * per-mission win/loss counts and the list of timed upgrades.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using static AJavaTools;
using DLC;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using PlayHaven;
using zenmetor.Telbeto;
using Zenmetor.JSON;
using Analytics;

namespace Services
{
    /// <summary>
    /// Play hands itself to PlayRules as its IPlayRulesCallbackReceiver. The On* handlers below
    /// turn item, weapon, equip, currency and watchdog notifications into GameMessenger messages.
    /// </summary>
    public class Play : Service, IPlayRulesCallbackReceiver
    {
        /// <summary>
        /// Parsed reference tables that id lookups in this class go through. They must be assigned
        /// before AssignGameState or any query runs.
        /// </summary>
        public Reference reference;
        /// <summary>
        /// Rules object over the current game state. It is replaced on each AssignGameState call
        /// and is null until the first one, so the query and command methods depend on that call
        /// having happened.
        /// </summary>
        public PlayRules rules;

        #region networkOperations

        /// <summary>
        /// Parses raw reference bytes into a fresh Reference and installs it through the other
        /// overload. The post-load step does not run here; CacheAllReferences does that separately.
        /// </summary>
        public void AssignReference (byte[] referenceContent)
        {
            GlobalLogger.Info ("Loading reference");

            var newReference = new Reference ();
            newReference.ParseTables (new System.IO.MemoryStream (referenceContent)); /// Reference is loaded here
            AssignReference (newReference);
        }

        public void AssignGameState (GameState gameState)
        {
            // Conversion to the newest state layout reads the current reference, so
            // AssignReference has to run first. The converted object, not the original argument,
            // is what rules wraps.
            gameState = GameStateVersioning.ConvertToNewest (gameState, reference);
            // Building a new PlayRules drops the previous one. Passing this registers Play as the
            // callback receiver.
            rules = new PlayRules (reference, gameState, this);
            // The stored audio and sensitivity settings are applied as soon as a state is loaded,
            // before the score is reported.
            ApplyGameSettings (gameState.gameSettingsData);
            ScoreReporter.ReportScore();
        }

        public void AssignReference (Reference referenceToAssign)
        {
            reference = referenceToAssign;
        }

        /// <summary>
        /// Runs the reference's post-load processing. Call it only after a reference has been
        /// assigned.
        /// </summary>
        public void CacheAllReferences ()
        {
            reference.postLoadProcess ();
        }

        /// <summary>
        /// Refreshes reference entities. Any exception is reported to the network watchdog as a
        /// restart-type error dialog and then rethrown.
        /// </summary>
        public void RefreshAllReferences ()
        {
            try
            {
                reference.RefreshEntities ();
            }
            catch
            {
                GlobalLogger.Critical ("NETWORK ERROR. CAN'T VALIDATE OVERRIDES.");

                NetworkErrorDesc error = new NetworkErrorDesc ();
                error.printoutUI = "Error on validate overrides.";
                error.caption = Strings.GetParticularString ("Dialog caption for network error", "NETWORK ERROR");
                error.message = Strings.GetParticularString ("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
                error.dialogType = ErrorDialogType.Restart;
                Env.networkWatchdog.ErrorDispatch (error);
                // A bare throw keeps the original exception and stack trace for the caller after
                // the dialog has been dispatched.
                throw;
            }
        }

        /// <summary>
        /// Deep copy of the current game state, made by encoding it to JSON and decoding a new
        /// GameState, so edits to the copy leave rules.gameState untouched.
        /// </summary>
        public GameState CloneState ()
        {
            return JSONCodec.Decode<GameState> (JSONCodec.Encode (rules.gameState,true));
        }

        /// <summary>
        /// Records the IAP in rules first, then sends MessageIAPPurchaised so listeners see the
        /// updated state.
        /// </summary>
        public void AddPurchaisedIAP(IAPRef iap)
        {
            rules.PurchaseIAP(iap);

            GameMessenger.Get<MessageIAPPurchaised>().Send();
            GameMessenger.Get<MessageIAPPurchaised>().Send();
        }

        /// <summary>
        /// Maps the boolean music and sound flags to full volume (1) or silence (0) on the sound
        /// manager and broadcasts the sensitivity level.
        /// </summary>
        private void ApplyGameSettings(GameSettingsData settings)
        {
            Zenmetor.SoundManager.SoundManager.Instance.VolumeMusic = settings.MusicEnabled ? 1f : 0f;
            Zenmetor.SoundManager.SoundManager.Instance.VolumeSounds = settings.SoundsEnabled ? 1f : 0f;
            GameMessenger.Get<MessageSensitivityChanged>().Send(settings.SensivityLevel);
        }

        /// <summary>
        /// The count sent is read back from the inventory after the change, not passed in, so
        /// listeners always get the current total.
        /// </summary>
        public void OnAddCountable (string itemId)
        {
            GameMessenger.Get<MessageCountableAmountChanged> ().Send (itemId, rules.gameState.Inventory.GetCountableItemCount (itemId));
        }

        /// <summary>
        /// Adds the weapon's descriptor to Env.player before announcing it. itemId is looked up as
        /// a PlayerWeaponRef.
        /// </summary>
        public void OnAddWeapon(string itemId)
        {
            Env.player.AddWeapon (reference, reference.Get<PlayerWeaponRef> (itemId));
            GameMessenger.Get<MessageWeaponAdded>().Send(itemId);
        }

        public void OnEquipItem(string itemId)
        {
            GameMessenger.Get<MessageItemEquipped>().Send(itemId);
        }

        /// <summary>
        /// Broadcasts the new amount under the currency's countable id. It then schedules the VIP
        /// reward check one frame later through an ActionSequence, instead of running it inside
        /// this notification.
        /// </summary>
        public void OnCurrencyAmountChanged(CountableItem.Type currency, int newAmount)
        {
            GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(currency), newAmount);

            new ActionSequence(
                new ActionWait1Frame(),
                new ActionCall(CheckAndProcessPendingVIPEventRewards)
                ).Start();
        }

        public void OnAddWatchdogItem(string itemId)
        {
            GameMessenger.Get<MessageWatchdogItemAdded>().Send(itemId);
        }

        /// <summary>
        /// Clears any stored CVA offer id and sets the GameplayRunning flag before the command goes
        /// out. rules.StartMission runs only in the response callback, stamped with the server
        /// clock.
        /// </summary>
        public void StartMission(string id)
        {
            PlayerPrefs.SetString( CVA_OFFER_ID, string.Empty );
            Env.flags.Set( EnvFlags.GameplayRunning );
            Env.cgs.SendCmd_startMission(new Cmd_startMission.Request.Parameters()
                {
                    missionID = id
                }, delegate(Cmd_startMission.Response s)
                {
                    rules.StartMission(id, Env.serverTime.UtcNow);

                    // Walled-garden bot missions change energy, so listeners get the new energy
                    // bar value.
                    if (reference.Get<MissionRef>(id) is PVPWalledGardenBotRef)
                        GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);

                    // Analytics tell PVP starts apart through PrototypeGame.Mission. A null
                    // mission counts as a normal mission start.
                    if (PrototypeGame.Mission != null && PrototypeGame.Mission.IsPVP)
                    {
                        Env.kontagent.PROG__MISSION_STARTED__PVP(0);
                    }
                    else
                    {
                        Env.kontagent.PROG__MISSION_STARTED();
                    }
                });
        }

        /// <summary>
        /// Records result flags in Env.staticData, shows the wait dialog and sends finishMission.
        /// OnFinishMissionCommandComplete hides the dialog and applies the result once the response
        /// arrives.
        /// </summary>
        public void FinishMission(MissionResult missionResult)
        {
            Env.staticData.LastMissionCompleted = missionResult.win;
            Env.staticData.MapChangesShowed = false;
            Env.staticData.RateMeShowed = false;

            DialogWait.ShowModal();

            ObjectiveResult objectiveResult = GameplayController.ObjectiveController.Objective.Result;
            // The objective result is stored as an int so TryToShowOneTimeOffer can pick offers by
            // loss reason later, even after a restart.
            PlayerPrefs.SetInt("LastMissionObjectiveResult", (int)objectiveResult);

            bool forfeit = objectiveResult == ObjectiveResult.Forfeit;
            CVAOfferRef offer = rules.GetCVAOffer(missionResult.win);
            // The conditional operator binds looser than &&, so the ad zone is queried only when
            // the run was not forfeited, an offer exists and Env.videoAds is set; otherwise the
            // flag is false. The same value goes both to the command and to local finish handling.
            bool isOfferVideoAvailable = !forfeit && offer != null && Env.videoAds != null ? Env.videoAds.IsAdColonyVideoAvailableByZone(Env.ids.FindEndPointZoneId(offer.adColonyZoneIds)) : false;

            Env.cgs.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters()
                {
                    result = missionResult,
                    isOfferVideoAvailaible = isOfferVideoAvailable
                }, delegate(Cmd_finishMission.Response response)
                {
                    // Server time is refreshed from the response before the finish handler runs.
                    // The local win flag is copied onto the response for that handler.
                    Env.serverTime.UpdateServerTime(response.serverTime);
                    response.win = missionResult.win;
                    OnFinishMissionCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);

                    // Saving the offer id lets TryToShowCVAOffer show the offer later.
                    // StartMission and StartDuel clear it again.
                    if( offer != null )
                    {
                        PlayerPrefs.SetString( CVA_OFFER_ID, offer.id );
                    }
                });
        }

        /// <summary>
        /// The walled-garden opponent search charges nothing up front. Only in the callback are the
        /// price consumed, the analytics sink recorded and the search processed in rules, after
        /// which Done runs.
        /// </summary>
        public void FindWGOpponent(CountableItem.Type currency, int price, bool withConversion, Action Done)
        {
            Env.cgs.SendCmd_findWGOpponent(() =>
                {
                    rules.ConsumeCurrency(null, currency, price, withConversion);
                    Env.kontagent.ECO__CURRENCY_SINK(price, currency, Kontagent.SINK_REASON.PVP_OPPONENT);
                    rules.ProcessFindingOpponent();

                    Done();
                });
        }

        /// <summary>
        /// Wraps the opponent search in the purchase check. Price and currency come from rules,
        /// conversion to HC may be offered, and there is no store item. findingOpponent=true goes
        /// to the insufficiency dialog, and findOpponent receives the currency, the price and
        /// whether conversion was accepted.
        /// </summary>
        public void TryToFindOpponent(Action<CountableItem.Type, int, bool> findOpponent, Action onFail)
        {
            TryToBuy(null, rules.GetPvpFindCurrency(), rules.GetPvpFindPrice(), true, (item, currency, price, withConversion)=>
                {
                    findOpponent(currency, price, withConversion);
                }, onFail, true);
        }

        /// <summary>
        /// onFound runs for every response, even one without opponentStats. Duel data is stored
        /// only when stats came back.
        /// </summary>
        public void FindOpponent(string id, CountableItem.Type currency, int price, bool withConversion, Action<Cmd_findOpponent.Response> onFound)
        {
            Env.cgs.SendCmd_findOpponent(new Cmd_findOpponent.Request.Parameters()
                {
                    opponentID = id,
                    withConversion = withConversion
                }, response =>
                {
                    if(response.opponentStats != null)
                    {
                        Analytics.Calculator.SetOpponentVP(response.opponentStats.victoryPoints);

                        // A null or empty id means no specific opponent was requested. Only then
                        // is the search price charged and the search processed in rules.
                        if (string.IsNullOrEmpty(id))
                        {
                            rules.ConsumeCurrency(null, currency, price, withConversion);
                            Env.kontagent.ECO__CURRENCY_SINK(price, currency, Kontagent.SINK_REASON.PVP_OPPONENT);
                            rules.ProcessFindingOpponent();
                        }

                        rules.StoreDuelData(response.duelData);
                    }

                    onFound(response);
                });
        }

        /// <summary>
        /// Clears the stored CVA offer id and marks gameplay as running before starting the duel.
        /// onComplete runs only after the netflow queue has flushed, following the start response.
        /// </summary>
        public void StartDuel(string mailId, Action onComplete)
        {
            PlayerPrefs.SetString( CVA_OFFER_ID, string.Empty );
            Env.flags.Set( EnvFlags.GameplayRunning );
            StartDuelImpl (mailId, ()=>
                {
                    Env.netflow.FlushOperationsQueue(onComplete);
                });
        }

        /// <summary>
        /// The opponent id is read from rules.gameState.ActiveDuelData, so duel data must already
        /// be in the state, for example stored by FindOpponent. After the response the duel starts
        /// in rules at server time and the energy change is broadcast.
        /// </summary>
        void StartDuelImpl(string mailID, Action onComplete)
        {
            Env.cgs.SendCmd_startDuel (new Cmd_startDuel.Request.Parameters(){
                                    opponentID = rules.gameState.ActiveDuelData.opponentId,
                                    revengedMailID = mailID
                                }, delegate(Cmd_startDuel.Response response) {
                                    rules.StartDuel (mailID, Env.serverTime.UtcNow);
                                    GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
                                    LangUtils.InvokeEvent(onComplete);
                                }
                                    );
        }

        /// <summary>
        /// Duel version of FinishMission using the PVP CVA offer. Unlike FinishMission, it hides
        /// the wait dialog directly in the callback and does not write the objective result to
        /// PlayerPrefs.
        /// </summary>
        public void FinishDuel(MissionResult missionResult)
        {
            DialogWait.ShowModal ();

            bool forfeit = GameplayController.ObjectiveController.Objective.Result == ObjectiveResult.Forfeit;
            CVAOfferRef offer = rules.GetCVAPVPOffer( missionResult.win );
            bool isOfferVideoAvailable = !forfeit && offer != null && Env.videoAds != null ? Env.videoAds.IsAdColonyVideoAvailableByZone( Env.ids.FindEndPointZoneId( offer.adColonyZoneIds ) ) : false;

            Env.cgs.SendCmd_finishDuel (new Cmd_finishDuel.Request.Parameters () {
                result = missionResult,
                isOfferVideoAvailaible = isOfferVideoAvailable
            }, delegate(Cmd_finishDuel.Response response) {
                DialogWait.HideModal ();
                Env.serverTime.UpdateServerTime (response.serverTime);
                OnFinishDuelCommandComplete(response, isOfferVideoAvailable, missionResult.armorSufferedDamage);

                if( offer != null )
                {
                    PlayerPrefs.SetString( CVA_OFFER_ID, offer.id );
                }
            }
            );
        }

        /// <summary>
        /// Does nothing unless reward ids are pending. Otherwise it flushes the netflow queue,
        /// sends the ids for verification, clears the pending list, then grants each verified id
        /// while logging analytics and opening dialogs.
        /// </summary>
        public void CheckAndProcessPendingVIPEventRewards()
        {
            if (rules.gameState.PlayerData.PendingVIPEventRewards.Count > 0)
            {
                DialogWait.ShowModal();
                Env.netflow.FlushOperationsQueue(() => {
                    Env.cgs.SendCmd_verifyVIPEventReward(new Cmd_verifyVIPEventReward.Request.Parameters {
                        rewardIds = rules.gameState.PlayerData.PendingVIPEventRewards.ToList()
                    }, delegate(Cmd_verifyVIPEventReward.Response response) {

                        DialogWait.HideModal();
                        // The whole pending list is cleared, not only the verified ids, so ids the
                        // response leaves out are dropped from local state.
                        rules.gameState.PlayerData.PendingVIPEventRewards.Clear();

                        // Rewards are walked from last to first. The first iteration (i ==
                        // Count-1) passes true to VIPEventRewardDialog.Create, so that flag goes
                        // to the dialog created first. With ids [a, b, c] the order is c (true),
                        // b, a.
                        for (int i = response.verifiedRewardIds.Count-1; i >= 0; i--)
                        {
                            var rewardID = response.verifiedRewardIds[i];
                            VIPEventRewardRef reward = reference.Find<VIPEventRewardRef>(rewardID);
                            string sinkGuid = Analytics.Calculator.CreateSINK_GUID(rewardID);
                            EconomyContext economyContext = new EconomyContext { 
                                itemId = rewardID,
                                itemCategoryId = "ts_event_reward",
                                itemAmount = 1
                            };
                            Env.kontagent.ECO__ITEM_SOURCE(economyContext);
                            // Each currency the reward grants (sc, hc or tc above zero) and each
                            // store item's underlying item id are tagged in Analytics.Calculator
                            // with the sink GUID created for this reward id.
                            if (reward.sc > 0) Analytics.Calculator.SetSINK_GUID("sc", sinkGuid);
                            if (reward.hc > 0) Analytics.Calculator.SetSINK_GUID("hc", sinkGuid);
                            if (reward.tc > 0) Analytics.Calculator.SetSINK_GUID("tc", sinkGuid);
                            if (reward.store_item_ids.Count > 0)
                            {
                                for (int j=0; j<reward.store_item_ids.Count; j++)
                                {
                                    StoreItemRef storeItemRef = reference.Get<StoreItemRef>(reward.store_item_ids[j]);
                                    Analytics.Calculator.SetSINK_GUID(storeItemRef.Get_item_id(), sinkGuid);
                                }
                            }

                            rules.GiveVIPEventReward(rewardID);
                            // Granting may add experience, so the experience total is broadcast
                            // after each reward.
                            GameMessenger.Get<MessageExperienceChanged>().Send(rules.gameState.PlayerData.Experience);
                            
                            VIPEventRef vipEvent = rules.GetCurrentVIPEvent();
                            if (vipEvent != null)
                            {
                                // The reward is looked up again in the current event's list. A
                                // level-up dialog appears when the reward sits strictly inside the
                                // list, shares its level with the previous entry, and the next
                                // entry has a higher level. Example: levels [1, 2, 2, 3] with the
                                // reward at index 2 opens a dialog for level 3; the first and last
                                // indexes never do.
                                reward = vipEvent.rewards.Find(r => r.id == rewardID);
                                int currentRewardIndex = vipEvent.rewards.IndexOf(reward);
                                if (currentRewardIndex > 0 && currentRewardIndex < vipEvent.rewards.Count - 1)
                                {
                                    var prevReward = vipEvent.rewards[currentRewardIndex - 1];
                                    var nextReward = vipEvent.rewards[currentRewardIndex + 1];
                                    if (reward.level == prevReward.level && reward.level < nextReward.level)
                                        VIPEventNewLevelDialog.Create(vipEvent, nextReward.level);
                                }
                            }

                            VIPEventRewardDialog.Create(reward, i == response.verifiedRewardIds.Count-1);
                        }
                    }
                    );
                });
            }
        }

        /// <summary>
        /// Returns the last reward in list order whose hc_goal is at or below the HC spent in the
        /// current VIP event. It is null when no event is active or no goal has been reached. With
        /// goals [100, 300, 600] and 350 spent it returns the 300 goal.
        /// </summary>
        public VIPEventRewardRef GetPrevVIPGoal()
        {
            var vipEvent = Env.play.rules.GetCurrentVIPEvent();
            if (vipEvent == null) return null;

            var hcSpent = rules.GetCurrentVIPEventHCSpent();
            return vipEvent.rewards.FindLast(g => g.hc_goal <= hcSpent);
        }

        /// <summary>
        /// Returns the first reward in list order whose hc_goal is above the HC spent. With the
        /// same goals and 350 spent that is the 600 goal; it is null once every goal has been
        /// passed.
        /// </summary>
        public VIPEventRewardRef GetNextVIPGoal()
        {
            var vipEvent = Env.play.rules.GetCurrentVIPEvent();
            if (vipEvent == null) return null;

            var hcSpent = rules.GetCurrentVIPEventHCSpent();
            return vipEvent.rewards.Find(g => g.hc_goal > hcSpent);
        }

        /// <summary>
        /// HC still needed for the next goal: 600 - 350 = 250 in the example above. Returns 0 when
        /// there is no next goal or no active event.
        /// </summary>
        public int GetHCToVIPReward()
        {
            var r = GetNextVIPGoal();
            if (r == null) return 0;

            return r.hc_goal - rules.GetCurrentVIPEventHCSpent();
        }

        /// <summary>
        /// Level of the next unreached goal. Once every goal is passed it is the level of the last
        /// reached one, and 0 when neither exists.
        /// </summary>
        public int GetCurrentVIPLevel()
        {
            var reward = GetNextVIPGoal();
            if (reward == null) {
                reward = GetPrevVIPGoal();
                return reward != null ? reward.level : 0;
            }
            else
                return reward.level;
        }

        /// <summary>
        /// Last reward in the current event's list with exactly this level. Null when no event is
        /// active or no reward matches.
        /// </summary>
        public VIPEventRewardRef GetTopVIPRewardForLevel (int level)
        {
            var vipEvent = Env.play.rules.GetCurrentVIPEvent ();
            if (vipEvent == null) return null;

            return vipEvent.rewards.FindLast (r => r.level == level);
        }

        /// <summary>
        /// Lowest lock level over the currencies in which the item has a positive price. Example:
        /// sc price 100 with lock 5, hc price 0, and tc price 20 with lock 8 gives 5, and the hc
        /// lock is ignored. If no price is positive, the result stays int.MaxValue.
        /// </summary>
        public int GetUnlockLevel(StoreItemRef itemRef)
        {
            int lockLevel = int.MaxValue;

            int scPrice = rules.GetPrice(itemRef, CountableItem.Type.sc);
            int hcPrice = rules.GetPrice(itemRef, CountableItem.Type.hc);
            int tcPrice = rules.GetPrice(itemRef, CountableItem.Type.tc);

            if(scPrice > 0)
                lockLevel = Mathf.Min(lockLevel, rules.GetLock(itemRef, CountableItem.Type.sc));
            if(hcPrice > 0)
                lockLevel = Mathf.Min(lockLevel, rules.GetLock(itemRef, CountableItem.Type.hc));
            if(tcPrice > 0)
                lockLevel = Mathf.Min(lockLevel, rules.GetLock(itemRef, CountableItem.Type.tc));

            return lockLevel;
        }

        /// <summary>
        /// Tier of any entity that implements ITierRef, otherwise 0. The id is first looked up as a
        /// general EntityRef.
        /// </summary>
        public float GetTier(string id)
        {
            ITierRef tierRef = reference.Get<EntityRef>(id) as ITierRef;
            if(tierRef != null)
            {
                return tierRef.tier;
            }
            return 0;
        }

        /// <summary>
        /// Power computed by rules from the item id and the entity's IPowerRef. An entity without
        /// IPowerRef passes null.
        /// </summary>
        public int GetPower(EntityRef itemRef)
        {
            return rules.GetPower(itemRef.id,itemRef as IPowerRef);
        }

        /// <summary>
        /// Same computation for an upgradable-parameter provider, using its Id and Ref.
        /// </summary>
        public int GetPower(IUpgradableParameterInfoProvider infoProvider)
        {
            return rules.GetPower(infoProvider.Id, infoProvider.Ref);
        }

        /// <summary>
        /// Owned items show the power computed by rules. Unowned items show the power field of
        /// their IPowerRef, and anything else shows 0.
        /// </summary>
        public int GetShownPower(EntityRef itemRef)
        {
            if(rules.gameState.Inventory.HasItem(itemRef.id))
            {
                return GetPower(itemRef);
            }
            IPowerRef powerRef = itemRef as IPowerRef;
            if(powerRef != null)
            {
                return powerRef.power;
            }
            return 0;
        }

        /// <summary>
        /// Sums the power of every UpgradeRef whose upgradable_item_id matches. Example: upgrades
        /// worth 5, 5 and 10 give 20; no upgrades give 0.
        /// </summary>
        public int GetMaxUpgradesPower(string itemId)
        {
            int result = 0;
            List<UpgradeRef> upgrades = reference.GetAll<UpgradeRef>().FindAll((UpgradeRef nodeRef) => { return nodeRef.upgradable_item_id == itemId; });
            foreach(UpgradeRef upgrade in upgrades)
            {
                result += upgrade.power;
            }
            return result;
        }

        /// <summary>
        /// True only for an owned weapon whose Env.player descriptor reports at least one upgrade.
        /// For unowned weapons Env.player is never queried.
        /// </summary>
        public bool IsWeaponUpgraded(string id)
        {
            if(rules.gameState.Inventory.HasWeapon(id))
            {
                PlayerWeaponDescriptor descriptor = Env.player.GetWeapon(id);
                return descriptor.GetUpgradesCount() > 0;
            }
            return false;
        }

        #endregion
        #region storeItems

        /// <summary>
        /// Category of a store item, or null when the item has no category id.
        /// </summary>
        CategoryRef GetItemCategoty(StoreItemRef item)
        {
            string categoryId = item.Get_category_id();
            if(string.IsNullOrEmpty(categoryId))
            {
                return null;
            }
            return Env.play.reference.Get<CategoryRef> (categoryId);
        }

        /// <summary>
        /// Scans store items in reference order and returns the first in-store category holding a
        /// weapon of the given type, or null. Items in categories not shown in the store are
        /// skipped.
        /// </summary>
        public CategoryRef GetStoreCategoryForWeaponType(WeaponType type)
        {
            List<StoreItemRef> storeItems = reference.GetAll<StoreItemRef>();
            foreach (StoreItemRef storeItem in storeItems) {

                CategoryRef category = GetItemCategoty(storeItem);
                if(category != null && category.in_store)
                {
                    var weaponItem = Env.play.reference.Find<PlayerWeaponRef> (storeItem.Get_item_id());
                    if (weaponItem != null && weaponItem.type == type) {
                        return category;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Where is deferred, so hiding and the condition are evaluated when the result is
        /// enumerated, against the state at that time.
        /// </summary>
        public IEnumerable<StoreItemRef> GetStoreItemsInStore(Func<StoreItemRef,bool> condition)
        {
            return reference.GetAll<StoreItemRef>().Where((i)=>{return !IsHiddenInStore(i) && condition(i);});
        }

        /// <summary>
        /// True when the store item's underlying entity is an ArmorRef. A null result from Find
        /// also yields false.
        /// </summary>
        bool IsItemArmor(StoreItemRef item)
        {
            EntityRef itemRef = reference.Find<EntityRef>(item.Get_item_id());
            return(itemRef is ArmorRef);
        }

        /// <summary>
        /// Base upgrades whose parameter type is tier count as hidden; every other upgrade is
        /// shown.
        /// </summary>
        public bool IsUpgradeHidden(UpgradeRef upgrade)
        {
            return upgrade is BaseUpgradeRef && (upgrade as BaseUpgradeRef).parameter_type == BaseUpgradeRef.Type.tier;
        }

        /// <summary>
        /// An item is on sale when it has a positive new price in at least one of sc, hc or tc and
        /// rules says it can still be bought.
        /// </summary>
        public bool IsOnSale(StoreItemRef itemRef)
        {
            bool hasNewCurrencyPrice = HasNewPrice(itemRef, CountableItem.Type.sc) || HasNewPrice(itemRef, CountableItem.Type.hc) || HasNewPrice(itemRef, CountableItem.Type.tc);
            bool canBeBought = rules.CanBeBought(itemRef, true);
            return hasNewCurrencyPrice && canBeBought;
        }

        /// <summary>
        /// Badges are allowed only on buyable items. A mystery box also needs at least one content
        /// item with a box badge, which re-enters CanHaveBadge for each content item.
        /// </summary>
        public bool CanHaveBadge(StoreItemRef itemRef)
        {
            bool canBeBought = rules.CanBeBought(itemRef, true);
            bool isLockedForBuy = false;
            if(itemRef is MysteryBoxRef)
            {
                isLockedForBuy = !(itemRef as MysteryBoxRef).items.Any((i) => {return IsWithBoxBadge(reference.Get<StoreItemRef>(i.storeItemId));});
            }
            return canBeBought && !isLockedForBuy;
        }

        /// <summary>
        /// The four badge checks differ only in which localized badge text must be non-empty. All
        /// of them also require CanHaveBadge.
        /// </summary>
        public bool IsWithItemBadge(StoreItemRef itemRef)
        {
            return !string.IsNullOrEmpty(itemRef.Get_lid_badge_text()) && CanHaveBadge(itemRef);
        }

        public bool IsWithCategoryBadge(StoreItemRef itemRef)
        {
            return !string.IsNullOrEmpty(itemRef.Get_lid_category_badge_text()) && CanHaveBadge(itemRef);
        }

        public bool IsWithStoreBadge(StoreItemRef itemRef)
        {
            return !string.IsNullOrEmpty(itemRef.Get_lid_store_badge_text()) && CanHaveBadge(itemRef);
        }

        public bool IsWithBoxBadge(StoreItemRef itemRef)
        {
            return !string.IsNullOrEmpty(itemRef.Get_lid_box_badge_text()) && CanHaveBadge(itemRef);
        }

        public StoreItemRef GetStoreItemWithCategoryBadgeInCategory(CategoryRef category)
        {
            return GetStoreItemWithBadgeInCategory(category, IsWithCategoryBadge);
        }

        public StoreItemRef GetStoreItemWithStoreBadgeInCategory(CategoryRef category)
        {
            return GetStoreItemWithBadgeInCategory(category, IsWithStoreBadge);
        }

        /// <summary>
        /// Among items of this category that pass the badge check and are not hidden in store,
        /// returns the one with the smallest sale order, or null. OrderBy is stable, so ties keep
        /// reference order.
        /// </summary>
        StoreItemRef GetStoreItemWithBadgeInCategory(CategoryRef category, Func<StoreItemRef,bool> badgeCheckFunction)
        {
            List<StoreItemRef> storeItems = reference.GetAll<StoreItemRef>();
            IEnumerable<StoreItemRef> badgedItems = storeItems.Where((i)=>{return badgeCheckFunction(i) && i.Get_category_id() == category.id && !IsHiddenInStore(i);});
            return badgedItems.OrderBy((i)=>{return i.Get_sale_order();}).FirstOrDefault();
        }

        /// <summary>
        /// Takes the best store-badge item of each in-store category and returns the one with the
        /// lowest sale order overall, or null when no category has one.
        /// </summary>
        public StoreItemRef GetStoreItemWithBadgeInStore()
        {
            IEnumerable<StoreItemRef> badgedItems = reference.GetAll<CategoryRef>()
                                                             .Where(c => c.in_store).Select(c => GetStoreItemWithStoreBadgeInCategory(c))
                                                             .Where(i => i != null);
            return badgedItems.OrderBy((i) => { return i.Get_sale_order(); }).FirstOrDefault();
        }

        /// <summary>
        /// A chapter shows a badge when it has badge text and its asset pack status is anything
        /// other than UpToDate.
        /// </summary>
        public bool IsWithBadge(ChapterRef chapter)
        {
            return !string.IsNullOrEmpty(chapter.Get_lid_badge_text()) && chapter.GetStatus() != DLC.AssetBundlePack.Status.UpToDate;
        }

        /// <summary>
        /// First chapter in reference order that shows a badge, or null.
        /// </summary>
        public ChapterRef GetChapterWithBadge()
        {
            return reference.GetAll<ChapterRef>().FirstOrDefault((c)=>{return IsWithBadge(c);});
        }

        /// <summary>
        /// A new price counts only when rules reports a value above zero for that currency.
        /// </summary>
        public bool HasNewPrice(StoreItemRef item, CountableItem.Type currency)
        {
            return rules.GetNewPrice(item, currency) > 0;
        }

        /// <summary>
        /// Store visibility is decided by rules checked in a fixed order, and the first rule that
        /// applies wins.
        /// </summary>
        public bool IsHiddenInStore (StoreItemRef item)
        {
            if (rules.gameState.Inventory.HasItem(item.Get_item_id())) // Do not hide items from inventory
                return false;

            // An item pack with no unowned weapon left is hidden outright, before redirects or
            // flags are checked.
            if (item is ItemPackRef)
            {
                bool itemPackAvailable = IsItemPackAvailable(item as ItemPackRef);
                if (!itemPackAvailable)
                    return true;
            }

            string hiddenAfterMission = item.Get_hidden_after_mission();
            string hiddenBeforeMission = item.Get_hidden_before_mission();

            // With redirect enabled, the item stays visible while some visible in-store mystery
            // box, the current PVP event's rewards, or a visible in-store item pack contains it.
            // Only otherwise do the flags below decide.
            if (item.Get_redirect_enabled())
            {
                if (GetMysteryBoxWithContent(item) != null)
                    return false;

                if (GetCurrentEventWithReward(item) != null)
                    return false;

                if (GetItemPackWithContent(item) != null)
                    return false;
            }

            // Otherwise the item is hidden when flagged hidden, when its hidden-after mission is
            // completed, or when its hidden-before mission is not yet completed; empty mission ids
            // are ignored. Example: a hidden-before mission not yet won keeps the item hidden
            // until that mission is completed.
            return item.Get_hidden() || (!string.IsNullOrEmpty(hiddenAfterMission) && rules.IsMissionCompleted(hiddenAfterMission)) || (!string.IsNullOrEmpty(hiddenBeforeMission) && !rules.IsMissionCompleted(hiddenBeforeMission));
        }

        /// <summary>
        /// Returns the first visible mystery box in an in-store category that lists this item, or
        /// null. Boxes and packs return null at once, which also stops IsHiddenInStore from
        /// recursing when it checks a box's own visibility.
        /// </summary>
        public MysteryBoxRef GetMysteryBoxWithContent(StoreItemRef item)
        {
            if(item is MysteryBoxRef || item is ItemPackRef)
            {
                return null;
            }
            foreach(MysteryBoxRef box in reference.GetAll<MysteryBoxRef>())
            {
                if(IsHiddenInStore(box))
                    continue;

                if (!reference.Get<CategoryRef>(box.Get_category_id()).in_store)
                    continue;

                if (box.items.Exists(i=>i.storeItemId == item.id))
                {
                    return box;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the current PVP event from Env.leaderboards when any of its rewards lists this
        /// store item id. Boxes and packs are excluded, as above.
        /// </summary>
        public PVPEventRef GetCurrentEventWithReward(StoreItemRef item)
        {
            if (item is MysteryBoxRef || item is ItemPackRef)
            {
                return null;
            }
            var currentEvent = Env.leaderboards.GetCurrentEvent();
            if (currentEvent != null && currentEvent.rewards.Exists(r => r.store_item_ids.Contains(item.id)))
            {
                return currentEvent;
            }
            return null;
        }

        /// <summary>
        /// Same search as GetMysteryBoxWithContent, but over visible, in-store item packs whose
        /// store_item_ids list the item.
        /// </summary>
        public ItemPackRef GetItemPackWithContent (StoreItemRef item)
        {
            if (item is MysteryBoxRef || item is ItemPackRef)
            {
                return null;
            }
            
            foreach (ItemPackRef itemPack in reference.GetAll<ItemPackRef>())
            {
                if (IsHiddenInStore (itemPack))
                    continue;
                
                if (!reference.Get<CategoryRef> (itemPack.Get_category_id ()).in_store)
                    continue;
                
                if (itemPack.store_item_ids.Contains (item.id))
                {
                    return itemPack;
                }
            }
            return null;
        }

        /// <summary>
        /// A pack counts as available while it contains at least one weapon the player does not own
        /// yet. Non-weapon contents are ignored, so a pack holding only non-weapons or only owned
        /// weapons returns false.
        /// </summary>
        public bool IsItemPackAvailable (ItemPackRef itemPack)
        {
            foreach (string storeItemId in itemPack.store_item_ids)
            {
                StoreItemRef store = reference.Get<StoreItemRef>(storeItemId);

                EntityRef itemRef = reference.Get<EntityRef>(store.Get_item_id());

                if(itemRef is PlayerWeaponRef)
                {
                    if (!rules.gameState.Inventory.HasWeapon(itemRef.id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Walks watchdog items from the end of the list. Returns the first limited-time offer
        /// whose two item packs are both still available, or null.
        /// </summary>
        public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
        {
            for (int i = rules.gameState.WatchdogItems.Count - 1; i >= 0; i--)
            {
                WatchdogItem wItem = rules.gameState.WatchdogItems[i];
                EntityRef itemRef = reference.Get<EntityRef>(wItem.Id);

                if (itemRef is LimitedTimeOfferRef) //its Limited Time offer, should check content
                {
                    LimitedTimeOfferRef limitedTimeOfferRef = itemRef as LimitedTimeOfferRef;
                    ItemPackRef itemPack1 = reference.Get<ItemPackRef>(limitedTimeOfferRef.item_pack_1);
                    ItemPackRef itemPack2 = reference.Get<ItemPackRef>(limitedTimeOfferRef.item_pack_2);

                    if (IsItemPackAvailable(itemPack1) && IsItemPackAvailable(itemPack2))
                    {
                        return limitedTimeOfferRef;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Shows one-time offers attached to the last played mission. Each offer must pass, in
        /// order: the offers service's show check, the monetization filter, the mission-result
        /// filter, four weapon-ownership filters and a CanBeAdded check on its store item. Several
        /// offers can open dialogs in one call.
        /// </summary>
        public void TryToShowOneTimeOffer()
        {
            string lastPlayedMissionID = rules.gameState.LastPlayedMissionID;
            if (!string.IsNullOrEmpty(lastPlayedMissionID))
            {
                MissionRef lastPlayedMissionRef = reference.Get<MissionRef>(lastPlayedMissionID);
                bool hasMonetized = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;
                // A mission counts as won when it is in the completed-missions list, regardless of
                // how the latest run ended.
                bool isMissionWon = rules.gameState.PlayerData.CompletedMissions_02.Find(m => { return m.Id == lastPlayedMissionID; }) != null;
                // Reads the result saved by FinishMission. With no saved value, PlayerPrefs
                // returns 0, which is cast as is.
                ObjectiveResult result = (ObjectiveResult)PlayerPrefs.GetInt("LastMissionObjectiveResult");

                foreach (OneTimeOfferRef oneTimeOffer in lastPlayedMissionRef.one_time_offer_refs)
                {
                    if(!Env.offers.ShouldShowOneTimeOfferPopup(oneTimeOffer.id))
                        continue;

                    // Monetization matches when the offer accepts Any, or when its Yes/No setting
                    // agrees with whether at least one IAP was purchased.
                    bool isMonetizationRight = false;
                    isMonetizationRight |= oneTimeOffer.HasMonetized == MonetizationType.Any;
                    isMonetizationRight |= hasMonetized && oneTimeOffer.HasMonetized == MonetizationType.Yes;
                    isMonetizationRight |= !hasMonetized && oneTimeOffer.HasMonetized == MonetizationType.No;

                    if (!isMonetizationRight)
                        continue;

                    // A result type of Any, or Win/LoseAny matching the won flag, accepts the
                    // offer directly.
                    bool isCorrectMissionResultType = false;
                    isCorrectMissionResultType |= oneTimeOffer.MissionResultTypes.Contains(MissionResultType.Any);
                    isCorrectMissionResultType |= isMissionWon && oneTimeOffer.MissionResultTypes.Contains(MissionResultType.Win);
                    isCorrectMissionResultType |= !isMissionWon && oneTimeOffer.MissionResultTypes.Contains(MissionResultType.LoseAny);

                    // Failing that, the specific loss reason from the saved objective result is
                    // tried. Forfeit and death map to their own types, and bomb explosion and
                    // timer expiry both map to LoseTime. Any other result leaves the offer
                    // rejected.
                    if (!isCorrectMissionResultType)
                    {
                        switch (result)
                        {
                            case ObjectiveResult.Forfeit:
                                isCorrectMissionResultType = oneTimeOffer.MissionResultTypes.Contains(MissionResultType.LoseForfeit);
                                break;
                            case ObjectiveResult.PlayerDied:
                                isCorrectMissionResultType = oneTimeOffer.MissionResultTypes.Contains(MissionResultType.LoseDeath);
                                break;
                            case ObjectiveResult.BombExploded:
                            case ObjectiveResult.TimerExpired:
                                isCorrectMissionResultType = oneTimeOffer.MissionResultTypes.Contains(MissionResultType.LoseTime);
                                break;
                        }
                    }

                    if (!isCorrectMissionResultType)
                        continue;

                    // Ownership filters require: at least one owns_guns_some weapon owned, all
                    // owns_guns_all owned, at least one not_owns_guns_some not owned, and none of
                    // not_owns_guns_all owned. Null lists pass.
                    if (!CheckWeaponsOwnershipSome(true, oneTimeOffer.Get_owns_guns_some()))
                        continue;

                    if (!CheckWeaponsOwnershipAll(true, oneTimeOffer.Get_owns_guns_all()))
                        continue;

                    if (!CheckWeaponsOwnershipSome(false, oneTimeOffer.Get_not_owns_guns_some()))
                        continue;

                    if (!CheckWeaponsOwnershipAll(false, oneTimeOffer.Get_not_owns_guns_all()))
                        continue;

                    StoreItemRef storeItem = reference.Get<StoreItemRef>(oneTimeOffer.Get_store_item_id());

                    // Only items that rules still allow to be added open a dialog. Packs get the
                    // pack dialog; other items get the item dialog, which is told whether the
                    // mission was a trial.
                    if (storeItem != null && rules.CanBeAdded(storeItem.Get_item_id()))
                    {
                        Env.kontagent.ECO__ITEM_RECOMMENDED(storeItem);

                        if (storeItem is ItemPackRef)
                        {
                            OneTimeOfferDialogPack.Create(oneTimeOffer);
                        }
                        else
                        {
                            OneTimeOfferDialogItem.Create(oneTimeOffer, lastPlayedMissionRef.mission_type == MissionType.trial);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when every listed weapon's ownership equals owns; a null or empty list gives true.
        /// Example: owns=false with [a, b] and a owned returns false.
        /// </summary>
        bool CheckWeaponsOwnershipAll(bool owns, List<string> ids)
        {
            if (ids == null) return true;
            foreach (string id in ids)
            {
                if (rules.gameState.Inventory.HasWeapon(id) != owns) return false;
            }
            return true;
        }

        /// <summary>
        /// True when at least one listed weapon's ownership equals owns. A null or empty list gives
        /// true, so an unset filter never blocks.
        /// </summary>
        bool CheckWeaponsOwnershipSome(bool owns, List<string> ids)
        {
            if (ids == null || ids.Count == 0) return true;

            foreach (string id in ids)
            {
                if (rules.gameState.Inventory.HasWeapon(id) == owns) return true;
            }
            return false;
        }

        /// <summary>
        /// Creates the first story dialog configured for this mission and placement. If none is
        /// configured it shows nothing and returns null.
        /// </summary>
        public StoryDialog TryToShowStoryDialog(string missionId, StoryDialogRef.Placement placement)
        {
            StoryDialogRef storyDialogRef = reference.GetAll<StoryDialogRef>().Find(s => s.mission == missionId && s.placement == placement);

            return storyDialogRef != null ? StoryDialog.Create(storyDialogRef) : null;
        }

        /// <summary>
        /// Shows the CVA offer saved by FinishMission or FinishDuel when a video is available, then
        /// clears the saved id whatever happened, so each stored offer gets a single attempt.
        /// </summary>
        public void TryToShowCVAOffer()
        {
            string offerID = PlayerPrefs.GetString( CVA_OFFER_ID );

            try
            {
                if( !string.IsNullOrEmpty( offerID ) )
                {
                    ADebug.Log( "DDD: Play.TryToShowCVAOffer -> " + offerID );
                    var cvaOffer = reference.Find<CVAOfferRef>( offerID );

                    if( cvaOffer != null && AAds_Wrapper.Instance.IsCVAVideoAvailable() )
                    {
                        CVAOfferDialog.Create( cvaOffer, CVAOfferDialog.DialogType.WATCH );
                        // The watchdog period is measured in server time (UTC), as the watchdog checks it.
                        DateTime watchdogStartTime = Env.serverTime.UtcNow;
                        // The watchdog entry expires periodInHours after now. For example, a
                        // 24-hour offer shown at 10:00 UTC expires at 10:00 UTC the next day.
                        Env.play.rules.AddWatchdogItem( cvaOffer.id, watchdogStartTime.AddHours(cvaOffer.periodInHours ) );
                    }
                    else
                    {
                        ADebug.LogError( "DDD: CVA offer not found." );
                    }
                }
            }
            catch( Exception e )
            {
                // The exception is logged and swallowed, so the id is still cleared below.
                ADebug.LogError( "DDD: Play.TryToShowCVAOffer -> " + e );
            }

            PlayerPrefs.SetString( CVA_OFFER_ID, string.Empty );
        }
        #endregion

        #region buying
        /// <summary>
        /// Shortcut that never offers currency conversion and drops the conversion flag from the
        /// callback.
        /// </summary>
        public void TryToBuy(StoreItemRef item, CountableItem.Type currency, int price, Action<StoreItemRef, CountableItem.Type, int> buy)
        {
            TryToBuy(item, currency, price, false, (i, c, p, b) => { buy(i, c, p); });
        }

        /// <summary>
        /// Adds conversion support but no failure callback, and the insufficiency dialog is not in
        /// opponent-search mode.
        /// </summary>
        public void TryToBuy(StoreItemRef item, CountableItem.Type currency, int price, bool askForConversion, Action<StoreItemRef, CountableItem.Type, int, bool> buy)
        {
            TryToBuy(item, currency, price, askForConversion, buy, null, false);
        }

        /// <summary>
        /// With enough currency, buy runs with withConversion=false. Otherwise, when asked and
        /// rules allow converting the shortfall to HC, a conversion dialog decides: OK runs buy
        /// with true, and cancel runs onFail and broadcasts MessageBuyOperationFailed. If
        /// conversion is not possible, onFail and the failure message fire and the insufficiency
        /// screen opens.
        /// </summary>
        public void TryToBuy(StoreItemRef item, CountableItem.Type currency, int price, bool askForConversion, Action<StoreItemRef, CountableItem.Type, int, bool> buy, Action onFail, bool findingOpponent)
        {
            if (rules.HasEnoughCurrency(currency, price))
            {
                LangUtils.InvokeEvent(buy, item, currency, price, false);
            }
            else
            {
                // Only the shortfall is priced in HC. If rules report 180 missing, those 180 units
                // are what the dialog converts and shows the HC price for.
                int lackOfCurrency = rules.GetLackOfCurrency(currency, price);
                if (askForConversion && rules.IsConversionToHCAvailable(currency, lackOfCurrency))
                {
                    int hcPrice = rules.GetConvertedHCPrice(currency, lackOfCurrency);
                    ShowCurrencyConvertDialog(currency, lackOfCurrency, hcPrice, delegate(bool ok)
                    {
                        if (ok)
                        {
                            LangUtils.InvokeEvent(buy, item, currency, price, true);
                        }
                        else
                        {
                            LangUtils.InvokeEvent(onFail);
                            GameMessenger.Get<MessageBuyOperationFailed>().Send();
                        }
                    });
                }
                else
                {
                    LangUtils.InvokeEvent(onFail);
                    GameMessenger.Get<MessageBuyOperationFailed>().Send();
                    ShowInsufficiencyOf(currency, findingOpponent);
                }
            }
        }

        /// <summary>
        /// A TC shortage opens the not-enough-TC dialog, told whether an opponent search caused it.
        /// Other currencies open the bank, and an HC shortage also reports insufficient funds to
        /// Env.playhaven.
        /// </summary>
        public void ShowInsufficiencyOf(CountableItem.Type currency, bool findingOpponent = false)
        {
            if (currency == CountableItem.Type.tc)
            {
                NotEnoughTCDialog.Create (findingOpponent);
            }
            else
            {
                TopBoard.OpenBank();
                if(currency == CountableItem.Type.hc)
                {
                    Env.playhaven.InsufficientFundsHC ();
                }
            }
        }

        public void ShowCurrencyConvertDialog(CountableItem.Type currency, int count, int hcPrice, Action<bool> onClose)
        {
            CurrencyConversionDialog.Create(currency, count, hcPrice, onClose);
        }

        #region common strings
        /// <summary>
        /// Display name resolved from the store item's localization id.
        /// </summary>
        public string GetLocalizedName(StoreItemRef item)
        {
            return Strings.GetString(item.Get_lid());
        }

        /// <summary>
        /// Resource path made by appending the enum value's name to a fixed folder.
        /// </summary>
        public string GetWeaponTypeIconPath(WeaponType type)
        {
            return "GUI/Menu/Prefabs/WeaponTypeIcons/" + type;
        }

        /// <summary>
        /// First store item whose item id is this entity, or null if none.
        /// </summary>
        public StoreItemRef GetStoreItemFor(EntityRef entityRef)
        {
            return reference.GetAll<StoreItemRef>().Find((i) => { return i.Get_item_id() == entityRef.id; });
        }

        /// <summary>
        /// Localization id of the weapon type entry whose weapon_type matches.
        /// </summary>
        public string GetWeaponTypeLid(WeaponType type)
        {
            List<PlayerWeaponTypeRef> types = reference.GetAll<PlayerWeaponTypeRef>();
            PlayerWeaponTypeRef weaponTypeRef = types.Find((PlayerWeaponTypeRef typeRef) => { return typeRef.weapon_type == type; });
            return weaponTypeRef.lid;
        }

        #endregion

        #region armors
        /// <summary>
        /// Durability minus suffered damage rounded down. For example, durability 10 with 3.7
        /// damage leaves 7 hits. Armor with no inventory data keeps its full durability.
        /// </summary>
        public int GetArmorRemainingHits(ArmorRef armorRef)
        {
            int remainingHits = armorRef.durability;
            ArmorData armorData = rules.gameState.Inventory.GetArmor(armorRef.id);
            if(armorData != null)
            {
                remainingHits -= Mathf.FloorToInt(armorData.SufferedDamage);
            }
            return remainingHits;
        }
        #endregion

        #region power character
        /// <summary>
        /// Experience threshold stored for a level, or 0 when the level has no entry.
        /// GetLevelProgress treats that 0 as the level cap.
        /// </summary>
        public int GetLevelExp(int level)
        {
            PlayerLevelRef levelRef = PlayRules.GetPlayerLevelRef(reference, level);
            if(levelRef == null){return 0;}
            return levelRef.level_experience;
        }

        /// <summary>
        /// Fraction of the way from the current level's threshold to the next one. Example:
        /// thresholds 100 and 200 with 150 exp give 0.5. When the next level has no entry, the
        /// result is 1.
        /// </summary>
        public float GetLevelProgress()
        {
            int exp = rules.GetPlayerExp();
            int level = rules.GetPlayerLevel();
            int prevLevelExp = GetLevelExp(level);
            int nextLevelExp = GetLevelExp(level + 1);

            if(nextLevelExp == 0)
            {
                return 1;
            }

            return ((float)(exp - prevLevelExp)) / ((float)(nextLevelExp - prevLevelExp)); 
       }

        #endregion

        #region comparators
        /// <summary>
        /// Ascending comparison by store order, usable with List.Sort.
        /// </summary>
        public int CompareItemsByOrder(StoreItemRef item1, StoreItemRef item2)
        {
            return item1.Get_order().CompareTo(item2.Get_order());
        }

        /// <summary>
        /// Orders IAPs by the store order of the store items they point to.
        /// </summary>
        public int CompareIAPsByItemOrder(IAPRef iap1, IAPRef iap2)
        {
            StoreItemRef storeItemRef1 = Env.play.reference.Get<StoreItemRef>(iap1.Get_store_item_id());
            StoreItemRef storeItemRef2 = Env.play.reference.Get<StoreItemRef>(iap2.Get_store_item_id());
            return CompareItemsByOrder(storeItemRef1, storeItemRef2);
        }
        #endregion
        #endregion

        #region commands

        /// <summary>
        /// Charges currency and adds the armor locally at once, then sends buyArmor with an empty
        /// callback, so local state does not wait for the response. BuyWeapon, BuyBaseUnitSet and
        /// BuyItemPack follow the same pattern.
        /// </summary>
        public void BuyArmor(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
        {
            rules.ConsumeCurrency(item, currency, price, withConversion);
            rules.AddBoughtArmor(item);
            Env.cgs.SendCmd_buyArmor(new Cmd_buyArmor.Request.Parameters
                {
                    itemId = item.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, (Cmd_buyArmor.Response s) =>
                {
                }
                );
        }

        public void BuyWeapon(StoreItemRef store, CountableItem.Type currency, int price, bool withConversion)
        {
            rules.ConsumeCurrency(store, currency, price, withConversion);
            rules.AddBoughtWeapon(store);
            Env.cgs.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters
                {
                    itemId = store.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, (Cmd_buyWeapon.Response s) =>
                {
                }
                );
        }

        /// <summary>
        /// Builds a descriptor of the base from the inventory's room set and equipped unit set,
        /// plus the upgrade refs resolved against that unit set.
        /// </summary>
        public BaseDescriptor GetEquippedBaseDescriptor()
        {
            string roomSetId = rules.gameState.Inventory.GetBaseRoomSet();
            string unitSetId = rules.gameState.Inventory.GetEquippedBaseUnitSet();
            List<string> upgradeIds = rules.gameState.Inventory.GetBaseUpgrades();
            List<BaseUpgradeRef> upgradeRefs = InventoryUtils.GetUpgradesRef<BaseUpgradeRef> (reference,upgradeIds, unitSetId);
            return new BaseDescriptor(roomSetId, unitSetId, upgradeRefs);
        }

        public void BuyBaseUnitSet(StoreItemRef store, CountableItem.Type currency, int price, bool withConversion)
        {
            rules.ConsumeCurrency(store, currency, price, withConversion);
            rules.AddBoughtBaseUnitSet(store);
            Env.cgs.SendCmd_buyBaseUnitSet(new Cmd_buyBaseUnitSet.Request.Parameters
                {
                    itemId = store.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, (Cmd_buyBaseUnitSet.Response s) =>
                {
                }
                );
        }

        /// <summary>
        /// Also broadcasts the new count right after the local add, so listeners see it before the
        /// command returns.
        /// </summary>
        public void BuyCountable(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
        {
            string id = item.Get_item_id();

            rules.ConsumeCurrency(item, currency, price, withConversion);
            rules.AddBoughtCountable(item);;
            GameMessenger.Get<MessageCountableAmountChanged>().Send(id, rules.gameState.Inventory.GetCountableItemCount(id));

            Env.cgs.SendCmd_buyCountable(new Cmd_buyCountable.Request.Parameters
                {
                    itemId = item.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, (Cmd_buyCountable.Response s) =>
                {
                }
            );
        }

        /// <summary>
        /// Grants a store item through rules without charging currency, broadcasts the new count,
        /// and reports the grant with a buyCountable command. The price argument is replaced with
        /// the item's price_HC before sending, so the caller's value is never used.
        /// </summary>
        public void RewardItem(StoreItemRef item, CountableItem.Type currency, int price = 0, bool withConversion = false)
        {
            string id = item.Get_item_id();
            price = item.price_HC;
            rules.RewardItem(item);
            GameMessenger.Get<MessageCountableAmountChanged>().Send(id, rules.gameState.Inventory.GetCountableItemCount(id));
            Env.cgs.SendCmd_buyCountable(new Cmd_buyCountable.Request.Parameters
                {
                    itemId = item.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, (Cmd_buyCountable.Response s) =>
                {
                }
            );
        }

        /// <summary>
        /// Buys a timed weapon upgrade. Analytics start a new timer when nothing is pending and the
        /// item can still be added, or log a speed-up when a watchdog entry already exists.
        /// Currency is charged locally before the queue flush, but the upgrade is applied in rules
        /// only after the response.
        /// </summary>
        public void BuyWeaponUpgrade(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action finishBuyProcedure)
        {
            DialogWait.ShowModal();

            WatchdogItem pendingItem = Env.watchdog.GetItem(item.id);

            if (pendingItem == null && rules.CanBeAdded(item.Get_item_id()))
            {
                Calculator.BeginUpgradeWithTimer(true);
            }

            if (pendingItem != null)
            {
                Calculator.SetSpeedUpgrade(item);
            }

            rules.ConsumeCurrency(item, currency, price, withConversion);

            // The command is sent only after the netflow queue has flushed.
            Env.netflow.FlushOperationsQueue(() =>
                {
                    Env.cgs.SendCmd_buyWeaponUpgrade(new Cmd_buyWeaponUpgrade.Request.Parameters
                        {
                            itemId = item.id,
                            currencyType = currency,
                            currencyAmount = price,
                            withConversion = withConversion
                        }, delegate(Cmd_buyWeaponUpgrade.Response s)
                    {
                        DialogWait.HideModal();
                        // An upgrade with no timer, or one paid in HC, completes immediately, so
                        // its analytics timer ends now.
                        if(item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
                        {
                            Calculator.EndUpgradeWithTimer(true, true);
                        }
                        
                        rules.BuyWeaponUpgrade(item, currency, Env.serverTime.UtcNow);

                        // A timed upgrade paid in another currency is remembered in PlayerPrefs
                        // until it completes. Otherwise the remembered list is pruned of upgrades
                        // that are already owned.
                        if(item.Get_timer() > 0 && currency != CountableItem.Type.hc)
                        {
                            AddUpgradeWithTimer(item.id);
                        }
                        else
                        {
                            UpdateUpgradesStartedWithTimer();
                        }

                        Env.kontagent.ECO__ITEM_SOURCE(item);

                        if(finishBuyProcedure != null)
                        {
                            finishBuyProcedure();
                        }

                        // The auto resolver is re-enabled last, after the caller's completion
                        // callback.
                        Env.netflow.EnableAutoResolver();
                    });
                });
        }

        public void BuyItemPack (ItemPackRef itemPack, CountableItem.Type currency, int price, bool withConversion)
        {
            rules.ConsumeCurrency (itemPack,  currency, price, withConversion);
            rules.AddBoughtItemPack (itemPack);

            Env.cgs.SendCmd_buyItemPack (new Cmd_buyItemPack.Request.Parameters {
                itemId = itemPack.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, (Cmd_buyItemPack.Response s) => {
                }
            );
        }

        /// <summary>
        /// Runs when a timed item's watchdog ends. Analytics close the weapon or base upgrade
        /// timer, weapon upgrades are announced, rules finish the item, and base upgrades then
        /// refresh the supply collector's base descriptor.
        /// </summary>
        public void FinishWatchdogForItem(WatchdogItem item)
        {
            bool isBaseUpgrade = false;
            StoreItemRef storeItemRef = reference.Find<StoreItemRef>(item.Id);
            if (storeItemRef != null)
            {
                bool isHC = Env.realTime.SinceStartup > storeItemRef.Get_timer();
                UpgradeRef upgradeRef = reference.Find<UpgradeRef>(storeItemRef.Get_item_id());
                if (upgradeRef != null && upgradeRef is BaseUpgradeRef)
                {
                    Calculator.EndUpgradeWithTimer(false, isHC);
                    isBaseUpgrade = true;
                }
                else if (upgradeRef != null && upgradeRef is WeaponUpgradeRef)
                {
                    Calculator.EndUpgradeWithTimer(true, isHC);
                    GameMessenger.Get<MessageWeaponUpgradeBought>().Send(upgradeRef as WeaponUpgradeRef);
                }
            }
            // rules finish the item before the descriptor refresh, so the refresh can see the
            // finished base upgrade.
            rules.FinishWatchdogForItem(item);
            if (isBaseUpgrade)
            {
                Env.supplyCollector.UpdateBaseDescriptor();
            }
        }

        /// <summary>
        /// Equips locally and sends equipItem with an empty callback.
        /// </summary>
        public void EquipItem(string item_id)
        {
            rules.EquipItem(item_id);
            Env.cgs.SendCmd_equipItem(new Cmd_equipItem.Request.Parameters
                {
                    itemId = item_id
                }, (Cmd_equipItem.Response s) =>
                {
                }
                );
        }

        /// <summary>
        /// True from the start of CollectSupply until its response arrives.
        /// </summary>
        public bool collectingSupplyInProcess { get; private set; }

        /// <summary>
        /// Flushes queued operations, pauses the supply collector and sends collectSupply. On
        /// response it applies the returned supply count and collection time to rules before
        /// calling the collector's Collect and passing the count to onCollect.
        /// </summary>
        public void CollectSupply(Action<int> onCollect)
        {
            DialogWait.ShowModal();
            collectingSupplyInProcess = true;

            Env.netflow.FlushOperationsQueue(() =>
                {
                    Env.supplyCollector.PauseServiceOnWaitingCollect();

                    Env.cgs.SendCmd_collectSupply(new Cmd_collectSupply.Request.Parameters(),
                        (Cmd_collectSupply.Response s) =>
                        {
                            collectingSupplyInProcess = false;
                            DialogWait.HideModal();
                            GlobalLogger.Warn("Start Collect Supply. Now = " + Env.serverTime.UtcNow + " last time of collect = " + Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply +" last SupplyCount = "+ Env.play.rules.gameState.PlayerData.SupplyCount + " supply count from responce = "+ s.supplyCount);
                            rules.CollectSupply(s.supplyCount);
                            rules.gameState.PlayerData.LastTimeOfCollectSupply = s.lastTimeOfCollectSupply;
                            GlobalLogger.Warn("End Collect Supply. Now = " + Env.serverTime.UtcNow + " last time of collect = " + Env.play.rules.gameState.PlayerData.LastTimeOfCollectSupply + " last SupplyCount = " + Env.play.rules.gameState.PlayerData.SupplyCount);
                            
                            Env.supplyCollector.Collect();
                            Env.netflow.EnableAutoResolver();

                            LangUtils.InvokeEvent(onCollect, s.supplyCount);
                        }
                    );
                });
        }

        /// <summary>
        /// Same flow as BuyWeaponUpgrade but for base upgrades, with the analytics timer flagged as
        /// non-weapon.
        /// </summary>
        public void BuyBaseUpgrade(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action finishBuyProcedure)
        {
            DialogWait.ShowModal();

            WatchdogItem pendingItem = Env.watchdog.GetItem(item.id);

            if (pendingItem == null && rules.CanBeAdded(item.Get_item_id()))
            {
                Calculator.BeginUpgradeWithTimer(false);
            }

            if (pendingItem != null)
            {
                Calculator.SetSpeedUpgrade(item);
            }

            rules.ConsumeCurrency(item, currency, price, withConversion);

            Env.netflow.FlushOperationsQueue(() =>
                {
                    Env.cgs.SendCmd_buyBaseUpgrade(new Cmd_buyBaseUpgrade.Request.Parameters
                        {
                            itemId = item.id,
                            currencyType = currency,
                            currencyAmount = price,
                            withConversion = withConversion
                        }, delegate(Cmd_buyBaseUpgrade.Response s)
                        {
                            DialogWait.HideModal();
                            if(item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
                            {
                                Calculator.EndUpgradeWithTimer(false, true);
                            }

                            rules.BuyBaseUpgrade(item, currency, Env.serverTime.UtcNow);

                            if(item.Get_timer() > 0 && currency != CountableItem.Type.hc)
                            {
                                AddUpgradeWithTimer(item.id);
                            }
                            else
                            {
                                UpdateUpgradesStartedWithTimer();
                            }

                            Env.kontagent.ECO__ITEM_SOURCE(item);

                            if(finishBuyProcedure != null)
                            {
                                finishBuyProcedure();
                            }

                            Env.netflow.EnableAutoResolver();
                        });
                });
        }

        /// <summary>
        /// Unlike the other buys, currency is charged and the shield equipped in rules only after
        /// the response arrives.
        /// </summary>
        public void BuyAndEquipShield(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion)
        {
            Env.cgs.SendCmd_buyAndEquipShield(new Cmd_buyAndEquipShield.Request.Parameters
                {
                    itemId = item.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, delegate(Cmd_buyAndEquipShield.Response s)
                {
                    rules.ConsumeCurrency(item, currency, price, withConversion);
                    rules.EquipShield(item, Env.serverTime.UtcNow);
                }
            );
        }

        /// <summary>
        /// Charges currency locally, flushes the queue and sends the open command. Each dropped
        /// item comes back as its name paired with an action that grants it through rules, so
        /// nothing is granted until the caller invokes those actions. Analytics for the box and
        /// each drop are sent after onComplete.
        /// </summary>
        public void BuyAndOpenMysteryBox(StoreItemRef item, CountableItem.Type currency, int price, bool withConversion, Action<List<KeyValuePair<string, Action>>> onComplete)
        {
            DialogWait.ShowModal();
            rules.ConsumeCurrency(item, currency, price, withConversion);
            Env.kontagent.ECO__ITEM_SOURCE(item);

            Env.netflow.FlushOperationsQueue(() =>
                {
                    Env.cgs.SendCmd_buyAndOpenMysteryBox(new Cmd_buyAndOpenMysteryBox.Request.Parameters
                        {
                            itemId = item.id,
                            currencyType = currency,
                            currencyAmount = price,
                            withConversion = withConversion
                        }, delegate(Cmd_buyAndOpenMysteryBox.Response s)
                        {
                            DialogWait.HideModal();

                            var drops = new List<KeyValuePair<string, Action>>();

                            // rewardItem is declared inside the loop, so each action captures its
                            // own item.
                            foreach(var rewardName in s.droppedItems){
                                StoreItemRef rewardItem = reference.Get<StoreItemRef>(rewardName);
                                Action action = delegate {
                                    rules.GiveRewardForMysteryBox(rewardItem.id);
                                };
                                drops.Add(new KeyValuePair<string, Action>(rewardName, action));
                            }

                            LangUtils.InvokeEvent(onComplete, drops);

                            Env.netflow.EnableAutoResolver();

                            Env.kontagent.CUSTOM__MBOX_CONTENT(item.Get_item_id());
                            foreach (var droppedItem in s.droppedItems)
                            {
                                var rewardItem = reference.Get<StoreItemRef>(droppedItem);
                                Env.kontagent.CUSTOM__DROP_CONTENT(item.Get_item_id(), rewardItem.Get_item_id());
                                // Drops that rules can grant are logged as currency acquisitions
                                // when the entity is a CurrencyRef, and as item sources otherwise.
                                if (rewardItem != null && rules.CanBeGranted(rewardItem.Get_item_id()))
                                {
                                    EntityRef itemRef = reference.Get<EntityRef>(rewardItem.Get_item_id());
                                    if (itemRef is CurrencyRef)
                                    {
                                        Env.kontagent.ECO__CURRENCY_ACQUIRED(rewardItem.Get_amount(), CountableItem.fromString(itemRef.id), CurrencySource.GAME);
                                    }
                                    else
                                    {
                                        Env.kontagent.ECO__ITEM_SOURCE(rewardItem);
                                    }
                                }
                            }
                        }
                    );
                });
        }

        /// <summary>
        /// Clears the brag data set by ProcessFinishDuel before sending the brag mail.
        /// </summary>
        public void SendDefenseBragMail(string text)
        {
            rules.ResetBragData();
            Env.cgs.SendCmd_sendDefenseBragMail(new Cmd_sendDefenseBragMail.Request.Parameters
                {
                    text = text
                }, (Cmd_sendDefenseBragMail.Response s) =>
                {
                }
                );
        }

        /// <summary>
        /// Energy is full only when the current value exactly equals the maximum.
        /// </summary>
        public bool IsEnergyFull()
        {
            return rules.GetEnergy() == rules.GetMaxEnergy();
        }

        public bool IsMissionShown(string id)
        {
            return IsMissionShown(id, rules.gameState.PlayerData.CompletedMissions_02);
        }

        /// <summary>
        /// A mission is shown when it is not locked and is either not yet completed or the current
        /// mission in its set.
        /// </summary>
        public bool IsMissionShown(string id, List<CompletedMissionData> completedMissions)
        {
            return !rules.IsMissionLocked(id, completedMissions) && (!rules.IsMissionCompleted(id, completedMissions)
                                                                     || rules.IsMissionCurrentMissionInSet(id, completedMissions));
        }

        /// <summary>
        /// A chapter is completed when its boss mission is completed. A chapter without a boss
        /// mission counts as not completed.
        /// </summary>
        public bool IsChapterCompleted(ChapterRef chapter)
        {
            MissionRef boss = reference.GetAll<MissionRef>().Find((m) => {return m.chapter_ref == chapter && m.mission_type == MissionType.boss;});

            return boss != null ? rules.IsMissionCompleted(boss.id) : false;
        }

        /// <summary>
        /// The boss counts as found once its mission would be shown.
        /// </summary>
        public bool IsChapterBossFound(ChapterRef chapter)
        {
            MissionRef boss = reference.GetAll<MissionRef>().Find((m) => {return m.chapter_ref == chapter && m.mission_type == MissionType.boss;});

            return boss != null ? IsMissionShown(boss.id) : false;
        }

        /// <summary>
        /// Reset time is the recorded completion time plus reset_timer seconds; for example, 3600
        /// gives one hour later. DateTime.MinValue means there is no repeatable completion record
        /// or no reset timer.
        /// </summary>
        public DateTime GetTimeWhenMissionResets(MissionRef mission)
        {
            var missionData = rules.gameState.PlayerData.CompletedMissions_02
                .Find (d => d.Id == mission.id && d is CompletedRepeatableMissionData) as CompletedRepeatableMissionData;

            if (missionData != null && mission.reset_timer > 0)
            {
                return missionData.CompletionTime + new TimeSpan(0, 0, mission.reset_timer);
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Refills locally, broadcasts the new energy and then sends the command; all=true requests
        /// a full refill.
        /// </summary>
        public void RefillEnergyForHC(bool all)
        {
            rules.RefillEnergyForHC(all);
            GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
            Env.cgs.SendCmd_refillEnergyForHC(new Cmd_refillEnergyForHC.Request.Parameters
                {
                    full = all
                }, (Cmd_refillEnergyForHC.Response s) =>
                {
                }
                );
        }

        /// <summary>
        /// The price comes from rules for the chosen currency rather than from the caller. It is
        /// charged locally before the set is unlocked, and the same price is sent with the command.
        /// </summary>
        public void UnlockRepeatableMissionsSet(string storeItemId, CountableItem.Type currency, bool withConversion)
        {
            var storeItemRef = reference.Get<StoreItemRef>(storeItemId);
            var missionsSetRef = reference.Get<MissionsSetRef>(storeItemRef.item_id);

            int price = rules.GetPrice(storeItemRef, currency);

            rules.ConsumeCurrency(storeItemRef, currency, price, withConversion);
            Env.kontagent.ECO__ITEM_SOURCE(storeItemRef);

            rules.UnlockRepeatableMissionsSet(missionsSetRef.id);
            Env.cgs.SendCmd_unlockRepeatableMissionsSet(new Cmd_unlockRepeatableMissionsSet.Request.Parameters
                {
                    id = storeItemRef.id,
                    price = price,
                    currencyType = currency,
                    withConversion = withConversion
                }, (Cmd_unlockRepeatableMissionsSet.Response s) =>
                {
                }
                );
        }

        /// <summary>
        /// Consumes the item locally and broadcasts both its new count and the new energy before
        /// sending the command.
        /// </summary>
        public void ConsumeEnergyItem(CountableItem.Type itemType)
        {
            rules.ConsumeEnergyItem(itemType);
            GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(itemType), rules.gameState.Inventory.GetCountableItemCount(CountableItem.id(itemType)));
            GameMessenger.Get<MessageEnergyChanged>().Send(rules.gameState.PlayerData.EnergyBars);
            Env.cgs.SendCmd_consumeEnergyItem(new Cmd_consumeEnergyItem.Request.Parameters
                {
                    type = itemType
                }, (Cmd_consumeEnergyItem.Response s) =>
                {
                }
                );
        }

        /// <summary>
        /// Applies the active leaderboards and sync time to rules before handing the list to
        /// onComplete.
        /// </summary>
        public void SyncLeaderboards(Action<List<LeaderboardInfo>> onComplete)
        {
            Env.cgs.SendCmd_leaderboardsSync(new Cmd_leaderboardsSync.Request.Parameters(), response =>
                {
                    rules.UpdateLeaderboardsParams(response.activeLeaderboards, response.lastLeaderboardSync);
                    LangUtils.InvokeEvent(onComplete, response.activeLeaderboards);
                });
        }

        /// <summary>
        /// First active leaderboard whose first underscore-separated token is "TopScoreVP", as in
        /// "TopScoreVP_x". Returns an empty string when none matches.
        /// </summary>
        public string GetLeaderboardName()
        {
            List<string> leaderboards = rules.gameState.PlayerData.ActiveLeaderboards;
            foreach (var leaderboard in leaderboards)
            {
                string[] tags = leaderboard.Split('_');
                if(tags[0] == "TopScoreVP")
                {
                    return leaderboard;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Sets the tutorial step in rules, then syncs mail and leaderboards with a no-op callback.
        /// </summary>
        public void SetTutorialStep (TutorialData.Step tutorialStep)
        {
            PlayTutorial.SetStep (rules, tutorialStep);
            Env.SyncMailLeaderboards (()=>{});
        }

        public void ProcessAchievement(AchievementRef.Type achievementType, string achievementData)
        {
            rules.ProcessAchievement(achievementType, achievementData);
            Env.cgs.SendCmd_processAchievement(new Cmd_processAchievement.Request.Parameters
                {
                    type = achievementType,
                    data = achievementData
                }, (Cmd_processAchievement.Response s) =>
                {
                }
                );
        }

        public void ResetAchievements()
        {
            rules.ResetAchievements();
            Env.cgs.SendCmd_resetAchievements(new Cmd_resetAchievements.Request.Parameters(), (Cmd_resetAchievements.Response s) =>
                {
                });
        }

        /// <summary>
        /// Applies audio and sensitivity at once, stores the settings in rules and sends them with
        /// an empty callback.
        /// </summary>
        public void SetGameSettings(GameSettingsData data)
        {
            ApplyGameSettings(data);
            rules.SetGameSettings(data.MusicEnabled, data.SoundsEnabled, data.SensivityLevel, data.NotificationsEnabled);
            Env.cgs.SendCmd_setGameSettings(new Cmd_setGameSettings.Request.Parameters
                {
                    musicEnabled = data.MusicEnabled,
                    soundsEnabled = data.SoundsEnabled,
                    sensivityLevel = data.SensivityLevel,
                    notificationsEnabled = data.NotificationsEnabled
                }, (Cmd_setGameSettings.Response s) =>
                {
                }
                );
        }

        public void OnRatedOrDeniedButtonPressed()
        {
            rules.OnRatedOrDeniedButtonPressed();

            Env.cgs.SendCmd_ratedOrDeniedButtonPressed(new Cmd_ratedOrDeniedButtonPressed.Request.Parameters(),
                (Cmd_ratedOrDeniedButtonPressed.Response s) =>
                {
                }
            );
        }

        /// <summary>
        /// The nickname is sent as Base64 of its UTF-8 bytes, so "Al" becomes "QWw=". The local
        /// nickname changes only when the result is Ok, but onResponse receives every response.
        /// </summary>
        public void ChangeNickname(string nickname, Action<Cmd_changeNickname.Response> onResponse)
        {
            Env.cgs.SendCmd_changeNickname(new Cmd_changeNickname.Request.Parameters
                {
                    nickname = Convert.ToBase64String(Encoding.UTF8.GetBytes(nickname))
                }, response =>
                {
                    if (response.result == Cmd_changeNickname.Response.Result.Ok)
                    {
                        rules.ChangeNickname(nickname);
                    }

                    LangUtils.InvokeEvent(onResponse, response);
                }
            );
        }

        /// <summary>
        /// Requests a partner currency check. Its callback only updates server time.
        /// </summary>
        public void CheckPartnerCurrency()
        {
            Env.cgs.SendCmd_checkPartnerCurrency(
                new Cmd_checkPartnerCurrency.Request.Parameters(), 
                response => {
                    Env.serverTime.UpdateServerTime(response.serverTime);
                }, this, true);
        }

        /// <summary>
        /// Credits HC from unread partner currency mails and logs conversions for mails not yet
        /// registered in analytics. Example: an unread mail worth 10 and a read, unregistered one
        /// worth 5 credit 10 and log 15. The unread ids are then marked read, and a dialog shows
        /// the credited amount even when it is 0.
        /// </summary>
        public void AddPartnerCurrencyFrom(IEnumerable<MailMessage> messages )
        {
            int currencyToAdd = 0;
            var unreadedMailsIds = new List<string>();

            int forKontagentPurpose = 0;
            foreach(var mail in messages)
                {
                    var body = JSONCodec.Decode<CurrencyNotifyBody>( mail.body );

                    if( !mail.isRead )
                    {
                        unreadedMailsIds.Add( mail.id );
                        currencyToAdd += body.gainHc;
                    }

                    if (!Calculator.IsKontagentAlreadyRegisterMail(mail.id)) // these mails haven't readed before
                    {
                        forKontagentPurpose += body.gainHc;
                        Calculator.RegisterMail(mail.id);
                    }
                }
                // Conversion analytics are sent once for the whole batch, even when the total is
                // 0.
                Env.kontagent.AD__AD_CONVERSION(forKontagentPurpose);
            

            rules.AddCurrency( currencyToAdd, CountableItem.Type.hc, CurrencySource.VIDEOADS, false );

            Env.mail.MarkMailAsReadCGS( unreadedMailsIds );

            HardCurrencyDialog.Create( currencyToAdd, () =>
            {
            } );
        }

        /// <summary>
        /// If a CVA wait dialog is open, the messages are handed to it and nothing is marked read
        /// here. Otherwise each mail's offers open reward dialogs, analytics fire only for mails
        /// not registered before, and rewards are granted only for unread mails, which are then
        /// marked read.
        /// </summary>
        public void AddRewardFrom(IEnumerable<MailMessage> messages )
        {
            var dlg = CVAOfferDialog.GetActiveWaitDialog();
            if (dlg != null)
            {
                dlg.AddMessagesForCheck(messages);
                return;
            }

            var unreadedMailsIds = new List<string>();

            foreach (var m in messages)
            {
                if (!m.isRead)
                {
                    unreadedMailsIds.Add(m.id);
                }

                var body = JSONCodec.Decode<CVAOfferNotifyBody>(m.body);

                var alreadyRegisterMail = Calculator.IsKontagentAlreadyRegisterMail(m.id);
                if (!alreadyRegisterMail) // these mails haven't readed before
                {
                    Calculator.RegisterMail(m.id);
                }

                for (int i=0;i<body.offersIds.Count;i++)
                {
                    var offer = reference.Find<CVAOfferRef>(body.offersIds[i]);

                    if( offer != null )
                    {
                        CVAOfferDialog.Create(offer, CVAOfferDialog.DialogType.REWARD);
                    }

                    if (!alreadyRegisterMail)
                    {
                        Env.kontagent.AD__AD_CONVERSION(offer);
                    }

                    if (!m.isRead)
                    {
                        rules.GetCVAOfferReward(body.offersIds[i], Env.serverTime.UtcNow);
                    }
                }
            }


            Env.mail.MarkMailAsReadCGS( unreadedMailsIds );
        }

        /// <summary>
        /// Marks the mail read first. Only in that callback is the event result applied for the
        /// rank, the player restarted and re-initialised from the updated state, and the rank
        /// reward dialog opened.
        /// </summary>
        public void PVPEventFinished(PVPEventFinishedBody body, string mailID)
        {
            string eventId = body.leaderboard;

            var eventRef = reference.Find<PVPEventRef>(body.leaderboard);
            // Checks that the event named in the mail exists in the reference.
            Assertion.Check(eventRef != null);

            Env.mail.MarkMailAsReadCGS(mailID, () =>
            {
                long rank = body.leaderboardRank;
                var reward = rules.PVPEventFinished(rank, eventId, Env.serverTime.UtcNow);

                Env.player.Restart();
                Env.player.Init (reference, rules.gameState);

                PVPEventRewardDialog.CreateForRank(reward, rank);
            });
        }

        /// <summary>
        /// Mails for any event other than the player's current one are only marked read. For the
        /// current event, the score rewards rules return for the range AP-1 to AP are shown once
        /// the mail is marked read.
        /// </summary>
        public void PVPEventLostDuel (PVPEventLostDuelBody body, string mailID)
        {
            string eventName = body.eventName;

            // Ignore rewards for earlier events
            if (eventName != rules.gameState.PlayerData.CurrentEventName)
            {
                zenmetor.Telbeto.Telbeto.Instance.MarkMailAsRead (mailID, (s)=>{}, TelbetoMailTimeout);
                return;
            }

            var eventRef = reference.Find<PVPEventRef>(eventName);
            Assertion.Check(eventRef != null);

            Env.mail.MarkAsReadTelbeTo (mailID, () => {
                
                int AP = rules.gameState.AP;
                var rewards = rules.GetCurrentEventScoreReward (AP - 1, AP);
                foreach (PVPEventRewardRef r in rewards)
                {
                    PVPEventRewardDialog.CreateForScore (r);
                }
            });
        }

        /// <summary>
        /// Lazy filter of optional assets that have this tag and are available when enumerated.
        /// </summary>
        public IEnumerable<OptionalAssetRef> GetAvailableOptionalAssetsByTag(string tag)
        {
            return reference.GetAll<OptionalAssetRef> ().Where (a => {
                    return a.tag == tag && IsOptionalAssetAvailable(a);
                });
        }

        /// <summary>
        /// With asset bundles on and a pack id set, an asset is available only when its pack is
        /// UpToDate; otherwise it is always available.
        /// </summary>
        public bool IsOptionalAssetAvailable(OptionalAssetRef optionalAsset)
        {
            if (Env.props.UseAssetBundles && !string.IsNullOrEmpty (optionalAsset.pack_id)) {
                return Env.dlc.dlc.GetPackStatus (optionalAsset.pack_id) == AssetBundlePack.Status.UpToDate;
            }
            return true;
        }

        /// <summary>
        /// Picks a name that stays fixed for a given seed. For example, seed -7 with three names
        /// gives index 7 % 3 = 1.
        /// </summary>
        public string GetPVPWalledGardenBotName(PVPWalledGardenBotRef bot)
        {
            return bot.names[Mathf.Abs(PlayerUniqueSeed) % bot.names.Count];
        }

        /// <summary>
        /// Seed from the hash of the player id when online, or of the device identifier when
        /// offline.
        /// </summary>
        public static int PlayerUniqueSeed {
            get {
                return Env.props.Online
                    ? Telbeto.Instance.playerInfo.playerId.GetHashCode ()
                    : SystemInfo.deviceUniqueIdentifier.GetHashCode ();
            }
        }
        #endregion

        #region levelCommand
        /// <summary>
        /// PlayerPrefs key holding the comma-separated store item ids of timed upgrades still in
        /// progress.
        /// </summary>
        const string UPGRADE_STARTED_WITH_TIMER = "UPGRADE_STARTED_WITH_TIMER";

        /// <summary>
        /// Handles the finishMission response. It clears the wait dialog and the gameplay flag and
        /// sends analytics. Outside the tutorial it updates per-mission counters and promotion
        /// triggers. It then applies the result in rules and shows the result and level-up dialogs.
        /// </summary>
        private void OnFinishMissionCommandComplete(Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
        {
            DialogWait.HideModal();
            Env.flags.Reset( EnvFlags.GameplayRunning );

            if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
            {
                Env.kontagent.tutorial.TryProcessQueue();
            }
            MissionRef playedMission = reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID);

            // For walled-garden bot missions, a win sets the analytics opponent value to the
            // opponent rating minus one, and the VP reward is recorded before the mission-ended
            // event.
            if(playedMission is PVPWalledGardenBotRef)
            {
                if (response.win)
                {
                    Calculator.SetOpponentVP(Calculator.GetOpponentRating() - 1);
                }
                Calculator.SetPlayerPVP_VPReward(Env.play.rules.GetRewardsForCurrentMission(response.win).vp);
            }
            Env.kontagent.PROG__MISSION_ENDED(response.win, playedMission is PVPWalledGardenBotRef);
            // The PVP reward slot and PrototypeGame.Mission are cleared after the event.
            Calculator.SetPlayerPVPReward(null);
            PrototypeGame.Mission = null;

            if (Env.tutorial == null)
            {
                // Counters are incremented before the checks, so the first win of a mission reads
                // 1 and the third loss reads 3.
                UpdateMissionSessionStats(response.win);
                if (response.win)
                {
                    if (IsFirstWinMissionSession())
                    {
                        Env.playhaven.SetNextPlayhavenOnGUI(() =>
                            {
                                Env.playhaven.MissionSuccess(playedMission.id, 1);
                            });
                    }
                }
                else
                {
                    if (IsFirstLoseMissionSession())
                    {
                        Env.playhaven.SetNextPlayhavenOnGUI(() =>
                            {
                                Env.playhaven.MissionFailure(playedMission.id, 1);
                            });
                    }
                    else if (IsThirdLoseMissionSession())
                    {
                        Env.playhaven.SetNextPlayhavenOnGUI(() =>
                            {
                                Env.playhaven.MissionFailure(playedMission.id, 3);
                            });
                    }
                }
            }

            #region processFinishMissionNew
            // The two calls differ only in the last flag, which selects duel-style result dialogs
            // for walled-garden bot missions.
            if (playedMission is PVPWalledGardenBotRef)
            {
                ProcessFinishMission (response.win, isOfferVideoAvailable, armorSufferedDamage, 
                    rules.GetRewardsForCurrentMission (response.win), 
                    rules.FinishMission, true);
            }
            else
            {
                ProcessFinishMission (response.win, isOfferVideoAvailable, armorSufferedDamage, 
                    rules.GetRewardsForCurrentMission (response.win), 
                    rules.FinishMission, false);
            }
            #endregion
        }

        /// <summary>
        /// The response's reward is set for analytics only around the mission-ended event.
        /// Finishing in rules waits until mail and leaderboards are synced.
        /// </summary>
        void OnFinishDuelCommandComplete(Cmd_finishDuel.Response response, bool isOfferVideoAvailable, float armorSufferedDamage)
        {
            if( response.reward.Win )
            {
                Calculator.SetOpponentVP( Calculator.GetOpponentRating() - 1 );
            }

            Calculator.SetPlayerPVPReward(response.reward);
            Env.kontagent.PROG__MISSION_ENDED(response.reward.Win, true);
            Calculator.SetPlayerPVPReward(null);

            PrototypeGame.Mission = null;

            Env.SyncMailLeaderboards (() => {
                ProcessFinishDuel (isOfferVideoAvailable, armorSufferedDamage, response.reward, response.mailId, rules.FinishDuel);
            });
        }

        /// <summary>
        /// Converts a reward ref into RewardData carrying its VP and TC, for duel-style result
        /// dialogs.
        /// </summary>
        RewardData CreateRewardDataFromRewardRef(bool win, RewardRef reward)
        {
            return new RewardData ()
            {
                Win = win,
                VictoryPoints = reward.vp,
                ThirdCurrencyVault = reward.tc
            };
        }

        /// <summary>
        /// Reads the level before and after finishingDelegate applies the result. For example, 4
        /// before and 5 after shows the result dialog, then the level-up dialogs for 5, then
        /// FinalizeMission. Without a level-up, closing the result dialog goes straight to
        /// FinalizeMission. The cloud save starts right away and does not wait for the dialogs.
        /// </summary>
        private void ProcessFinishMission(bool win, bool isOfferVideoAvailable, float armorSufferedDamage, RewardRef reward, Action<bool,bool,DateTime> finishingDelegate, bool isWalledGarden)
        {
            int oldLevel = rules.GetPlayerLevel();

            finishingDelegate(win, isOfferVideoAvailable, Env.serverTime.UtcNow);

            ScoreReporter.ReportScore();

            int newLevel = rules.GetPlayerLevel();

            rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);

            bool isLevelUp = newLevel > oldLevel;

            if (isLevelUp)
            {
                RewardRef levelupRewardRef = rules.GetLevelUpReward(newLevel);
                if (isWalledGarden){
                      ResultDialog.CreateFromDuel(CreateRewardDataFromRewardRef(win, reward), () =>
                    {
                        ProcessLevelUpDialogs(levelupRewardRef, newLevel, FinalizeMission);
                    });
                } else {
                      ResultDialog.CreateFromMission(win, reward, () =>
                    {
                        ProcessLevelUpDialogs(levelupRewardRef, newLevel, FinalizeMission);
                    });
                }
            }
            else
            {
                if (isWalledGarden){
                    ResultDialog.CreateFromDuel(CreateRewardDataFromRewardRef(win, reward), () =>
                    {
                        GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
                        FinalizeMission();
                    });
                } else {
                    ResultDialog.CreateFromMission(win, reward, () =>
                    {
                        GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
                        FinalizeMission();
                    });
                }
            }
            ASocial_Wrapper.Instance.AndroidGameServices.CloudSave (ASocial_Wrapper.Instance.AndroidGameServices.mTelbeToID);
        }

        /// <summary>
        /// Score rewards are requested for the range AP - apWon to AP; for example, AP 120 after
        /// winning 15 asks for 105 to 120. Only the first dialog carries FinalizeMission as its
        /// close action. With no rewards, FinalizeMission runs at once.
        /// </summary>
        private void ProcessPVPEventScoreReward(long apWon)
        {
            int AP = rules.gameState.AP;
            var rewards = rules.GetCurrentEventScoreReward (AP - apWon, AP);
            if (rewards.Count > 0)
            {
                PVPEventRewardDialog.CreateForScore (rewards [0],
                    FinalizeMission);
                for (int i = 1; i < rewards.Count; i++)
                {
                    PVPEventRewardDialog.CreateForScore (rewards [i]);
                }
            }
            else
            {
                FinalizeMission();
            }
        }

        /// <summary>
        /// Duel version of ProcessFinishMission. It stores brag data for the opponent and mail,
        /// clears the gameplay flag, applies the reward through finishingDelegate, and chains the
        /// result dialog, the optional level-up dialogs and the PVP score reward dialogs.
        /// </summary>
        private void ProcessFinishDuel(bool isOfferVideoAvailable, float armorSufferedDamage, RewardData reward, string mailId, Action<RewardData,bool,DateTime> finishingDelegate)
        {
            rules.SetBragData(rules.gameState.ActiveDuelData.opponentId, mailId);

            Env.flags.Reset( EnvFlags.GameplayRunning );

            if (Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
            {
                Env.kontagent.tutorial.TryProcessQueue();
            }
            int oldLevel = rules.GetPlayerLevel();

            finishingDelegate(reward, isOfferVideoAvailable, Env.serverTime.UtcNow);

            ScoreReporter.ReportScore();

            int newLevel = rules.GetPlayerLevel();

            rules.SetArmorSufferedDamageAfterMission(armorSufferedDamage);

            bool isLevelUp = newLevel > oldLevel;

            if (isLevelUp)
            {
                RewardRef levelupRewardRef = rules.GetLevelUpReward(newLevel);
                ResultDialog.CreateFromDuel(reward, () =>
                {
                    ProcessLevelUpDialogs(levelupRewardRef, newLevel, () =>
                        {
                            ProcessPVPEventScoreReward(reward.AP);
                        });
                });
            }
            else
            {
                ResultDialog.CreateFromDuel(reward, () =>
                {
                    GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
                    ProcessPVPEventScoreReward(reward.AP);
                });
            }
            
        }

        /// <summary>
        /// Sends the result-closed and level-up-opened messages, reports the GainLevel achievement
        /// with the current level and flushes achievements. onComplete runs once the level-up
        /// dialog closes.
        /// </summary>
        void ProcessLevelUpDialogs(RewardRef levelUpReward, int level, Action onComplete)
        {
            GameMessenger.Get<MessageGame>().Send(MessageGame.Type.ResultDialogClosed);
            GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogOpened);
            Env.achievements.Process(AchievementRef.Type.GainLevel, rules.GetPlayerLevel().ToString());
            Env.achievements.Flush();
            LevelUpDialog.Create(level, levelUpReward,
                () =>
                {
                    GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelUpDialogClosed);
                    onComplete();
                }
            );
        }

        /// <summary>
        /// Shows the wait dialog and loading screen, starts a mail and leaderboard sync that hides
        /// the wait dialog when done, and sends LevelFinished at once without waiting for the sync.
        /// </summary>
        void FinalizeMission()
        {
            DialogWait.ShowModal();
            LoadingScreen.ShowDefaultLoading();
            Env.SyncMailLeaderboards(DialogWait.HideModal);
            GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
        }
        #endregion

        /// <summary>
        /// Story dialog with a localized title and message that runs the given action when it
        /// closes.
        /// </summary>
        void Show3CPopupWindow(Action onWindowClosedAction)
        {
            StoryDialog storyDialog = StoryDialog.Create(Strings.GetString("LID_3C_POPUP_TITLE"), Strings.GetString("LID_3C_POPUP_MESSAGE"));
            storyDialog.SetOnCloseAction(onWindowClosedAction);
        }

        /// <summary>
        /// Starts an IAP: logs the click, disables the auto resolver, shows the wait dialog and
        /// runs an IAPPurchase operation. Each of the four outcome handlers ends in EndPurchaise,
        /// which hides the wait dialog.
        /// </summary>
        public void PurchaseIAP (IAPRef iapRef, bool fromVgp)
        {
            var storeItem = Env.play.reference.Get<StoreItemRef> (iapRef.Get_store_item_id());
            string itemName = Env.play.GetLocalizedName(storeItem);
            var analyticsContext = new IAPContext {iap = iapRef, origin = IAPContext.Origin.STORE};
            Env.kontagent.IAPS__PURCHASE_CLICKED (analyticsContext);

            Env.netflow.DisableAutoResolver ();
            DialogWait.ShowModal ();
            Env.netflow.ExecuteOperation( 
                new IAPPurchase( iapRef ) 
                {
                    OnValidationQueued = (validationCmd) =>
                    {
                        // The handler is attached when validation is queued, so it fires when that
                        // command's response arrives.
                        validationCmd.OnResponse += (r) =>
                        {
                            OnValidationResponseRecieved(r, fromVgp);
                        };
                    },
                    OnCanceled = () => OnPurchaiseCanceled(itemName, fromVgp, analyticsContext),
                    OnDeniedByParentalControl = () => OnPurchaiseDeniedByParentalControl(itemName, fromVgp, analyticsContext),
                    OnTransactionFailed = (errCode) => OnPurchaiseTransactionFailed(errCode, itemName, fromVgp, analyticsContext)
                }
            );
        }

        /// <summary>
        /// On builds where IsBuildGoogle() is true, the response is asserted to be finalized. When
        /// fromVgp is set, Bought is reported back through Env.playhaven.
        /// </summary>
        private void OnValidationResponseRecieved(Cmd_validateIAP.Response response, bool fromVgp)
        {
            if (AJavaTools.Properties.IsBuildGoogle ()) {
                Assertion.Check(response.shouldFinalize, "response.shouldFinalize is FALSE, so here should be NetworkError!");
            }

            if(fromVgp)
            {
                Env.playhaven.SendVgpResolutionRequest(PurchaseResolution.Bought);
            }

            EndPurchaise();
        }

        /// <summary>
        /// Logs the successful purchase and tracks revenue from the IAP's default price when an IAP
        /// is present. It shows the purchased dialog unless IsBuildAmazon() is true.
        /// </summary>
        public void EndValidationIAP(IAPRef iapRef, IAPContext analyticsContext)
        {
            Env.kontagent.IAPS__PURCHASE_SUCCESSED (analyticsContext);

            if (analyticsContext.iap != null)
            {
                Env.helpShift.TrackRevenueInUSD (analyticsContext.iap.Get_default_price ());
            }

            if (!AJavaTools.Properties.IsBuildAmazon())
            {
                IAPPurchaisedDialog.Create (iapRef.Get_store_item_id());
            }
        }

        /// <summary>
        /// A cancel reports Cancelled when fromVgp is set, and always shows the OK dialog.
        /// </summary>
        private void OnPurchaiseCanceled(string itemName, bool fromVgp, IAPContext analyticsContext)
        {
            string title = Strings.GetString("LID_CANCELLED_TRANSACTION_TITLE");
            string message = Strings.GetStringFormat("LID_CANCELLED_TRANSACTION_MESSAGE", itemName);

            if(fromVgp)
            {
                Env.playhaven.SendVgpResolutionRequest(PurchaseResolution.Cancelled);
            }

            StandardDialog.CreateOK(title, message);
            EndPurchaise();
            Env.kontagent.IAPS__PURCHASE_CANCELED (analyticsContext);
        }

        /// <summary>
        /// Parental denial reports Error when fromVgp is set, and skips the dialog when
        /// IsBuildAmazon() is true.
        /// </summary>
        private void OnPurchaiseDeniedByParentalControl(string itemName, bool fromVgp, IAPContext analyticsContext)
        {
            string title = Strings.GetString("LID_DENIED_TRANSACTION_TITLE");
            string message = Strings.GetStringFormat("LID_DENIED_TRANSACTION_MESSAGE", itemName);

            if(fromVgp)
            {
                Env.playhaven.SendVgpResolutionRequest(PurchaseResolution.Error);
            }

            if (!AJavaTools.Properties.IsBuildAmazon ()) {
                StandardDialog.CreateOK(title, message);
            }
            EndPurchaise();
            Env.kontagent.IAPS__PURCHASE_FAILED (analyticsContext);
        }

        /// <summary>
        /// Same as the denial case, but also stores the error code in the analytics context before
        /// the failure is logged.
        /// </summary>
        private void OnPurchaiseTransactionFailed(int errCore, string itemName, bool fromVgp, IAPContext analyticsContext)
        {
            string title = Strings.GetString("LID_FAILED_TRANSACTION_TITLE");
            string message = Strings.GetStringFormat("LID_FAILED_TRANSACTION_MESSAGE", itemName);

            if(fromVgp)
            {
                Env.playhaven.SendVgpResolutionRequest(PurchaseResolution.Error);
            }

            if (!AJavaTools.Properties.IsBuildAmazon ()) {
                StandardDialog.CreateOK(title, message);
            }
            EndPurchaise();
            analyticsContext.failCode = errCore;
            Env.kontagent.IAPS__PURCHASE_FAILED (analyticsContext);
        }

        void EndPurchaise()
        {
            Env.netflow.DisableAutoResolver();
            DialogWait.HideModal();
        }

        /// <summary>
        /// Per-mission counter key built from the last played mission's order number, for example
        /// "failure_mission_7" for a loss on order 7.
        /// </summary>
        string GetStatName(bool win)
        {
            string prefix = string.Empty;
            if(win)
                prefix = "complete_mission_";
            else
                prefix = "failure_mission_";

            return prefix + reference.Get<MissionRef>(rules.gameState.LastPlayedMissionID).order_number.ToString();
        }

        bool IsFirstWinMissionSession()
        {
            return PlayerPrefs.GetInt(GetStatName(true), 0) == 1; //only 1 play in session
        }
        bool IsFirstLoseMissionSession()
        {
            return PlayerPrefs.GetInt(GetStatName(false), 0) == 1; //only 1 play in session
        }
        bool IsThirdLoseMissionSession()
        {
            return PlayerPrefs.GetInt(GetStatName(false), 0) == 3; //3 play in session
        }

        /// <summary>
        /// Counts are stored in PlayerPrefs, so they persist until cleared.
        /// </summary>
        void UpdateMissionSessionStats(bool win)
        {
            string statName = GetStatName(win);
            int stat = PlayerPrefs.GetInt(statName, 0);
            stat++;
            PlayerPrefs.SetInt(statName, stat);
        }

        /// <summary>
        /// Appends an id, adding a comma only when the list already has entries: "" becomes "a",
        /// then "a,b".
        /// </summary>
        void AddUpgradeWithTimer(string upgrade)
        {
            string upgrades = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
            upgrades += (string.IsNullOrEmpty(upgrades) ? string.Empty : ",")+upgrade;
            PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, upgrades);
        }

        /// <summary>
        /// Splits the stored list. An empty value yields a single empty string, which
        /// UpdateUpgradesStartedWithTimer skips.
        /// </summary>
        public string[] GetUpgradesStartedWithTimer()
        {
            string upgrades = PlayerPrefs.GetString(UPGRADE_STARTED_WITH_TIMER);
            return upgrades.Split(",".ToCharArray());
        }

        /// <summary>
        /// Rebuilds the list, keeping only ids whose upgrade is not yet in the inventory's base or
        /// weapon upgrades. Unknown ids, non-upgrades and finished upgrades are dropped.
        /// </summary>
        public void UpdateUpgradesStartedWithTimer()
        {
            string upgrades = string.Empty;
            string[] upgradesArray = GetUpgradesStartedWithTimer();
            for(int i = 0; i < upgradesArray.Length; i++)
            {
                if(!string.IsNullOrEmpty(upgradesArray[i]))
                {
                    StoreItemRef storeItemRef = reference.Find<StoreItemRef>(upgradesArray[i]);
                    if(storeItemRef != null)
                    {
                        UpgradeRef upgradeRef = reference.Find<UpgradeRef>(storeItemRef.Get_item_id());
                        if(upgradeRef != null)
                        {
                            if((upgradeRef is BaseUpgradeRef && !rules.gameState.Inventory.GetBaseUpgrades().Contains(upgradeRef.id)) || 
                               (upgradeRef is WeaponUpgradeRef && !rules.gameState.Inventory.GetWeaponUpgrades().Contains(upgradeRef.id)))
                            {
                                upgrades += (string.IsNullOrEmpty(upgrades) ? string.Empty : ",")+upgradesArray[i];
                            }
                        }
                    }
                }
            }
            PlayerPrefs.SetString(UPGRADE_STARTED_WITH_TIMER, upgrades);
        }

        #region CVA OFFER

        /// <summary>
        /// PlayerPrefs key for the CVA offer to show after the next mission or duel result.
        /// </summary>
        const string CVA_OFFER_ID = "cva_offer_id";
        /// <summary>
        /// Timeout passed to Telbeto's MarkMailAsRead in PVPEventLostDuel.
        /// </summary>
        private readonly float TelbetoMailTimeout = 5f;
        #endregion
    }
}
