/*
 * Event arguments reporting elixir gains, with the amount held in the base class and each subclass
 * adding the cause: a kill or assist carries the victim, a defense carries the victim and the
 * capture zone, and a capture carries only the zone. A handler can test the runtime type to tell
 * the causes apart.
 */
namespace Game
{
    class ElixirGainedEventArgs : System.EventArgs
	{
        /// <summary>
        /// Readonly and set only by the constructor, as are every subclass field.
        /// </summary>
        public readonly float ElixirGain;

        public ElixirGainedEventArgs(float elixirGain)
		{
            ElixirGain = elixirGain;
        }
    }

    class ElixirGainedByKillEventArgs : ElixirGainedEventArgs
    {
        public readonly CharacterComponent Victim;

        public ElixirGainedByKillEventArgs(float elixirGain, CharacterComponent victim) : base(elixirGain)
        {
            Victim = victim;
        }
    }

    class ElixirGainedByAssistEventArgs : ElixirGainedEventArgs
    {
        public readonly CharacterComponent Victim;

        public ElixirGainedByAssistEventArgs(float elixirGain, CharacterComponent victim) : base(elixirGain)
        {
            Victim = victim;
        }
    }

    /// <summary>
    /// Carries both references because the gain depends on a victim and a zone together.
    /// </summary>
    class ElixirGainedByDefenseEventArgs : ElixirGainedEventArgs
    {
        public readonly CharacterComponent Victim;
        public readonly CaptureZoneComponent CaptureZone;

        public ElixirGainedByDefenseEventArgs(float elixirGain, CharacterComponent victim, CaptureZoneComponent captureZone) : base(elixirGain)
        {
            Victim = victim;
            CaptureZone = captureZone;
        }
    }

    class ElixirGainedByCaptureEventArgs : ElixirGainedEventArgs
    {
        public readonly CaptureZoneComponent CaptureZone;

        public ElixirGainedByCaptureEventArgs(float elixirGain, CaptureZoneComponent captureZone) : base(elixirGain)
		{
            CaptureZone = captureZone;
        }
    }
}
