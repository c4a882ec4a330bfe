/*
 * Event data that carries a single PointOfView value for change notifications.
 */
using System;

namespace Game
{
	public class PointOfViewChangedArgs : EventArgs
	{
		public readonly PointOfView PointOfView;

		public PointOfViewChangedArgs(PointOfView pov)
		{
			PointOfView = pov;
		}
	}
}
