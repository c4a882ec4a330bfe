using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    /// <summary>
    /// Moves a player's achievements (the milestones of a contract…) as the player plays. Each
    /// achievement counts what its specs' TrackerMain tracks and is unlocked when its progression
    /// reaches the specs' Parameter. The OpenSession tracker counts the days the player opens a
    /// session: a profile load counts today once for each achievement.
    /// </summary>
    public abstract class BaseAchievementsComponent : Component
    {
        private readonly Dictionary<AchievementData, DateTime> countedLoginDays = new Dictionary<AchievementData, DateTime>();

        /// <summary>
        /// The player's achievements that count this tracker.
        /// </summary>
        protected abstract List<AchievementData> GetAchievementDataList(PlayerProfileComponent profile, CompletionSpecs.MainTracker mainTracker);

        /// <summary>
        /// All the player's achievements of this kind.
        /// </summary>
        protected abstract List<AchievementData> GetAchievementsDataList(PlayerProfileComponent profile);

        /// <summary>
        /// The specs of the player's achievements, by achievement Id.
        /// </summary>
        protected abstract List<CompletionSpecs> GetCompletionSpecs(PlayerProfileComponent profile);

        /// <summary>
        /// Raised when an achievement reaches its goal.
        /// </summary>
        public event EventHandler<AchievementEventData> AchievementUnlockedEvent;

        /// <summary>
        /// True once a session opened (a profile loaded) has been counted.
        /// </summary>
        protected bool LoginPerDayIncreasedCalled { get; private set; }

        protected override void OnCreate()
        {
            base.OnCreate();
            World.AddHandler<ProfileComponent.ProfileEventArgs>(ProfileComponent.ProfileLoaded, OnLoginPerDayIncreased);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            World.RemoveHandler<ProfileComponent.ProfileEventArgs>(ProfileComponent.ProfileLoaded, OnLoginPerDayIncreased);
        }

        private void OnLoginPerDayIncreased(object sender, ProfileComponent.ProfileEventArgs args)
        {
            var profile = args.Profile as PlayerProfileComponent;
            if (profile == null)
                return;
            LoginPerDayIncreasedCalled = true;
            CheckLogin(profile);
        }

        protected List<AchievementData> FindAchievements(PlayerProfileComponent profile, CompletionSpecs.MainTracker mainTracker)
        {
            return GetAchievementDataList(profile, mainTracker);
        }

        /// <summary>
        /// Counts today's session for each OpenSession achievement that has not counted it yet.
        /// </summary>
        protected void CheckLogin(PlayerProfileComponent profile)
        {
            var today = profile.GetServerTime().Date;
            var achievements = FindAchievements(profile, CompletionSpecs.MainTracker.OpenSession)
                .Where(x => !countedLoginDays.ContainsKey(x) || countedLoginDays[x] != today).ToList();
            foreach (var achievement in achievements)
                countedLoginDays[achievement] = today;
            AddProgression(profile, achievements, 1);
        }

        /// <summary>
        /// Adds amount to each achievement, then tells of those that have just reached their goal.
        /// </summary>
        private void AddProgression(PlayerProfileComponent profile, List<AchievementData> achievements, int amount)
        {
            var specs = GetCompletionSpecs(profile);
            var unlocked = new List<AchievementData>();
            foreach (var achievement in achievements)
            {
                var goal = specs.FirstOrDefault(x => x.Id == achievement.Id)?.Parameter;
                if (goal.HasValue && achievement.Progression < goal && achievement.Progression + amount >= goal)
                    unlocked.Add(achievement);
                achievement.Progression += amount;
            }
            foreach (var achievement in unlocked)
                AchievementUnlockedEvent?.Invoke(this, new AchievementEventData { Profile = profile });
        }
    }
}
