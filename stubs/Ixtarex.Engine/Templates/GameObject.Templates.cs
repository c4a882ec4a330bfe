// Stand-in for the Ixtarex engine's template instancing (not the engine's source): no template
// file is read. The start registers in code, under each template path, what the template holds
// (TemplateBuilders); instancing makes a child object, lets that builder fill it and creates its
// components (OnCreate), which start with the next frame. A template
// that nothing registers (art: meshes, VFX) gives an empty object and one log line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Ixtarex.Templates;

namespace Ixtarex.Engine
{
    [Flags]
    public enum CreateOptions
    {
        None = 0,
        Disabled = 1,
        AutostartComponents = 2,
        AddChild = 4,
        UsePreload = 8,
        VfxPersistent = 16,
        DontCachePath = 32
    }

    public partial class GameObject
    {
        /// <summary>What each template path stands for: fills a new object with its components and children.</summary>
        public static readonly Dictionary<string, Action<GameObject>> TemplateBuilders = new Dictionary<string, Action<GameObject>>(StringComparer.OrdinalIgnoreCase);

        private TObject template;

        /// <summary>The template this object was made from; an object made in code has one with no source file.</summary>
        public TObject Template
        {
            get { return template ?? (template = TObject.FromFile(null)); }
            private set { template = value; }
        }

        /// <summary>Makes a child object from a template, at the position and rotation given (world space).</summary>
        public GameObject AddGameObject(TObject template, string name = null, Vector3? position = null, Quaternion? rotation = null, CreateOptions createOptions = CreateOptions.None)
        {
            var go = AddGameObject(name ?? Path.GetFileNameWithoutExtension(template.SourceName));
            go.Template = template;
            if ((createOptions & CreateOptions.Disabled) != 0)
                go.Enabled = false;
            Action<GameObject> builder;
            if (TemplateBuilders.TryGetValue(template.SourceName, out builder))
                builder(go);
            else
                Log.Info("template: " + template.SourceName);
            if (position.HasValue)
                go.WorldPosition = position.Value;
            if (rotation.HasValue)
                go.WorldRotation = rotation.Value;
            foreach (var component in go.AllComponentsOfSubtree())
                component.Create();
            if ((createOptions & CreateOptions.AutostartComponents) != 0 && go.Active)
            {
                foreach (var component in go.AllComponentsOfSubtree())
                    component.Start();
            }
            return go;
        }

        public GameObject AddGameObjectFromFile(string path, string name = null, Vector3? position = null, Quaternion? rotation = null, CreateOptions createOptions = CreateOptions.None)
        {
            return AddGameObject(TObject.FromFile(path), name, position, rotation, createOptions);
        }

        public Task<GameObject> AddGameObjectFromFileAsync(string path, string name, Vector3? position, Quaternion? rotation, CreateOptions createOptions, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();
            return Task.FromResult(AddGameObjectFromFile(path, name, position, rotation, createOptions));
        }
    }
}
