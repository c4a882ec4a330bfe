// Stand-in for the Ixtarex engine's UI bridge (not the engine's source): while a screen of the UI
// wants its data kept fresh, the bridge asks the game for it once a second of game time.
using System;

namespace Ixtarex.Engine
{
    public partial class UIComponent
    {
        private event EventHandler refreshCallbacks;
        private Time nextRefresh;

        /// <summary>Starts (toggle true) or stops the UI's periodic refresh calls to handler.</summary>
        public void ToggleUIRefreshCallback(EventHandler handler, bool toggle)
        {
            refreshCallbacks -= handler;
            if (toggle)
                refreshCallbacks += handler;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (World.TotalTime < nextRefresh)
                return;
            nextRefresh = World.TotalTime + Time.FromSeconds(1);
            refreshCallbacks?.Invoke(this, EventArgs.Empty);
        }
    }
}
