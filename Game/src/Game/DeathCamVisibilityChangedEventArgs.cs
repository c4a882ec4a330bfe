/*
 * Event payload carrying one read-only visibility flag, fixed at construction.
 */
using System;

namespace Game
{
	public class DeathCamVisibilityChangedEventArgs : EventArgs
	{
		public readonly bool IsVisible;

		public DeathCamVisibilityChangedEventArgs(bool isVisible)
		{
			IsVisible = isVisible;
		}
	}
}
