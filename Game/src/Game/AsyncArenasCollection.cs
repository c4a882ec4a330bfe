/*
 * Lookup table of AsyncArena rows, keyed by arena id.
 */
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class AsyncArenasCollection : GenericTable< int, AsyncArena >
    {
        /// <summary>
        /// Returns the arena with the highest PlayerLevelMin not above playerLevel, ignoring
        /// PlayerLevelMax. For example, with minimums 1, 5 and 10, level 7 gives the arena at 5.
        /// Minimums of zero or less never match, no match gives null, and on equal minimums the
        /// first one enumerated wins.
        /// </summary>
        public AsyncArena FindArenaByPlayerLevel( int playerLevel ) 
        {
            int minLevel = 0;
            AsyncArena result = null;
            foreach ( AsyncArena arena in Table.Values ) 
            {
                if ( arena.PlayerLevelMin <= playerLevel && arena.PlayerLevelMin > minLevel ) 
                {
                    result = arena;
                    minLevel = arena.PlayerLevelMin;
                }
            }
            return result;
        }

    }
}
