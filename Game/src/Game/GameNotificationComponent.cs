using System.Collections.Generic;
using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The game's notifications to the player; its badges mark the menu items that have news.
    /// </summary>
    [Component("Game Specific/MetaGame/Game Notification", false)]
    public class GameNotificationComponent : Component
    {
        public class NotificationBadges
        {
            private readonly Dictionary<string, int> counters = new Dictionary<string, int>();

            /// <summary>
            /// Shows the badge of a menu item with one piece of news, or hides it.
            /// </summary>
            public void SetBadgeCounter(string badge, bool hasNews)
            {
                counters[badge] = hasNews ? 1 : 0;
            }
        }

        public NotificationBadges Badges { get; } = new NotificationBadges();
    }

    public static class GameNotificationSceneExtension
    {
        public static GameNotificationComponent GetGameNotification(this World world)
        {
            return world.GetGlobalComponent<GameNotificationComponent>();
        }
    }
}
