// Stand-in for the Ixtarex engine's spawn point marker (not the engine's source): a place in the
// level where something may appear; Color is the marker's colour in the editor view.
namespace Ixtarex.Engine
{
    public class SpawnPointComponent : Component
    {
        public Color32 Color { get; set; } = Color32.White;
    }
}
