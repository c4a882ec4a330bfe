using Ixtarex.Engine.TableLoader;

namespace Game
{
    /// <summary>
    /// One map row: its id and the level it loads.
    /// </summary>
    public class Map : GenericElement<string>
    {
        public string Id { get; set; }
        public string MapPath { get; set; }
    }

    public class MapsCollection : CaseInsensitiveTable<Map>
    {
    }
}
