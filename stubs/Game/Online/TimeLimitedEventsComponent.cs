// Stand-in for the CRM's time-limited events component (not its source): the back end hands a
// user's entity the live events that run for the user. Here the back end's events are the data
// file data/LiveEvents.json: each entry is a social event and its template, whose "type" names the
// game's event class that reads it. An event is finished once its end date has passed on this
// machine's UTC clock. Built into the Game assembly, as it hands out the game's event classes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game;
using Ixtarex.OnlinePlatform;
using Newtonsoft.Json.Linq;

namespace Ixtarex.Engine
{
    [Component("Online Platform/Business/Time Limited Events", false)]
    public class TimeLimitedEventsComponent : CrmBaseComponent
    {
        private readonly List<TimeLimitedEvent> events = new List<TimeLimitedEvent>();

        /// <summary>True until the user's events have been received.</summary>
        public bool IsLoadingEvents { get; private set; } = true;

        public event EventHandler OnEventsReceived;

        /// <summary>Raised with the events whose end date has just passed.</summary>
        public event EventHandler<IEnumerable<TimeLimitedEvent>> OnEventsFinished;

        protected override void Init()
        {
            base.Init();
            var priority = 0;
            foreach (var entry in JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "LiveEvents.json"))).OfType<JObject>())
            {
                var template = entry["template"] as JObject ?? new JObject();
                var type = typeof(TimeLimitedEvent).Assembly.GetType("Game." + template.Value<string>("type"));
                if (type == null || !typeof(TimeLimitedEvent).IsAssignableFrom(type))
                {
                    Log.Warning("no live event type for " + template.Value<string>("type"));
                    continue;
                }
                var tle = (TimeLimitedEvent)Activator.CreateInstance(type);
                if (tle.Initialize(new SocialEvent(entry), priority++, template))
                    events.Add(tle);
            }
            IsLoadingEvents = false;
            OnEventsReceived?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The received events of type T that are running now.</summary>
        public IEnumerable<T> GetInProgressEvents<T>() where T : TimeLimitedEvent
        {
            return events.OfType<T>().Where(x => x.IsInProgress(World)).ToList();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            var finished = events.Where(x => x.EndDate <= DateTime.UtcNow).ToList();
            if (finished.Count == 0)
                return;
            events.RemoveAll(finished.Contains);
            OnEventsFinished?.Invoke(this, finished);
        }
    }
}
