// Stand-in for the Ixtarex engine's localization (not the engine's source): the text of a string
// id in the player's language. No string tables are loaded, so a string id is its own text.
namespace Ixtarex.Engine
{
    public partial class Localization
    {
        /// <summary>The text of locId with its {0}, {1}… replaced by args.</summary>
        public string FormatString(string locId, params object[] args)
        {
            return locId == null ? null : string.Format(locId, args);
        }
    }
}
