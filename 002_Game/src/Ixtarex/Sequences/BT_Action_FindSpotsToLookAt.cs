using Ixtarex.Engine;
namespace Ixtarex.Sequences
{
	/// <summary>
	/// Behaviour tree block that selects spots to look at from the target spots list.
	/// </summary>
	[SequenceBlock("Find spots to look at", "Behaviour Tree/Actions/Visibility")]
	class BT_Action_FindSpotsToLookAt : BT_ActionBlock
	{

        [BlockProperty]
        public string OutputPositions { get; set; }

        [BlockProperty]
        public string InputPositions { get; set; }

        /// <summary>
        /// Both properties are blackboard key names.
        /// </summary>
        public BT_Action_FindSpotsToLookAt()
        {
            DefaultName = "Find spots to look at";
            shortDescription = "FSPOTS";
            
            OutputPositions = "SelectedSpots";
            InputPositions = "TargetsSpots";
        }

        
	}
}
