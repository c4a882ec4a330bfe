// Stand-in for the Ixtarex engine's template preloading (not the engine's source): the engine
// loads a template's files ahead and keeps instances ready; here templates are built in code, so
// preloading only records how many instances were asked for and writes one log line.
using System.Collections.Generic;
using Ixtarex.Templates;

namespace Ixtarex.Engine
{
    public partial class World
    {
        /// <summary>How many instances of each template were preloaded.</summary>
        public Dictionary<string, int> PreloadedTemplates { get; } = new Dictionary<string, int>();

        public void Preload(TObject template, int count)
        {
            PreloadedTemplates[template.SourceName] = count;
            Log.Info("preload: " + template.SourceName + " x" + count);
        }
    }
}
