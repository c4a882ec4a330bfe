using Ixtarex.Engine;
using Game;
using System.Xml.Serialization;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Weight Position", "Behaviour Tree/Actions/Path")]
    class BT_Action_WeightPositions : BT_ActionBlock
    {
        /// <summary>
        /// Holds DistanceThreshold as parsed in the constructor; later edits to the string do not
        /// update it.
        /// </summary>
        float distanceThreshold_FL;

        #region Editable properties

        [BlockProperty]
        public string InputDestinations
        {
            get;
            set;
        }

        [BlockProperty]
        public string OutputDestinations
        {
            get;
            set;
        }


        [BlockProperty]
        public string DistanceThreshold
        {
            get;
            set;
        }

        public BT_Action_WeightPositions()
        {
            DefaultName = "Weight Positions";
            shortDescription = "WEIGHT POS";

            InputDestinations = "InputDestinations";
            OutputDestinations = "WeightedDestinations";
            // The threshold is stored as text for the editor, so "3.0" is parsed into
            // distanceThreshold_FL.
            DistanceThreshold = "3.0";
            distanceThreshold_FL = float.Parse(DistanceThreshold);
        }
        
        #endregion
    }
}
