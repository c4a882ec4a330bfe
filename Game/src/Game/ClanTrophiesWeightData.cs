using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;

namespace Game
{
    /// <summary>
    /// One row per rank band, giving the share of trophies counted for that band.
    /// </summary>
    public class ClanTrophiesWeightData : GenericElement<string>
    {
        [ColumnName("Index")]
        public string Id { get; set; }

        [ColumnName("Rank.Min")]
        public int MinRank { get; set; }

        [ColumnName("Rank.Max")]
        public int MaxRank { get; set; }

        [ColumnName("Percentage.Counted")]
        public float Weight { get; set; }
    }

    public class ClanTrophiesWeightDataCollection : CaseInsensitiveTable<ClanTrophiesWeightData>
    {
        /// <summary>
        /// Returns the first row, in table order, whose rank band holds the rank. Returns null when
        /// no row matches.
        /// </summary>
        public ClanTrophiesWeightData GetDataFromRank(int rank) 
        {
            foreach(var pair in Table)
            {
                if (rank >= pair.Value.MinRank && rank <= pair.Value.MaxRank)
                {
                    return pair.Value;
                }
            }
            return null;
        }
    }
}
