// Stand-in for the Ixtarex engine's templates (not the engine's source): a template is named by
// its file path; the start registers in code what each path stands for.
namespace Ixtarex.Templates
{
    /// <summary>A reference to a template, by its file path.</summary>
    public class TObject
    {
        private TObject(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; private set; }

        public static TObject FromFile(string path)
        {
            return new TObject(path);
        }

        public override string ToString()
        {
            return SourceName;
        }
    }
}
