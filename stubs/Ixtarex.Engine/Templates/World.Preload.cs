// Stand-in for the Ixtarex engine's template preloading (not the engine's source): the engine
// loads a template's files ahead and keeps instances ready; here templates are built in code, so
// preloading only writes one log line with how many instances were asked for.
using Ixtarex.Templates;

namespace Ixtarex.Engine
{
    public partial class World
    {
        public void Preload(TObject template, int count)
        {
            Log.Info("preload: " + template.SourceName + " x" + count);
        }
    }
}
