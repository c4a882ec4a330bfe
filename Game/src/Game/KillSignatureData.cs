using Ixtarex.Engine.TableLoader;

namespace Game
{
    /// <summary>
    /// One kill signature of the catalogue. Members are named as the UI reads them.
    /// </summary>
    public class KillSignatureData : GenericElement<string>
    {
        public string Id => id;

        public string id { get; set; }

        /// <summary>
        /// Avatar, Sound or Background.
        /// </summary>
        public string type { get; set; }
        public string img { get; set; }
        public string locId { get; set; }

        /// <summary>
        /// The colour of a background.
        /// </summary>
        public string value { get; set; }
    }

    public class KillSignaturesCollection : CaseInsensitiveTable<KillSignatureData>
    {
    }
}
