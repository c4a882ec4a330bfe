// Stand-in for the Ixtarex engine's localization (not the engine's source): the event that tells
// of a change of the player's language. Nothing changes the language in this stand-in.
namespace Ixtarex.Engine
{
    public struct Language
    {
        public string LanguageCode { get; set; }
    }

    public struct Culture
    {
        public Language Language { get; set; }
    }

    public delegate void LanguageChangedHandler(Culture? from, Culture to);

    public partial class Localization
    {
        public event LanguageChangedHandler LanguageChanged;
    }
}
