/*
 * Turns elapsed real time into a number of fixed-length steps to run. Update adds the elapsed time
 * to TotalTime and returns how many whole DeltaTime steps have passed beyond those already counted
 * in TotalFrames, carrying the remainder into the next call. When more than MaxFramesPerUpdate
 * steps are due, it returns the cap and clears both totals, dropping the backlog. Setting a
 * different DeltaTime or FrameRate also clears them.
 */
using System;

namespace Ixtarex.Util
{
    public class FrameRegulator
    {
        private float deltaTime = 1.0f/20.0f;

        public int MaxFramesPerUpdate { get; set; } = 4;

        public float DeltaTime
        {
            get { return deltaTime; }
            set
            {
                if (deltaTime != value)
                {
                    if (value <= 0)
                        throw new ArgumentOutOfRangeException();
                    deltaTime = value;
                    Reset();
                }
            }
        }

        public float FrameRate
        {
            get { return 1.0f/DeltaTime; }
            set
            {
                if (value <= 0)
                    throw new ArgumentOutOfRangeException();
                DeltaTime = 1.0f/value;
            }
        }

        public int TotalFrames { get; private set; }
        public float TotalTime { get; private set; }

        public void Reset()
        {
            TotalFrames = 0;
            TotalTime = 0;
        }

        public int Update(float deltaTime)
        {
            TotalTime += deltaTime;

            // With DeltaTime 0.05, a TotalTime of 0.12 and no counted frames gives 2. Adding 0.04
            // then gives (0.16 - 0.10) / 0.05 = 1.2, which truncates to 1.
            var frameCount = (int) ((TotalTime - TotalFrames*DeltaTime)/DeltaTime);
            TotalFrames += frameCount;

            // Do not update too many frames
            if (frameCount > MaxFramesPerUpdate)
            {
                frameCount = MaxFramesPerUpdate;
                Reset();
            }

            return frameCount;
        }
    }
}
