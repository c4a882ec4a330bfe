// Stand-in for Xamarin.iOS's MonoTouch.MonoPInvokeCallbackAttribute (not its source): on iOS it
// marks a static method that native code calls back; .NET on this machine needs no such mark.
using System;

namespace MonoTouch
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type delegateType)
        {
            DelegateType = delegateType;
        }

        public Type DelegateType { get; private set; }
    }
}
