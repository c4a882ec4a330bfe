/*
 * List table of AsyncWinStreak rows, adding no members.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class AsyncWinStreaksCollection : GenericListTable<AsyncWinStreak>
    {
    }
}
