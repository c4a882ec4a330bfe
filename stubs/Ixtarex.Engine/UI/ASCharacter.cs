// Stand-in for the Ixtarex engine's Flash bridge objects (not the engine's source): no movie is
// loaded. An ASCharacter is a display object of the UI's movie with named members, a position and
// a rotation; a member clip the game asks for is made empty the first time, a value member holds
// what the game set (none until then), and each method the game invokes writes one log line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Ixtarex.Engine
{
    public class ASCharacter : IDisposable
    {
        private readonly Dictionary<string, object> members = new Dictionary<string, object>();
        private readonly ASCharacter parent;

        public ASCharacter(string name, ASCharacter parent = null)
        {
            Name = name;
            this.parent = parent;
        }

        public string Name { get; private set; }
        public Vector2 Position { get; set; }

        /// <summary>Degrees, clockwise.</summary>
        public float Rotation { get; set; }

        /// <summary>The position in the movie's (stage) coordinates.</summary>
        public Vector2 WorldPosition { get { return parent != null ? parent.LocalToGlobal(Position) : Position; } }

        /// <summary>A point given in this object's coordinates, in the stage's.</summary>
        public Vector2 LocalToGlobal(Vector2 local)
        {
            var radians = Rotation * System.Math.PI / 180.0;
            var cos = (float)System.Math.Cos(radians);
            var sin = (float)System.Math.Sin(radians);
            return WorldPosition + new Vector2(local.X * cos - local.Y * sin, local.X * sin + local.Y * cos);
        }

        /// <summary>A point given in the stage's coordinates, in this object's.</summary>
        public Vector2 GlobalToLocal(Vector2 global)
        {
            var d = global - WorldPosition;
            var radians = -Rotation * System.Math.PI / 180.0;
            var cos = (float)System.Math.Cos(radians);
            var sin = (float)System.Math.Sin(radians);
            return new Vector2(d.X * cos - d.Y * sin, d.X * sin + d.Y * cos);
        }

        public T GetMember<T>(string name)
        {
            object value;
            if (!members.TryGetValue(name, out value) && typeof(T) == typeof(ASCharacter))
                members[name] = value = new ASCharacter(name, this);
            return value is T ? (T)value : default(T);
        }

        /// <summary>A member as a value of the movie (an array of the movie's objects…).</summary>
        public ASValue GetMember(string name)
        {
            object value;
            members.TryGetValue(name, out value);
            return new ASValue(value);
        }

        public void SetMember(string name, object value)
        {
            members[name] = value;
        }

        /// <summary>A method of the movie's object that answers a clip: the clip it answers stays the same.</summary>
        public T InvokeMethod<T>(string name) where T : class
        {
            Log.Info("ui: " + Name + "." + name + "()");
            return GetMember<T>(name);
        }

        public void InvokeMethod(string name, object[] args)
        {
            Log.Info("ui: " + Name + "." + name + "(" + string.Join(", ", args) + ")");
        }

        public void GotoAndStop(int frame)
        {
            // No movie is loaded: there is no frame to show.
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A value of the UI's movie: an array of its objects, or one of them.</summary>
    public class ASValue : IDisposable
    {
        private readonly object value;

        public ASValue(object value)
        {
            this.value = value;
        }

        public int GetArraySize()
        {
            return (value as IList)?.Count ?? 0;
        }

        public ASValue GetArrayElement(int index)
        {
            return new ASValue(((IList)value)[index]);
        }

        public ASCharacter GetCharacter()
        {
            return value as ASCharacter;
        }

        public void Dispose()
        {
        }
    }

    public static class UIComponentFlashExtensions
    {
        private static readonly ConditionalWeakTable<UIComponent, Dictionary<string, ASCharacter>> classes = new ConditionalWeakTable<UIComponent, Dictionary<string, ASCharacter>>();

        /// <summary>The movie's class object of that package and name; the same object each time.</summary>
        public static ASCharacter FindClass(this UIComponent ui, string package, string name)
        {
            var uiClasses = classes.GetOrCreateValue(ui);
            ASCharacter found;
            if (!uiClasses.TryGetValue(package + "." + name, out found))
                uiClasses[package + "." + name] = found = new ASCharacter(name);
            return found;
        }
    }
}
