/*
 * Event data pairing the capturing character with the uphold token component; both fields are
 * readonly, so they stay fixed once the constructor assigns them.
 */
using System;

namespace Game
{
    public class EnteredUpholdTokenEventArgs : EventArgs
    {
        public readonly UpholdTokenComponent UpholdToken = null;
        public readonly CharacterComponent Capturer;
        public EnteredUpholdTokenEventArgs(CharacterComponent capturer, UpholdTokenComponent upholdToken)
        {
            Capturer = capturer;
            UpholdToken = upholdToken;
        }
    }
}
