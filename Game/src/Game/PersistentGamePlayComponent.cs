using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// The gameplay chosen in the menu for the next match: game mode, match type, operation and
    /// difficulty. It sits on the World's scene objects, so it outlives the level change.
    /// </summary>
    [Component("Game Specific/Gameplay/Persistent GamePlay", false)]
    [KeepInHeadlessMode(true)]
    public class PersistentGamePlayComponent : Component
    {
        public GameMode GameMode { get; private set; }
        public MatchType MatchType { get; private set; }
        public string OperationId { get; private set; }
        public int DifficultyId { get; private set; }

        public void SetPersistentGameMode(GameMode gameMode)
        {
            GameMode = gameMode;
        }

        public void SetPersistentMatchType(MatchType matchType)
        {
            MatchType = matchType;
        }

        public void SetPersistentOperationId(string operationId)
        {
            OperationId = operationId;
        }

        public void SetPersistentDifficultyId(int difficultyId)
        {
            DifficultyId = difficultyId;
        }
    }
}
