/*
 * Carousel table row: the Type column loads into RewardID, which the derived properties split on
 * underscores into first, second and third parts, null when RewardID or that part is absent.
 */
using Ixtarex.Engine;
using Ixtarex.Engine.TableLoader;
using System;
using System.Linq;

namespace Game
{
    public class CarouselInfo
    {
        public int Index { get; set; }
        [ColumnName("Type")]
        public string RewardID { get; set; }

        public string RewardType => RewardID?.Split('_')[0];
        public string Subtype => (RewardID?.Split('_').Count() > 1) ? RewardID?.Split('_')[1] : null;

        public string Subtype2 => (RewardID?.Split('_').Count() > 2) ? RewardID?.Split('_')[2] : null;

    }

    public class CarouselInfos : GenericListTable<CarouselInfo> { }
}
