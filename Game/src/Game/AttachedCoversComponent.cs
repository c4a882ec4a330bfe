/*
 * Keeps two shield covers attached to the object carrying this component, placed behind it and
 * moved every update, and offers them to cover searches only while the bearer's blackboard reports
 * the shield active. OnStart must run first: it finds the scene's cover environment and nav mesh,
 * takes the bearer's blackboard and creates both covers. OnUpdate then moves them, ActiveCovers
 * filters them, and OnEditorUpdate draws them when ShowDebug is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Ixtarex;
using Ixtarex.Engine.AppFramework;
using Ixtarex.Engine;
using Ixtarex.Engine.EditorROComponentExtensions;
using Ixtarex.Engine.LoggerExt;
using Ixtarex.Engine.Resource;
using Ixtarex.Engine.Resource.Export;
using Ixtarex.Templates;
using Ixtarex.Util;

namespace Game
{
    [Component("AI/Navigation/Attached Covers", false)]
    public class AttachedCoversComponent : Ixtarex.Engine.Component
    {
        /// <summary>
        /// Shield Cover : activable/désactivable avec le bouclier en main
        /// </summary>
        public readonly List<CoverEnvironmentComponent.Cover> Covers = new List<CoverEnvironmentComponent.Cover>();

        /// <summary>
        /// Builds a new list on each read. It is empty while the shield is inactive; otherwise it
        /// holds only the covers whose current location passes the nav-mesh check. Callers may
        /// change the result without touching Covers.
        /// </summary>
        public List<CoverEnvironmentComponent.Cover> ActiveCovers
        {
            get
            {
                List<CoverEnvironmentComponent.Cover> s = new List<CoverEnvironmentComponent.Cover>();
                if (BB.ShieldActive)
                {
                    foreach (var cover in Covers)
                    {
                        if (navMesh.IsOverNavMesh(cover.Location, -1f))
                        {
                            s.Add(cover);
                        }
                    }
                }
                return s;
            }
        }

        #region Private data
        private CoverEnvironmentComponent coverEnv;
        private NavMeshComponent navMesh;
        private BlackBoardComponent BB;
        #endregion // Private data
        
        [Category("Debug")]
        [TemplateIgnore(true)]
        public bool ShowDebug { get; set; }

        #region Event Handlers
        public override void OnStart()
        {
            base.OnStart();
            
            // Get component refs
            coverEnv = World.Root.AllActiveComponents.OfType<CoverEnvironmentComponent>().First();
            // First throws if the world has no active component of the requested type, so a cover
            // environment and a nav mesh must exist when this starts.
            navMesh = World.Root.AllActiveComponents.OfType<NavMeshComponent>().First();
            // The blackboard is the bearer's own: these covers sit on the bearer's object, as the
            // squadmates' cover search and the shield covers' owner expect.
            BB = GameObject.GetComponent<BlackBoardComponent>();

            // Define local covers
            CoverEnvironmentComponent.CoverBehindShield shieldCoverLeft = new CoverEnvironmentComponent.CoverBehindShield(Vector3.Zero, Vector3.Zero, true, true, true, coverEnv, GameObject);
            // Same as the left cover except for the fifth constructor argument; both stay at the
            // origin until the first OnUpdate places them.
            CoverEnvironmentComponent.CoverBehindShield shieldCoverRight = new CoverEnvironmentComponent.CoverBehindShield(Vector3.Zero, Vector3.Zero, true, true, false, coverEnv, GameObject);

            Covers.Add(shieldCoverLeft);
            Covers.Add(shieldCoverRight);
         }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // The component turns itself off instead of retrying every frame.
            if (coverEnv == null || navMesh == null)
            {
                Enabled = false;
                return;
            }

            // Update position, rotation and everything
            Vector3 position = GameObject.WorldPosition - GameObject.Front * coverEnv.ShieldCover_Distance;
            // Example: at the origin facing +Z, with ShieldCover_Distance 1.5 and LookAtHeight_Low
            // 1, both covers sit at (0,0,-1.5) and look at (0,1,0).
            Vector3 lookat = GameObject.WorldPosition + Vector3.Up * coverEnv.LookAtHeight_Low;

            foreach (var cover in Covers)
            {
                cover.Location = position;
                cover.LookAt = lookat;
            }
        }

        public override void OnEditorUpdate()
        {
            base.OnEditorUpdate();

            if (ShowDebug)
            {
                // Draw
                float radius = coverEnv.RadiusTouchCoverSpot + 0.1f; // +0.1f, just for display
                // Uses the same shield test as ActiveCovers, so yellow means cover searches can
                // currently see these covers.
                Color c = (BB.ShieldActive) ? Color.Yellow : Color.Grey;
                
                foreach (var cover in Covers)
                {
                    coverEnv.DrawCover(cover, radius, c, false, true);
                }
           }
        }
        #endregion // Event Handlers
    }
}
