/*
 * Lists the screens a notification can send the player to, or none.
 */
using Ixtarex.Engine;
using Ixtarex.Util;

namespace Game
{
    public enum NotificationMenuRedirections
    {
        None,
        MainMenu,
        Inbox,
        BlackMarket,
    }
}
