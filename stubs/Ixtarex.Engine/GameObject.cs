// Stand-in for the Ixtarex engine's GameObject (not the engine's source): a node of the scene tree
// with a transform, children and components. It is a routed-event node whose parent is its parent
// object, or the World for a top object.
using System;
using System.Collections.Generic;
using System.Linq;
using Ixtarex.Util;

namespace Ixtarex.Engine
{
    public partial class GameObject : IRoutedEventNode
    {
        private readonly List<GameObject> children = new List<GameObject>();
        private readonly List<Component> components = new List<Component>();
        private RoutedEventNodeHandlers routedEventHandlers;
        private bool enabled = true;

        public GameObject(World world, string name)
        {
            World = world;
            Name = name;
        }

        public World World { get; private set; }
        public string Name { get; set; }
        private GameObject parent;

        /// <summary>Setting it moves the object under another parent (null: out of the tree).</summary>
        public GameObject Parent
        {
            get { return parent; }
            set
            {
                if (value != null)
                    value.AddChild(this);
                else
                {
                    parent?.children.Remove(this);
                    parent = null;
                }
            }
        }
        public bool IsDestroyed { get; private set; }

        IRoutedEventNode IRoutedEventNode.Parent { get { return (IRoutedEventNode)Parent ?? World; } }

        public IRoutedEventNodeHandlers GetRoutedEventNodeHandlers(bool create)
        {
            if (routedEventHandlers == null && create)
                routedEventHandlers = new RoutedEventNodeHandlers();
            return routedEventHandlers;
        }

        // Transform

        public Vector3 LocalPosition { get; set; }
        public Quaternion LocalRotation { get; set; } = Quaternion.Identity;

        public Vector3 WorldPosition
        {
            get { return Parent == null ? LocalPosition : Parent.ObjectToWorld(LocalPosition); }
            set { LocalPosition = Parent == null ? value : Parent.WorldToObject(value); }
        }

        public Quaternion WorldRotation
        {
            get { return Parent == null ? LocalRotation : Parent.WorldRotation * LocalRotation; }
            set { LocalRotation = Parent == null ? value : Parent.WorldRotation.Inverse() * value; }
        }

        public Vector3 Front { get { return WorldRotation * Vector3.Front; } }
        public Vector3 Right { get { return WorldRotation * Vector3.Right; } }
        public Vector3 Up { get { return WorldRotation * Vector3.Up; } }

        public Vector3 ObjectToWorld(Vector3 point) { return WorldPosition + WorldRotation * point; }
        public Vector3 WorldToObject(Vector3 point) { return WorldRotation.Inverse() * (point - WorldPosition); }

        // Hierarchy

        public IEnumerable<GameObject> Children { get { return children.ToList(); } }

        public IEnumerable<GameObject> AllChildren
        {
            get
            {
                foreach (var child in children.ToList())
                {
                    yield return child;
                    foreach (var grandChild in child.AllChildren)
                        yield return grandChild;
                }
            }
        }

        public IEnumerable<GameObject> ParentsAndSelf
        {
            get
            {
                for (var go = this; go != null; go = go.Parent)
                    yield return go;
            }
        }

        public GameObject GetChildByName(string name, bool recursive = true)
        {
            return (recursive ? AllChildren : Children).FirstOrDefault(x => x.Name == name);
        }

        public IEnumerable<GameObject> GetChildrenByName(string name, bool recursive = true)
        {
            return (recursive ? AllChildren : Children).Where(x => x.Name == name).ToList();
        }

        /// <summary>Adds an empty child object.</summary>
        public GameObject AddGameObject(string name)
        {
            var child = new GameObject(World, name);
            AddChild(child);
            return child;
        }

        public void AddChild(GameObject child)
        {
            child.parent?.children.Remove(child);
            child.parent = this;
            children.Add(child);
        }

        // Components

        public IEnumerable<Component> Components { get { return components.ToList(); } }

        public IEnumerable<Component> AllComponents
        {
            get { return components.Concat(AllChildren.SelectMany(x => x.components)).ToList(); }
        }

        public IEnumerable<Component> AllActiveComponents
        {
            get { return AllComponents.Where(x => x.IsActive).ToList(); }
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public IEnumerable<T> GetComponents<T>() where T : class
        {
            return components.OfType<T>().ToList();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            return (T)AddComponent(new T());
        }

        /// <summary>Attaches a component; the World creates and starts it on the next frame.</summary>
        public Component AddComponent(Component component)
        {
            component.GameObject = this;
            components.Add(component);
            return component;
        }

        public void RemoveComponent<T>() where T : Component
        {
            var component = components.OfType<T>().FirstOrDefault();
            if (component != null)
                RemoveComponent(component);
        }

        public void RemoveComponent(Component component)
        {
            if (components.Remove(component))
                component.Destroy();
        }

        // State

        public bool Enabled
        {
            get { return enabled; }
            set { SetEnabled(value); }
        }

        /// <summary>True when this object and all its parents are enabled.</summary>
        public bool Active { get { return !IsDestroyed && ParentsAndSelf.All(x => x.enabled); } }

        public void SetEnabled(bool value)
        {
            if (enabled == value)
                return;
            var wasActive = Active;
            enabled = value;
            var isActive = Active;
            if (wasActive == isActive)
                return;
            foreach (var component in AllComponentsOfSubtree())
            {
                if (!isActive)
                    component.Stop();
                component.Activate(isActive);
            }
        }

        /// <summary>Stops and destroys every component of this object and its children, then unlinks it.</summary>
        public void Destroy()
        {
            if (IsDestroyed)
                return;
            foreach (var component in AllComponentsOfSubtree())
                component.Destroy();
            foreach (var go in AllChildren.ToList())
                go.IsDestroyed = true;
            IsDestroyed = true;
            Parent?.children.Remove(this);
        }

        internal List<Component> AllComponentsOfSubtree()
        {
            var list = new List<Component>(components);
            foreach (var child in children)
                list.AddRange(child.AllComponentsOfSubtree());
            return list;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
