using Ixtarex.Engine;

namespace Game
{
    /// <summary>
    /// Plays a merc's voice lines in the menu: when the merc levels up, is selected or is
    /// unlocked. Each sound name is a format filled with the merc id.
    /// </summary>
    [KeepInHeadlessMode(false)]
    [Component("Game Specific/MetaGame/Menu VO", false)]
    public class MenuVOComponent : Component
    {
        [Sound]
        public string LevelUpVO { get; set; } = "VO/Mercs/{0}/LevelUp";
        [Sound]
        public string SelectionVO { get; set; } = "VO/Mercs/{0}/Selection";
        [Sound]
        public string UnlockVO { get; set; } = "VO/Mercs/{0}/Unlock";

        public void PlayCharacterLevelUpVO(string mercId)
        {
            Play(LevelUpVO, mercId);
        }

        public void PlayCharacterSelectionVO(string mercId)
        {
            Play(SelectionVO, mercId);
        }

        public void PlayCharacterUnlockVO(string mercId)
        {
            Play(UnlockVO, mercId);
        }

        private void Play(string sound, string mercId)
        {
            if (!string.IsNullOrEmpty(mercId))
                World.Audio.PlaySound(GameObject, string.Format(sound, mercId));
        }
    }
}
