// Stand-in for the Ixtarex engine's render layers and object saving (not the engine's source):
// nothing is drawn or saved; a layer change writes one log line.
namespace Ixtarex.Engine
{
    public partial class GameObject
    {
        private string renderLayers = "Default";

        /// <summary>The layers the object is drawn in ("Default", "FirstPerson"…).</summary>
        public string RenderLayers
        {
            get { return renderLayers; }
            set
            {
                if (renderLayers == value)
                    return;
                renderLayers = value;
                Log.Info("render layers: " + Name + " " + value);
            }
        }

        /// <summary>Whether the object is written when its scene is saved.</summary>
        public bool CanSave { get; set; } = true;
    }
}
