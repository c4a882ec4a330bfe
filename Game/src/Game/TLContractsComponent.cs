/*
 * Runs time-limited contracts: a time-limited event's per-league milestones are copied into the
 * player profile, progress against them is tracked through the achievement base class, and their
 * rewards are granted when claimed. On the server, loading a profile hooks that player's
 * time-limited events component, and CheckTLC keeps the profile's current event in step with the
 * events in progress. When an event ends, reached but unclaimed rewards move to a stash of old
 * rewards that can be claimed later. On the client, native UI functions return the contract's
 * display data, claim milestones or old rewards through remote requests, and load banner and menu
 * images. Profile changes are followed by a synchronization request and a remote notification that
 * refreshes the client UI.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Ixtarex.Engine;
using Ixtarex.Engine.Math;
using Ixtarex.Util;
using Ixtarex.OnlinePlatform;
using Ixtarex.Sequences;
using System.Threading;
using Ixtarex.Collections;

namespace Game
{
    [KeepInHeadlessMode(true)]
    [Component("Game Specific/MetaGame/TLContracts", false)]
    internal class TLContractsComponent : BaseAchievementsComponent, Ixtarex.Aspects.IFastAccess
    {
        protected UIComponent UI { get; private set; }

        /// <summary>
        /// Set by OnProfileUpdate, on the server only, when the current UTC second differs from the
        /// stored one.
        /// </summary>
        private DateTime LastUpdateTime;
        /// <summary>
        /// Event name passed to ToggleTLContracts; OnRefreshUI and OnTLEChangedOnServer dispatch to
        /// it, and OnTLEChangedOnServer skips the dispatch while it is null or empty.
        /// </summary>
        private string UIRefreshCallback;

        /// <summary>
        /// Gives the base class the profile's milestones only when the current event's primary
        /// tracker is the requested tracker, so progress on other trackers never moves contract
        /// milestones; otherwise it returns a new empty list.
        /// </summary>
        protected override List<AchievementData> GetAchievementDataList(PlayerProfileComponent profile, CompletionSpecs.MainTracker mainTracker)
        {
            var tlc = GetTLContractSpecs(profile);
            if (tlc != null && tlc.PrimaryTracker == mainTracker)
                return profile.TLContractData.Milestones;
            return new List<AchievementData>();
        }

        protected override List<AchievementData> GetAchievementsDataList(PlayerProfileComponent profile)
        {
            return profile.TLContractData.Milestones;
        }

        /// <summary>
        /// Turns the current event's milestones for the profile's league into completion specs,
        /// built by GetSpecs.
        /// </summary>
        protected override List<CompletionSpecs> GetCompletionSpecs(PlayerProfileComponent profile)
        {
            return GetSpecs(profile).Cast<CompletionSpecs>().ToList();
        }

        /// <summary>
        /// Raised from the achievement-unlocked handler when every tracked milestone of the current
        /// event has been reached.
        /// </summary>
        public event EventHandler<PlayerProfileComponent> OnTLCCompleted;

        #region FSM
        /// <summary>
        /// Registers four native UI functions and the profile-loaded handler; OnDestroy removes the
        /// same four names, so the two lists must change together.
        /// </summary>
        protected override void OnCreate()
        {
            base.OnCreate();
            UI = World.GetUI();
            if (UI != null)
            {
                UI.OverrideNativeFunction("ToggleTLContracts", new Func<string, bool, object>(ToggleTLContracts), true, false);
                UI.OverrideNativeFunction("ClaimTLCMilestone", new Action<string, string>(NativeClaimTLContract), true, false);
                UI.OverrideNativeFunction("DownloadTLCAsset", new Action<string>(NativeGetTLCImage), true, false);
                UI.OverrideNativeFunction("GetTLCOldRewards", new Action<string>(NativeGetOldRewards), true, false);
            }
            World.AddHandler<ProfileComponent.ProfileEventArgs>(ProfileComponent.ProfileLoaded, OnProfileLoaded);
            AchievementUnlockedEvent += TLContractsComponent_AchievementUnlockedEvent;
        }

        /// <summary>
        /// Sets IsFinished and raises OnTLCCompleted once all milestones are reached. Milestones
        /// with no profile entry are skipped, so they never block completion, and an empty
        /// milestone list counts as finished. Example: spec values 5 and 10 with progressions 7 and
        /// 10 give true twice, so the contract finishes. Nothing happens when IsFinished is already
        /// true.
        /// </summary>
        private void TLContractsComponent_AchievementUnlockedEvent(object sender, AchievementEventData e)
        {
            var tlc = GetTLContractSpecs(e.Profile);
            if (tlc != null)
            {
                if (!e.Profile.TLContractData.IsFinished)
                {
                    var spec = GetTLContractSpecs(e.Profile);
                    if (spec == null)
                        return;
                    var allMilestoneClaimable = true;
                    var l = spec.GetMilestonesForLeague(e.Profile.TLContractData.LeagueId);
                    foreach (var ms in l)
                    {
                        var profileMs = e.Profile.GetTLContractMilestone(ms.Id.ToString());
                        if (profileMs != null)
                        {
                            var claimable = (profileMs.Progression >= ms.Value);
                            allMilestoneClaimable &= claimable;
                        }
                    }

                    if (allMilestoneClaimable)
                    {
                        e.Profile.TLContractData.IsFinished = true;
                        OnTLCCompleted?.Invoke(this, e.Profile);
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            UI?.RemoveNativeFunctionOverride("ToggleTLContracts");
            UI?.RemoveNativeFunctionOverride("ClaimTLCMilestone");
            UI?.RemoveNativeFunctionOverride("DownloadTLCAsset");
            UI?.RemoveNativeFunctionOverride("GetTLCOldRewards");
            World.RemoveHandler<ProfileComponent.ProfileEventArgs>(ProfileComponent.ProfileLoaded, OnProfileLoaded);

            AchievementUnlockedEvent -= TLContractsComponent_AchievementUnlockedEvent;
        }

        /// <summary>
        /// On the server the event registration runs as a background task. On a client the menu
        /// image is loaded for an event that is already stored in the profile.
        /// </summary>
        public void OnProfileLoaded(object sender, ProfileComponent.ProfileEventArgs args)
        {
            // The cast gives null for a profile of another type; the client branch then reads it
            // without a check.
            PlayerProfileComponent profile = args.Profile as PlayerProfileComponent;

            if (World.IsServer())
            {
                MoreAsync.FireAndForgetTask(RegisterTLE(args.Profile, World.LevelCancellationToken));
            }
            else
            {
                if (profile.TLContractData.TLE != null)
                {
                    DownloadMenuItemImage(profile.TLContractData.TLE);
                }
            }
        }
        #endregion

        #region TLE
        /// <summary>
        /// Attaches this component to the player's time-limited events component from the CRM
        /// service. A cancelled token ends the task quietly.
        /// </summary>
        private async Task RegisterTLE(ProfileComponent profile, CancellationToken ct)
        {
            try
            {
                if (World.CRM != null)
                {
                    var tleComponent = await World.CRM.GetUserComponentAsync<TimeLimitedEventsComponent>(profile.FedId, ct);
                    if (tleComponent != null)
                    {
                        // Handlers are removed before being added, so loading the same profile
                        // again does not subscribe them twice.
                        tleComponent.OnEventsReceived -= OnTimeLimitedEventsReceived;
                        tleComponent.OnEventsReceived += OnTimeLimitedEventsReceived;

                        tleComponent.OnEventsFinished -= OnEventsFinished;
                        tleComponent.OnEventsFinished += OnEventsFinished;

                        // When events have already finished loading, no received event may follow,
                        // so they are processed at once.
                        if (!tleComponent.IsLoadingEvents) 
                        {
                            OnTimeLimitedEventsReceived(tleComponent, EventArgs.Empty);    
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// The sender's game object name is cast to a Credential to find the player's profile. Its
        /// in-progress contract events go to CheckTLC.
        /// </summary>
        public void OnTimeLimitedEventsReceived(object sender, EventArgs e)
        {
            var tle = sender as TimeLimitedEventsComponent;
            if (tle == null)
                return;

            var profile = World.GetProfileComponent((Credential)tle.GameObject.Name);

            if (profile == null)
                return;

            var events = tle.GetInProgressEvents<TimeLimitedContractEvent>();
            CheckTLC(events.ToList(), profile);

            // Repeats the base login check for this profile when a daily login increase has
            // already been seen and the profile has achievements tracking OpenSession.
            if (LoginPerDayIncreasedCalled)
            {
                var dailyLoginStatuses = FindAchievements(profile, CompletionSpecs.MainTracker.OpenSession);
                if (dailyLoginStatuses.Count > 0) CheckLogin(profile);
            }
        }

        /// <summary>
        /// Brings the profile's current event in line with the events in progress. With no event
        /// stored, it adopts the first one. With its own event still listed, it stores the newer
        /// instance with the same id. With its own event missing, it finishes that event and
        /// switches to any other event with a non-empty id. A null list finishes the current event.
        /// Every path that reaches the end asks for synchronization and notifies the owner.
        /// </summary>
        private void CheckTLC(IEnumerable<TimeLimitedContractEvent> events, PlayerProfileComponent profile)
        {
            if (profile == null)
                return;

            if (events != null)
            {
                if (profile.TLContractData?.TLE == null)
                {
                    // First receive
                    var firstTLC = events.FirstOrDefault();
                    if (firstTLC != null)
                    {
                        SetTLContractsInProfile(firstTLC, profile);
                        World.Synchronization.RequestSynchronization();
                        OnTLEChangedOnServer(profile.TLContractData.TLE);
                    }
                    return;
                }

                var ourTLC = events.FirstOrDefault(x => x != null && !string.IsNullOrEmpty(x.Id) && x.Id == profile.TLContractData?.TLE?.Id);
                if (ourTLC == null)
                {
                    FinishCurrentEvent(profile);

                    // Switch directly to another TLC
                    var anotherTLC = events.FirstOrDefault(x => x != null && !string.IsNullOrEmpty(x.Id) && x.Id != profile.TLContractData?.TLE?.Id);
                    if (anotherTLC != null)
                    {
                        SetTLContractsInProfile(anotherTLC, profile);
                    }
                }
                else
                {
                    // Only the event object is replaced; the league and milestone progress already
                    // stored are kept.
                    profile.TLContractData.TLE = ourTLC;
                }
            }
            else
            {
                FinishCurrentEvent(profile);
            }

            World.Synchronization.RequestSynchronization();
            OnTLEChangedOnServer(profile.TLContractData.TLE);
        }
        
        /// <summary>
        /// Finishes the profile's event when the finished list holds its id, then checks the events
        /// still in progress so that a new event starting at once is picked up.
        /// </summary>
        private void OnEventsFinished(object sender, IEnumerable<TimeLimitedEvent> e)
        {
            var tle = sender as TimeLimitedEventsComponent;
            if (tle == null)
                return;

            var profile = World.GetProfileComponent((Credential)tle.GameObject.Name);
            if (profile == null)
                return;

            // Compares with TLContractData.Id rather than TLE.Id.
            var ourTLC = e.FirstOrDefault(x => x.Id == profile.TLContractData.Id);
            if (ourTLC != null)
            {
                FinishCurrentEvent(profile);
            }

            // Get possibly immediatly coming new TLC
            var events = tle.GetInProgressEvents<TimeLimitedContractEvent>();
            CheckTLC(events.ToList(), profile);
        }
        #endregion

        #region TLE-TLC
        /// <summary>
        /// Adds the rewards of reached but unclaimed milestones to OldRewards, then clears the
        /// event and its milestones. Claimed milestones and milestones missing from the spec add
        /// nothing. It does nothing when no event is set.
        /// </summary>
        public void FinishCurrentEvent(PlayerProfileComponent profile)
        {
            if (profile?.TLContractData?.TLE == null)
                return;

            var profileMSes = profile.TLContractData.Milestones;

            var specMSes = profile.TLContractData.TLE.GetMilestonesForLeague(profile.TLContractData.LeagueId);

            // A copy, so the stored old rewards change only through the assignment below.
            var oldRewards = new List<RewardItem>(profile.TLContractData.OldRewards);
            foreach (var profileMs in profileMSes)
            {
                if (profileMs.Claimed)
                    continue;

                var matchingSpecMs = specMSes.FirstOrDefault(x => x.Id == profileMs.Id);
                if (matchingSpecMs != null)
                {
                    if (profileMs.Progression >= matchingSpecMs.Value)
                    {
                        oldRewards.AddRange(matchingSpecMs.Rewards);
                    }
                }
            }

            // The combined list is passed through MetagameComponent.MergeRewards before being
            // stored. Clearing TLE and the milestones afterwards leaves GetTLContractSpecs
            // returning null until a new event is set.
            profile.TLContractData.OldRewards = MetagameComponent.MergeRewards(oldRewards);
            profile.TLContractData.IsFinished = false;
            profile.TLContractData.TLE = null;
            profile.TLContractData.Milestones = new List<AchievementData>();
        }

        /// <summary>
        /// Returns the profile's current event, or null when the profile or its event is missing.
        /// </summary>
        private TimeLimitedContractEvent GetTLContractSpecs(PlayerProfileComponent profile)
        {
            if (profile == null || profile.TLContractData.TLE == null)
            {
                return null;
            }
            return profile.TLContractData.TLE;
        }

        /// <summary>
        /// An empty list when no event is set.
        /// </summary>
        public List<TLContractSpecs> GetSpecs(PlayerProfileComponent profile)
        {
            var tlc = GetTLContractSpecs(profile);
            if (tlc == null)
            {
                if (profile.TLContractData.TLE != null)
                    return GetSpecs(profile.TLContractData.TLE, profile);
                return new List<TLContractSpecs>();
            }
            return GetSpecs(tlc, profile);
        }
        #region RunOnServer
        /// <summary>
        /// Reports the first milestone's progression, or 0 when there are no milestones.
        /// </summary>
        public float GetTLCProgression(PlayerProfileComponent profile)
        {
            AchievementData d = profile.TLContractData.Milestones.FirstOrDefault();
            return d != null ? d.Progression : 0;
        }
        #endregion

        /// <summary>
        /// Ids are assigned by position ("0", "1", ...), matching the ids that
        /// SetTLContractsInProfile gives to the profile milestones. Each spec takes the milestone
        /// value as Parameter, the event's two trackers and the milestone rewards.
        /// </summary>
        public List<TLContractSpecs> GetSpecs(TimeLimitedContractEvent tlc, PlayerProfileComponent profile)
        {
            List<TLContractSpecs> ms = new List<TLContractSpecs>();
            var l = tlc.GetMilestonesForLeague(profile.TLContractData.LeagueId);
            foreach (var milestone in l)
            {
                TLContractSpecs ts = new TLContractSpecs();
                ts.Id = ms.Count.ToString();
                ts.Parameter = milestone.Value;
                ts.TrackerAlt = tlc.SecondaryTracker;
                ts.TrackerMain = tlc.PrimaryTracker;
                ts.Rewards = milestone.Rewards;
                ms.Add(ts);
            }
            return ms;
        }

        /// <summary>
        /// Resets the contract data for a new event: the league is fixed at the player's current
        /// PvP league, and one milestone with progress 0 is added for each spec milestone of that
        /// league, with ids "0", "1", and so on. Later lookups use the stored LeagueId, so a league
        /// change during the event does not change the milestone set.
        /// </summary>
        public void SetTLContractsInProfile(TimeLimitedContractEvent tlc, PlayerProfileComponent profile)
        {
            // Profiles without contract data get a new empty object before any field is set.
            if (profile.TLContractData == null) profile.TLContractData = new TLContractData(); // Fix for legacy
            profile.TLContractData.TLE = tlc;

            var leagueComp = profile.GetComponent<LeagueComponent>();
            profile.TLContractData.LeagueId = leagueComp.PVPLeagueId;
            profile.TLContractData.Milestones = new List<AchievementData>();

            var i = 0;
            var l = tlc.GetMilestonesForLeague(leagueComp.PVPLeagueId);
            foreach (var milestone in l)
            {
                profile.AddTLContractMilestone(i.ToString(), 0);
                ++i;
            }

            profile.TLContractData.IsFinished = false;
            profile.TLContractData.TLE = tlc;
        }

        #endregion

        #region Update
        private string MenuItemImagePath = null;

        public void OnProfileUpdate(PlayerProfileComponent profile)
        {
            if (World.Synchronization.IsServer && LastUpdateTime.Second != DateTime.UtcNow.Second)
            {
                LastUpdateTime = DateTime.UtcNow;
            }
        }

        /// <summary>
        /// Stores the callback, switches the periodic UI refresh on or off, and returns the full
        /// contract object for the first draw.
        /// </summary>
        public object ToggleTLContracts(string callback, bool toggle)
        {
            UIRefreshCallback = callback;
            UI?.ToggleUIRefreshCallback(OnRefreshUI, toggle);

            return GetTLContractsObject();
        }

        /// <summary>
        /// Periodic refreshes send only the timer data, not the whole contract object.
        /// </summary>
        private void OnRefreshUI(object sender, EventArgs e)
        {
            UI?.DispatchEvent(UIRefreshCallback, GetTimerObject());
        }

        /// <summary>
        /// Builds the dictionary the UI shows. It returns null with no event and a partial
        /// dictionary with no milestones. Each milestone lists its rewards, value, localized text
        /// and claim state. The overall progress is the highest milestone progression, capped at
        /// the highest value. The time left is floored at zero.
        /// </summary>
        public object GetTLContractsObject()
        {
            var profile = World.GetProfileComponent();
            if (profile?.TLContractData.TLE == null)
                return null;

            Dictionary<string, object> root = new Dictionary<string, object>();

            var profileComp = World.GetProfileComponent();
            if (profileComp == null)
                return root;

            List<object> listMilestones = new List<object>();
            var tlc = GetTLContractSpecs(profile);
            if (tlc == null)
                return root;

            root["id"] = tlc.Id;
            root["locId"] = tlc.Title;
            var progress = (float)0;
            var allMilestones = tlc.GetMilestonesForLeague(profile.TLContractData.LeagueId);
            if (allMilestones.Count == 0)
                return root;

            // The description is formatted with the last milestone's value.
            root["descLocId"] = World.Localization?.FormatString(tlc.Description, allMilestones.Last().Value);

            var maxv = 0;
            foreach (var milestone in allMilestones)
            {
                var r = new List<object>();
                milestone.Rewards.ForEach(x => r.Add(x.GetObject(World, profile)));

                if (maxv < milestone.Value)
                    maxv = milestone.Value;

                Dictionary<string, object> ms = new Dictionary<string, object> { { "id", milestone.Id }, { "rewards", r }, { "value", milestone.Value } };
                // The plural text is used when the value is above 1.
                var locId = milestone.Value > 1 ? tlc.ProgressionLocIdPlural : tlc.ProgressionLocId;

                ms["locId"] = World.Localization.FormatString(locId, milestone.Value);

                var pms = profile.GetTLContractMilestone(milestone.Id.ToString());
                if (pms != null)
                {
                    ms["claimed"] = pms.Claimed;
                    ms["claimable"] = !pms.Claimed && pms.Progression >= milestone.Value;
                    if (pms.Progression > progress)
                    {
                        progress = pms.Progression;
                    }
                }
                // A milestone with a TrialMerc reward sets the contract image to that merc's 2D
                // menu model; "random" is shown as merc "0". A later such milestone overwrites the
                // image.
                var rw = milestone.Rewards.FirstOrDefault(x => x.Type == "TrialMerc");
                if (rw != null)
                {
                    var rw2 = rw as TrialMercRewardItem;
                    var mrc = World.GetMetaGame().GetComponent<MercsComponent>();
                    var merc = mrc.GetBuiltMerc(rw2.MercId != "random" ? rw2.MercId : "0", profile);
                    root["img"] = merc?.Specs.Menu2DModel;
                }
                listMilestones.Add(ms);
            }

            // Example: milestone values 5 and 10 with a best progression of 12 give current 10,
            // max 10.
            var actualprogress = progress > maxv ? maxv : progress;
            var locIdProgress = progress > 1 ? tlc.ProgressionLocIdPlural : tlc.ProgressionLocId;
            root["progression"] = new { current = actualprogress, max = maxv, text = World.Localization.FormatString(locIdProgress, actualprogress) };
            root["milestones"] = listMilestones;

            
            // The time left is measured against the profile's server time and floored at zero;
            // isFinished is true once it reaches zero.
            TimeSpan timeleft = (tlc.EndDate - profile.GetServerTime());
            timeleft = timeleft < TimeSpan.Zero ? TimeSpan.Zero : timeleft;

            root["timeLeft"] = timeleft;
            root["isFinished"] = (timeleft.TotalSeconds <= 0);

            return root;
        }

        /// <summary>
        /// Only the remaining time and the finished flag, for the periodic refresh; null with no
        /// event.
        /// </summary>
        private object GetTimerObject()
        {
            var profile = World.GetProfileComponent();
            var tle = profile?.TLContractData.TLE;
            if (tle == null)
                return null;

            Dictionary<string, object> root = new Dictionary<string, object>();

            var tlc = GetTLContractSpecs(profile);
            if (tlc != null)
            {
                TimeSpan timeleft = (tlc.EndDate - profile.GetServerTime());
                root["timeLeft"] = timeleft < TimeSpan.Zero ? TimeSpan.Zero : timeleft;
                root["isFinished"] = (timeleft.TotalSeconds <= 0);
            }

            return root;
        }

        /// <summary>
        /// Fills a main-menu item. It stays locked with no event or no milestone list. notif is set
        /// to true only when some milestone is reached but not claimed; otherwise that key is not
        /// written. The badge counter is set from the same flag, and the menu image is added once
        /// it has loaded.
        /// </summary>
        public void AddDataToMMItem(Dictionary<string, object> data)
        {
            bool hasNotif = false;
            data["locked"] = true;
            var tle = World.GetProfileComponent().TLContractData.TLE;
            if (tle != null)
            {
                var profile = World.GetProfileComponent();

                var tlc = GetTLContractSpecs(World.GetProfileComponent());
                if (tlc == null)
                {
                    return;
                }
                TimeSpan timeleft = (tlc.EndDate - profile.GetServerTime());

                data["timeLeft"] = timeleft < TimeSpan.Zero ? TimeSpan.Zero : timeleft;
                data["isFinished"] = (timeleft.TotalSeconds <= 0);

                var allMilestones = tlc.GetMilestonesForLeague(profile.TLContractData.LeagueId);
                if (allMilestones != null)
                {
                    data["locked"] = false;
                    foreach (var milestone in allMilestones)
                    {
                        var pms = World.GetProfileComponent().GetTLContractMilestone(milestone.Id.ToString());
                        if (pms != null)
                        {
                            bool claimable = !pms.Claimed && pms.Progression >= milestone.Value;
                            if (claimable)
                            {
                                hasNotif = true;
                                data["notif"] = hasNotif;
                                // One claimable milestone is enough for the badge, so the scan
                                // stops.
                                break;
                            }
                        }
                    }
                }
            }

            if (MenuItemImagePath != null) data["img"] = MenuItemImagePath;
            World.GetGameNotification()?.Badges.SetBadgeCounter("tlcontract", hasNotif);
        }
        #endregion

        #region Claim Reward
        /// <summary>
        /// Native entry point; the claim runs as a background task.
        /// </summary>
        public void NativeClaimTLContract(string callback, string milestoneId)
        {
            MoreAsync.FireAndForgetTask(ClaimTLContract(callback, milestoneId, World.LevelCancellationToken));
        }

        /// <summary>
        /// Any exception from the request leaves the ERROR result built first, so the UI still gets
        /// a callback. Player info is refreshed in every case. The return value is always false.
        /// </summary>
        private async Task<bool> ClaimTLContract(string callback, string milestoneId, CancellationToken ct)
        {
            RequestRewardsResult result = new RequestRewardsResult(RequestResultEnum.ERROR);
            try
            {
                result = await ClaimTLContractRequest(milestoneId, ct);
            }
            catch (Exception)
            {
            }

            var rewardsList = new List<object>();
            foreach (var r in result.Rewards)
                rewardsList.Add(r.GetObject(World, World.GetProfileComponent()));

            UI?.DispatchEvent(callback, new { result = (int)result.Result, rewards = rewardsList });
            UI?.DispatchEvent("PLAYERINFOS_UPDATED");

            return false;
        }

        /// <summary>
        /// When ShouldInvoke is true, the request is forwarded with InvokeAsync and its answer
        /// returned. Otherwise the body runs here against the profile found from source. It returns
        /// ERROR when the milestone is unknown or claimed, when no event is set, when the spec
        /// milestone is missing, or when progress is below the value.
        /// </summary>
        [Remote(RemoteAttribute.Permission.Owner | RemoteAttribute.Permission.Server, RemoteAttribute.Permission.Owner | RemoteAttribute.Permission.Server, true)]
        private async Task<RequestRewardsResult> ClaimTLContractRequest(string milestoneId, CancellationToken ct, RemoteSource source = null)
        {
            
            var request = this.RemoteRequest(nameof(ClaimTLContractRequest));
            if (request.ShouldInvoke)
            {
                return (RequestRewardsResult) await (Task<object>)request.InvokeAsync(milestoneId, ct);
            }

            RequestRewardsResult result = new RequestRewardsResult(RequestResultEnum.ERROR);

            PlayerProfileComponent profile = World.GetProfileComponent(source);

            AchievementData ms = profile.TLContractData.Milestones.FirstOrDefault(x => x.Id == milestoneId);
            if (ms == null || ms.Claimed)
            {
                return result;
            }

            TimeLimitedContractEvent contractInfo = GetTLContractSpecs(profile);

            if (contractInfo == null)
            {
                return result;
            }

            var milestones = contractInfo.GetMilestonesForLeague(profile.TLContractData.LeagueId);

            TimeLimitedContractEvent.Milestone msSpecs = milestones.FirstOrDefault(x => x.Id == ms.Id);
            if (msSpecs == null)
            {
                return result;
            }

            bool claimable = !ms.Claimed && ms.Progression >= msSpecs.Value;

            if (!claimable)
            {
                return result;
            }

            // Each reward is cloned before Claim, so the spec's reward objects are not claimed
            // themselves; the result lists the spec items for display.
            result.Rewards = msSpecs.Rewards.ToList();
            foreach (var reward in result.Rewards)
            {
                reward.Clone().Claim(World, profile);
            }

            // Marked claimed only after every reward has been claimed, so one milestone cannot be
            // paid twice.
            ms.Claimed = true;
            result.Result = RequestResultEnum.NO_ERROR;

            return result;
        }
        #endregion

        #region DownloadAssets
        /// <summary>
        /// Sends the banner path to the UI when the load-finished event fires. If LoadAssetIfNeeded
        /// returns true, it also sends the path at once.
        /// </summary>
        public void NativeGetTLCImage(string callback)
        {
            var profile = World.GetProfileComponent();
            if (profile == null)
                return;

            var tlc = GetTLContractSpecs(profile);
            if (tlc == null || tlc.ImgBanner == null)
                return;

            tlc.ImgBanner.OnFinally += (s, a) =>
            {
                UI?.DispatchEvent(callback, new { path = tlc.ImgBanner.GetAssetPath("") });
            };

            var success = tlc.ImgBanner.LoadAssetIfNeeded(World);
            if (success)
            {
                UI?.DispatchEvent(callback, new { path = tlc.ImgBanner.GetAssetPath(null) });
            }
        }

        /// <summary>
        /// Stores the menu image path when loading finishes, for AddDataToMMItem. Exceptions from
        /// loading and path lookup are ignored, so a missing image leaves the path unset.
        /// </summary>
        public void DownloadMenuItemImage(TimeLimitedContractEvent tlc)
        {
            if (tlc == null || tlc.ImgMenu == null)
                return;

            tlc.ImgMenu.OnFinally += (s, a) =>
            {
                try
                {
                    MenuItemImagePath = tlc.ImgMenu.GetAssetPath("");
                }
                catch (Exception)
                {
                }
            };

            try
            {
                var success = tlc.ImgMenu.LoadAssetIfNeeded(World);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Server
        /// <summary>
        /// Called on the server after the event changes; when ShouldInvoke is true it forwards the
        /// event to the owner and returns. On the receiving side it loads the menu image and, if
        /// the UI has registered a refresh callback, pushes a full contract object.
        /// </summary>
        [Remote(RemoteAttribute.Permission.Owner, RemoteAttribute.Permission.Server, true)]
        void OnTLEChangedOnServer(TimeLimitedContractEvent tlc)
        {
            var e = this.RemoteCall(true);
            if (e.ShouldInvoke)
            {
                e.Invoke(tlc);
                return;
            }

            DownloadMenuItemImage(tlc);

            if (!string.IsNullOrEmpty(UIRefreshCallback) && UI != null)
                UI.DispatchEvent(UIRefreshCallback, GetTLContractsObject());
        }
        #endregion

        #region Old Rewards
        /// <summary>
        /// Native entry point; claiming the old rewards runs as a background task using the world
        /// cancellation token.
        /// </summary>
        public void NativeGetOldRewards(string callback)
        {
            MoreAsync.FireAndForgetTask(ClaimTLCOldRewards(callback, World.CancellationToken));
        }

        /// <summary>
        /// Cancellation is checked after the request returns, so a cancelled claim sends no UI
        /// callback. The return value is always false.
        /// </summary>
        private async Task<bool> ClaimTLCOldRewards(string callback, CancellationToken ct)
        {
            RequestRewardsResult result = await ClaimTLCOldRewardsRequest(ct);

            ct.ThrowIfCancellationRequested();

            var rewardsList = new List<object>();
            foreach (var r in result.Rewards)
                rewardsList.Add(r.GetObject(World, World.GetProfileComponent()));

            UI?.DispatchEvent(callback, new { result = (int)result.Result, rewards = rewardsList });

            return false;
        }

        /// <summary>
        /// Forwarded like the milestone claim. Run locally, it claims every stored old reward and
        /// always reports NO_ERROR, even when the list is empty.
        /// </summary>
        [Remote(RemoteAttribute.Permission.Owner | RemoteAttribute.Permission.Server, RemoteAttribute.Permission.Owner | RemoteAttribute.Permission.Server, true)]
        private async Task<RequestRewardsResult> ClaimTLCOldRewardsRequest(CancellationToken ct, RemoteSource source = null)
        {
            var request = this.RemoteRequest(nameof(ClaimTLCOldRewardsRequest));
            if (request.ShouldInvoke)
            {
                return (RequestRewardsResult) await (Task<object>)request.InvokeAsync(ct);
            }

            PlayerProfileComponent profile = World.GetProfileComponent(source);

            RequestRewardsResult result = new RequestRewardsResult(RequestResultEnum.NO_ERROR);
            // The result keeps a reference to the claimed list; replacing OldRewards with a new
            // list afterwards leaves the returned rewards intact.
            result.Rewards = profile.TLContractData.OldRewards;

            foreach (var reward in profile.TLContractData.OldRewards)
            {
                reward.Claim(World, profile);
            }

            profile.TLContractData.OldRewards = new List<RewardItem>();

            return result;
        }
        #endregion
    }
}
