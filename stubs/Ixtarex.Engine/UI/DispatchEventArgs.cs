// Stand-in for the Ixtarex engine's UI event arguments (not the engine's source): the one- and
// two-argument forms under the names the card files use; the UI receives them as JSON.
namespace Ixtarex.Engine
{
    /// <summary>Two arguments of a UI event.</summary>
    public class DispatchEventArgs2<T1, T2> : UIEventParams<T1, T2>
    {
        public DispatchEventArgs2(T1 param1, T2 param2) : base(param1, param2)
        {
        }
    }
}

namespace Ixtarex.UI
{
    /// <summary>One argument of a UI event (the engine's obfuscated name).</summary>
    public class fd<T> : Ixtarex.Engine.UIEventParam<T>
    {
        public fd(T param1) : base(param1)
        {
        }
    }
}
