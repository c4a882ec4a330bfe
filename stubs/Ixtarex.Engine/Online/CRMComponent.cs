// Stand-in for the CRM service's campaign component (not its source): the CRM decides when a
// campaign's actions are due at a pointcut (a place in the game) and pushes them to the user's
// entity with TriggerPointcut. The back end's campaigns are the data file data/CrmCampaigns.json
// (id, pointcut, action type, popup id, priority); those of the "session_start" pointcut are
// pushed once the user's entity has started. Closed popups are only logged.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Ixtarex.Engine
{
    [Component("Online Platform/Business/CRM", false)]
    public class CRMComponent : CrmBaseComponent
    {
        public class Condition
        {
            public string LValueName { get; set; }
            public string Op { get; set; }
            public string RValueStr { get; set; }
        }

        /// <summary>The conditions that made an action due.</summary>
        public class ConditionGroup
        {
            public List<Condition> Conditions { get; set; } = new List<Condition>();
        }

        /// <summary>An action due at a pointcut; a handler that cannot take it clears Handled.</summary>
        public class TriggeredAction
        {
            public PointCutAction Action { get; set; }
            public ConditionGroup Condition { get; set; } = new ConditionGroup();
            public bool Handled { get; set; } = true;
        }

        public class Pointcut
        {
            public string Location { get; set; }
        }

        public class PointcutActionTriggeredArgs : EventArgs
        {
            public Pointcut Pointcut { get; set; }
            public List<TriggeredAction> Actions { get; set; }
        }

        public event EventHandler<PointcutActionTriggeredArgs> PointcutActionTriggered;

        /// <summary>The session starts: the campaigns due at its start are pushed.</summary>
        public override void OnPostStart()
        {
            base.OnPostStart();
            var due = JArray.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", "CrmCampaigns.json"))).Where(x => (string)x["pointcut"] == "session_start");
            TriggerPointcut("session_start", due.Select(x => new TriggeredAction { Action = new PointCutAction { Id = (string)x["id"], Type = (string)x["type"], PopupId = (string)x["popup_id"], Priority = (int)x["priority"] } }).ToArray());
        }

        /// <summary>The CRM reached the pointcut at location with these actions due.</summary>
        public void TriggerPointcut(string location, params TriggeredAction[] actions)
        {
            PointcutActionTriggered?.Invoke(this, new PointcutActionTriggeredArgs { Pointcut = new Pointcut { Location = location }, Actions = actions.ToList() });
        }

        public void PopupClosed(string popupId)
        {
            Log.Info("crm: popup closed " + popupId);
        }
    }

    /// <summary>A campaign's action: its type ("popup"…), the popup it shows and its priority.</summary>
    public class PointCutAction
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string PopupId { get; set; }
        public int Priority { get; set; }
        public bool Offline { get; set; }
    }
}
