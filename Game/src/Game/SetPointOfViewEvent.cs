/*
 * Keeps an ordered list of async point-of-view callbacks and runs them one after another. Add
 * throws on a null callback or on one equal to a callback already in the list, while Remove
 * ignores null. InvokeAsync loops over a snapshot, so changes made during a run apply only to the
 * next run. It awaits each handler before checking cancellation, and once cancellation is seen the
 * remaining handlers are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Game
{
	public class SetPointOfViewEvent
	{
		private readonly List<Func<PointOfViewConfig, CancellationToken, Task>> invocationList = new List<Func<PointOfViewConfig, CancellationToken, Task>>();
		
		public void Add(Func<PointOfViewConfig, CancellationToken, Task> callback)
		{
			if (callback == null)
				throw new NullReferenceException("callback is null");

			if (invocationList.Contains(callback))
				throw new InvalidOperationException("Adding same SetPointOfView event twice");

			invocationList.Add(callback);
		}
		
		public void Remove(Func<PointOfViewConfig, CancellationToken, Task> callback)
		{
			if (callback == null)
				return;

			invocationList.Remove(callback);
		}

		public async Task InvokeAsync(PointOfViewConfig config, CancellationToken ct)
		{
			foreach (var handler in invocationList.ToArray())
			{
				await handler(config, ct);
				ct.ThrowIfCancellationRequested();
			}
		}
		
	}
}
