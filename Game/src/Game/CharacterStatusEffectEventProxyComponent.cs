/*
 * Relays an outside EventHandler into a typed event. Once it is hooked onto an external delegate,
 * each firing raises EffectReceivedExternalEvent carrying this component's EventType and the
 * VfxInfo entry it is linked to.
 */
using System;
using System.ComponentModel;
using Ixtarex.Aspects;
using Ixtarex.Engine;

namespace Game
{
    public class CharacterStatusEffectEventProxyComponent : Ixtarex.Engine.Component
    {
        public enum CharacterStatusEffectEventType
        {
            RestartVfx
        }

        public string EffectName { get; set; }

        public CharacterStatusEffectEventType EventType { get; set; }

        /// <summary>
        /// Set by the owning status effect when this object loads, and cleared when that status
        /// effect is destroyed.
        /// </summary>
        public CharacterStatusEffectComponent.StatusEffectVfx VfxInfo;

        public class EffectReceivedExternalEventArgs : EventArgs
        {
            public readonly CharacterStatusEffectEventType EventType;
            public readonly CharacterStatusEffectComponent.StatusEffectVfx VfxInfo;
            public EffectReceivedExternalEventArgs(CharacterStatusEffectEventType eventType, CharacterStatusEffectComponent.StatusEffectVfx vfxInfo)
            {
                EventType = eventType;
                VfxInfo = vfxInfo;
            }
        }

        public event EventHandler<EffectReceivedExternalEventArgs> EffectReceivedExternalEvent;
        

        public void RegisterExternalEvent(ref EventHandler eventHandler)
        {
            // Combine returns a new delegate, so the caller's field is updated through ref. Remove
            // below matches the same method on this instance and undoes the hookup.
            eventHandler = (EventHandler) Delegate.Combine(eventHandler, new EventHandler(OnExternalEvent));
        }

        public void UnregisterExternalEvent(ref EventHandler eventHandler)
        {
            eventHandler = (EventHandler)Delegate.Remove(eventHandler, new EventHandler(OnExternalEvent));
        }

        void OnExternalEvent(object sender, EventArgs e)
        {
            EffectReceivedExternalEvent?.Invoke(this, new EffectReceivedExternalEventArgs(EventType, VfxInfo));
        }
    }
}
