// Stand-in for the Ixtarex engine's materials (not the engine's source): nothing is drawn. A mesh
// or sprite holds materials whose parameters keep the values the game sets; each change writes
// one log line ("material: <object> <parameter>=<value>"), a number as it reads to one decimal.
using System.Collections.Generic;

namespace Ixtarex.Engine
{
    /// <summary>Something drawn with materials (a mesh, a sprite).</summary>
    public interface IMaterialProvider
    {
        IEnumerable<Material> Materials { get; }
    }

    public interface IMaterialParameter
    {
        string Name { get; }
        object Value { get; }
        void SetValue(object value);
    }

    public class Material
    {
        private readonly Dictionary<string, MaterialParameter> parameters = new Dictionary<string, MaterialParameter>();

        public Material(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public IMaterialParameter GetParameter(string name)
        {
            MaterialParameter parameter;
            if (!parameters.TryGetValue(name, out parameter))
                parameters[name] = parameter = new MaterialParameter(this, name);
            return parameter;
        }

        private class MaterialParameter : IMaterialParameter
        {
            private readonly Material material;

            public MaterialParameter(Material material, string name)
            {
                this.material = material;
                Name = name;
            }

            private string shown;

            public string Name { get; private set; }
            public object Value { get; private set; }

            public void SetValue(object value)
            {
                Value = value;
                var text = value is float ? ((float)value).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) : value?.ToString();
                if (text == shown)
                    return;
                shown = text;
                Log.Info("material: " + material.Name + " " + Name + "=" + text);
            }
        }
    }

    /// <summary>A 3D model's renderer: one material, named after its object.</summary>
    public class MeshComponent : Component, IMaterialProvider
    {
        private Material material;

        public IEnumerable<Material> Materials
        {
            get { yield return material ?? (material = new Material(GameObject?.Name)); }
        }
    }
}
