// Stand-in for the Ixtarex engine's editor and table attributes (not the engine's source): they
// mark members for the editor and the table loader; the stand-in reads only ColumnName.
using System;

namespace Ixtarex.Engine
{
    /// <summary>The table field a property or field is read from, when it differs from its name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ColumnNameAttribute : Attribute
    {
        public ColumnNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>The list of values the editor offers for a property.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ChoiceAttribute : Attribute
    {
        public ChoiceAttribute(string source)
        {
            Source = source;
        }

        public string Source { get; private set; }
    }

    /// <summary>A method the editor offers as a command on the component.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class VerbAttribute : Attribute
    {
    }

    /// <summary>Whether a component stays in a headless (server-only) world.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class KeepInHeadlessModeAttribute : Attribute
    {
        public KeepInHeadlessModeAttribute(bool keep = true)
        {
            Keep = keep;
        }

        public bool Keep { get; private set; }
    }

    /// <summary>A member the editor shows and the level file sets.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class FieldAttribute : Attribute
    {
    }

    /// <summary>A string member the editor fills with a file path (a template…), from a filter.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class FileNameAttribute : Attribute
    {
        public FileNameAttribute(string description = "All", string filter = "*.*")
        {
            Description = description;
            Filter = filter;
        }

        public string Description { get; private set; }
        public string Filter { get; private set; }
    }

    /// <summary>A string member the editor fills with a sound name.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SoundAttribute : Attribute
    {
    }
}
