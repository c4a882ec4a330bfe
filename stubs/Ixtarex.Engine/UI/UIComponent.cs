// Stand-in for the Ixtarex engine's UI bridge (not the engine's source): no UI is drawn. The
// bridge keeps the native functions the game registers, so the start's `call` line can call them
// by name, and writes each event the game dispatches to the UI as one line "ui: <event> <args>".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Ixtarex.Engine
{
    public partial class UIComponent : Component
    {
        private readonly Dictionary<string, Delegate> nativeFunctions = new Dictionary<string, Delegate>();

        /// <summary>Registers (or replaces) the function the UI calls under that name.</summary>
        public void OverrideNativeFunction(string name, Delegate function, bool mainThread = true, bool async = false)
        {
            nativeFunctions[name] = function;
        }

        public void RemoveNativeFunctionOverride(string name)
        {
            nativeFunctions.Remove(name);
        }

        /// <summary>Sends an event, or a callback's answer, to the UI.</summary>
        public void DispatchEvent(string eventName, object args = null)
        {
            Ixtarex.Log.Writer?.Invoke("ui: " + eventName + (args != null ? " " + Format(args) : ""));
        }

        /// <summary>
        /// Calls a registered native function as the UI would, each text argument converted to the
        /// parameter's type (a JSON object for an object parameter comes as the UI passes it: a
        /// dictionary); trailing arguments left out come as undefined (null, or zero). A function
        /// that throws is logged as an error and answers null.
        /// </summary>
        public object CallNativeFunction(string name, params string[] args)
        {
            Delegate function;
            if (!nativeFunctions.TryGetValue(name, out function))
                throw new ArgumentException("No native function '" + name + "' is registered", nameof(name));
            var parameters = function.Method.GetParameters();
            if (args.Length > parameters.Length)
                throw new ArgumentException(name + " takes " + parameters.Length + " arguments", nameof(args));
            var values = parameters.Select(x => x.ParameterType.IsValueType ? Activator.CreateInstance(x.ParameterType) : null).ToArray();
            for (var i = 0; i < args.Length; i++)
            {
                var type = parameters[i].ParameterType;
                if (type == typeof(object))
                    values[i] = args[i].StartsWith("{") ? JsonConvert.DeserializeObject<Dictionary<string, object>>(args[i]) : args[i];
                else if (!Database.TryConvert(type, args[i], ref values[i]))
                    throw new ArgumentException("'" + args[i] + "' is no " + type.Name, nameof(args));
            }
            try
            {
                return function.DynamicInvoke(values);
            }
            catch (TargetInvocationException e)
            {
                Ixtarex.Log.Error(name + ": " + e.InnerException.Message, null, null, e.InnerException);
                return null;
            }
        }

        /// <summary>The text the UI would receive for a value: its JSON.</summary>
        public static string Format(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }

    /// <summary>One argument of a UI event.</summary>
    public class UIEventParam<T>
    {
        public UIEventParam(T param1)
        {
            Param1 = param1;
        }

        public T Param1 { get; private set; }
    }

    /// <summary>Two arguments of a UI event.</summary>
    public class UIEventParams<T1, T2>
    {
        public UIEventParams(T1 param1, T2 param2)
        {
            Param1 = param1;
            Param2 = param2;
        }

        public T1 Param1 { get; private set; }
        public T2 Param2 { get; private set; }
    }
}
