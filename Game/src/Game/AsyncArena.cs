/*
 * Table row type keyed by int, whose properties are filled from named columns, for example
 * "PlayerLevel.Min" and "PlayerLevel.Max", to describe an arena, its player level band and its
 * rewards.
 */
using Ixtarex.Engine.TableLoader;

namespace Game
{
    public class AsyncArena : GenericElement< int >
    {
        [Ixtarex.Engine.ColumnName("ID")]
        public int Id
        {
            get;
            set;
        }

        public string TagName
        {
            get;
            set;
        }

        public string Picture
        {
            get;
            set;
        }

        [Ixtarex.Engine.ColumnName("PlayerLevel.Min")]
        public int PlayerLevelMin
        {
            get;
            set;
        }

        [Ixtarex.Engine.ColumnName("PlayerLevel.Max")]
        public int PlayerLevelMax
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the name of another table, read from the "PotentialRewards" column, not the
        /// rewards themselves.
        /// </summary>
        [Ixtarex.Engine.ColumnName("PotentialRewards")]
        public string PotentialRewardsTableName
        {
            get;
            set;
        }
    }
}
