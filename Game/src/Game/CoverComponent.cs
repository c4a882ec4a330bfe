/*
 * Moves a character into and out of cover on each update. While the character requests cover, it
 * holds a present cover taken from a suggested cover, nearby environment covers or squadmates'
 * shield covers, and walks the character to an offset spot beside it. The offset spot is
 * recomputed only when the lean, crouch or side state changes, using sizes from the
 * CoverEnvironmentComponent found at start. Once settled in cover, non-player characters aim
 * through a nested ray provider, and the previous provider is restored when cover is dropped.
 * Equipping or unequipping an energy shield adds or removes this character's attached covers from
 * the environment's dynamic list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ixtarex.Aspects;
using Ixtarex.Engine;
using Ixtarex.Sequences;
using Ixtarex.Templates;
using Game;
using Ixtarex.Collections;

namespace Game
{
    [Component("Game Specific/Character/Cover", false)]
    [Scriptable]
    public class CoverComponent : Component
    {
        public static readonly string BB_Key_RequestCoverPosition = "RequestCoverPosition";
        public static readonly string BB_Key_RequestCoverLookAt = "RequestCoverLookAt";
        public static readonly string BB_Key_CoverState = "CoverState";

        /// <summary>
        /// These are the preferences passed to BestCoverFromPreferences when several covers are in
        /// reach; the left/right preference starts at its enum's default value.
        /// </summary>
        private CoverEnvironmentComponent.UpDownPreference_t upDownPreference = CoverEnvironmentComponent.UpDownPreference_t.Up;
        private CoverEnvironmentComponent.LeftRightPreference_t leftRightPreference;

        [TemplateIgnore(true)]
        public bool ShowPresentCover { get; set; }

        [TemplateIgnore(true)]
        public bool ShowAimRay { get; set; }

        [TemplateIgnore(true)]
        public bool ShowRadiusApproach { get; set; }

        [TemplateIgnore(true)]
        public bool ShowNearCovers { get; set; }

        [TemplateIgnore(true)]
        public bool ShowCharPosition { get; set; }

        [TemplateIgnore(true)]
        public bool ShowLandingRangeMax { get; set; }

        [TemplateIgnore(true)]
        public CoverEnvironmentComponent.LeftRightPreference_t LeftRightPreference
        {
            get { return leftRightPreference; }
            // Changing a preference drops the present cover, so the next OnUpdate searches again
            // and picks with the new preference; setting the same value keeps the cover.
            set
            {
                if (value != leftRightPreference)
                {
                    undoCover();
                    leftRightPreference = value;
                }
            }
        }

        [TemplateIgnore(true)]
        public CoverEnvironmentComponent.UpDownPreference_t UpDownPreference
        {
            get { return upDownPreference; }
            set
            {
                if (value != upDownPreference)
                {
                    undoCover();
                    upDownPreference = value;
                }
            }
        }


        #region Properties and Fields

        /// <summary>
        /// This is non-null exactly while the character holds a cover; only initCharCompForCover
        /// sets it and only undoCover clears it.
        /// </summary>
        private CoverEnvironmentComponent.Cover presentCover = null;
        public CoverEnvironmentComponent.Cover PresentCover
        {
            get { return presentCover; }
        }

        private AttachedCoversComponent attachedCoversComp = null;
        /// <summary>
        /// The energy shield this component is subscribed to; OnEnhancementAdded replaces it and
        /// OnStop unsubscribes from it.
        /// </summary>
        public EnergyShieldComponent ShieldComp = null;

        #endregion

        /// <summary>
        /// This aim provider is swapped into AimComponent while a non-player character sits in
        /// cover. The ray is rebuilt on every read: it starts at the current weapon's firepoint and
        /// points at the blackboard's ClosestTarget raised 1.3 units. A target at (0,0,10) with the
        /// firepoint at (0,1.3,0) gives direction (0,0,1); without a target, the ray follows the
        /// character's front.
        /// </summary>
        public class CoverAimRayProvider : IAimRayProvider
        {

            BlackBoardComponent BB;
            CharacterComponent charComp;

            public CoverAimRayProvider(GameObject gameObject)
            {
                charComp = gameObject.GetComponent<CharacterComponent>();
                BB = gameObject.GetComponent<BlackBoardComponent>();
            }

            /// <summary>
            /// This is kept across reads and passed by ref, so TryToExtractPosition can reuse or
            /// replace it between calls.
            /// </summary>
            BlackBoardComponent.DatedKnowledge ClosestTarget_kn = null;

            public Ray3 AimRay
            {
                get
                {
                    Vector3 origen = charComp.CurrentWeapon.Firepoint.WorldPosition;
                    Vector3 direccion = Vector3.Up;
                    Vector3 targetPos;
                    if (BB.TryToExtractPosition("ClosestTarget", ref ClosestTarget_kn, out targetPos, true))
                    {
                        Vector3 direccionTarget = targetPos + Vector3.Up * 1.3f;
                        direccion = (direccionTarget - origen).GetNormalized();
                    }
                    else
                        direccion = charComp.GameObject.Front;

                    return new Ray3(origen, direccion);
                }
            }

        }

        private AimComponent aimComp;
        private CharacterAnimatorComponent charAnimComp;
        private CharacterComponent charComp;

        private CoverComponent.CoverAimRayProvider AimRayProvider;
        private CoverEnvironmentComponent coverEnvComp;

        /// <summary>
        /// The provider to restore when cover ends; it is first taken in OnStart, then replaced
        /// each time setCoverAimRay swaps the cover provider in.
        /// </summary>
        private IAimRayProvider aimRayProviderPrev;

        private CharacterControllerComponent charControllerComp;

        private SquadMemberComponent squadMemberComp;
        private EnhancementManagerComponent enhancementManagerComp;


        public override void OnStart()
        {
            base.OnStart();

            AimRayProvider = new CoverComponent.CoverAimRayProvider(GameObject);
            charComp = GameObject.GetComponent<CharacterComponent>();
            charAnimComp = GameObject.GetComponent<CharacterAnimatorComponent>();
            aimComp = GameObject.GetComponent<AimComponent>();
            // Captured before any swap, so the original provider can be restored later.
            aimRayProviderPrev = aimComp.AimRayProvider;

            // Takes the first CoverEnvironmentComponent anywhere in the world; OnUpdate
            // dereferences it without a check, so it must exist while this component updates.
            coverEnvComp = World.Root.AllComponents.OfType<CoverEnvironmentComponent>().FirstOrDefault();
            charControllerComp = GameObject.GetComponent<CharacterControllerComponent>();
            // This depends on charComp, which is fetched above.
            squadMemberComp = charComp.SquadMember;
            enhancementManagerComp = GameObject.GetComponent<EnhancementManagerComponent>();
            if (enhancementManagerComp != null)
            {
                // Subscribing here lets the component pick up a shield enhancement whenever one is
                // added later.
                enhancementManagerComp.EnhancementAddedEvent += OnEnhancementAdded;
            }
            attachedCoversComp = GameObject.GetComponent<AttachedCoversComponent>();
        }

        public override void OnStop()
        {
            base.OnStop();
            if (enhancementManagerComp != null)
            {
                enhancementManagerComp.EnhancementAddedEvent -= OnEnhancementAdded;
            }
            if (ShieldComp != null)
            {
                // Also removes the shield subscription made in OnEnhancementAdded, so the shield
                // stops calling into a stopped component.
                ShieldComp.ActiveWeaponChangedEvent -= OnWeaponActiveChangedEvent;
            }
        }

        void OnWeaponActiveChangedEvent(object sender, SpecialWeaponEnhancement.ActiveWeaponChangedEventArgs e)
        {
            if (e.SpecialWeaponActive)
            {
                onEquipShield_CombinedShieldAction();
            }
            else
            {
                onUnequipShield_CombinedShieldAction();
            }
        }

        void OnEnhancementAdded(CharacterEnhancement enhancement)
        {
            // Unsubscribing from the previous shield first means any added enhancement, shield or
            // not, leaves at most one subscription, to the first active EnergyShieldComponent.
            if (ShieldComp != null)
                ShieldComp.ActiveWeaponChangedEvent -= OnWeaponActiveChangedEvent;
            ShieldComp = GameObject.GetComponent<EnhancementManagerComponent>().ActiveEnhancements.OfType<EnergyShieldComponent>().FirstOrDefault();
            if (ShieldComp != null)
            {
                ShieldComp.ActiveWeaponChangedEvent += OnWeaponActiveChangedEvent;
            }
        }

        void onEquipShield_CombinedShieldAction()
        {
            // Publishes all of this character's attached covers, not only the active ones, as
            // dynamic covers that other characters can find.
            if (attachedCoversComp != null)
                coverEnvComp.DynamicCovers.AddRange(attachedCoversComp.Covers);
        }

        void onUnequipShield_CombinedShieldAction()
        {
            // Removes each attached cover one at a time, undoing the equip step.
            if (attachedCoversComp != null)
                foreach (CoverEnvironmentComponent.Cover c in attachedCoversComp.Covers)
                    coverEnvComp.DynamicCovers.Remove(c);
        }

        void setCoverAimRay()
        {
            // The cover provider is swapped in only for non-players and only once; this guard
            // keeps aimRayProviderPrev from being overwritten with the cover provider itself.
            if (!charComp.IsPlayer && aimComp.AimRayProvider != AimRayProvider) //IMPORTANTE: Si hay más de una coverComp la segunda que entre guardará la que configuró la primera
            {
                aimRayProviderPrev = aimComp.AimRayProvider;
                aimComp.AimRayProvider = AimRayProvider;
            }
        }

        void unsetCoverAimRay()
        {
            // Restores only while our provider is still installed, so a provider set by something
            // else in the meantime is left untouched.
            if (!charComp.IsPlayer && aimComp.AimRayProvider == AimRayProvider)
                aimComp.AimRayProvider = aimRayProviderPrev;
        }

        public bool InCover
        {
            get
            {
                return PresentCover != null;
            }
        }

        /// <summary>
        /// Adds everyone in the squad covers, if there are any, to the provided List of Covers
        /// </summary>
        /// <param name="coverList">list which we will add the shields of every squad member to. If the list passed in is null, creates a new list, and changes the reference of coverList param</param>
        private void addShieldCovers(ref List<CoverEnvironmentComponent.Cover> coverList)
        {
            // A null list from the caller, as OnUpdate's out list may be, is replaced through the
            // ref with a new one.
            if (coverList == null)
                coverList = new List<CoverEnvironmentComponent.Cover>();


            if (squadMemberComp.Members != null)
            {
                foreach (GameObject member in squadMemberComp.Members)
                {
                    // The character's own covers are skipped; only other members' active covers
                    // are added.
                    if (member == GameObject)
                        continue;
                    AttachedCoversComponent attachedCover = member.GetComponent<AttachedCoversComponent>();
                    if (attachedCover != null)
                        coverList.AddRange(attachedCover.ActiveCovers);
                }
            }
        }

        private bool isMoving(CharacterControllerComponent charControlComp)
        {
            // Only horizontal velocity counts, so vertical motion alone does not count as moving.
            return charControlComp.Velocity.X != 0 || charControlComp.Velocity.Z != 0;
        }
        
        public override void OnUpdate()
        {
            base.OnUpdate();
            // Drops cover when the request ends, or when the cover is behind a shield whose owner
            // is moving horizontally; charControlComp here is that owner's controller, set in
            // initCharCompForCover.
            if (!charComp.IsRequestingCover || ((presentCover is CoverEnvironmentComponent.CoverBehindShield) && isMoving(charControlComp)))
                undoCover();
            else
            {

                Vector3 origen = GameObject.WorldPosition;
                // The radius is squared so it can be compared with DistanceSq without a square
                // root; for example, a radius of 0.5 gives 0.25, and a cover 0.6 away (0.36)
                // counts as out of reach.
                float radiusTouchCoverSpot = coverEnvComp.RadiusTouchCoverSpot * coverEnvComp.RadiusTouchCoverSpot;

                // Searches when no cover is held or the held one is beyond touch range; within
                // range, the character is treated as settled.
                if (presentCover == null || PresentCover.Location.DistanceSq(origen) > (radiusTouchCoverSpot))
                {
                    if (SuggestedCover != null)
                    {
                        // A suggested cover is taken only when it is farther than touch range;
                        // either way it is consumed once.
                        if (SuggestedCover.Location.DistanceSq(origen) > (radiusTouchCoverSpot))
                            initCharCompForCover(SuggestedCover);
                        SuggestedCover = null;
                    }

                    if (presentCover == null)
                    {
                        List<CoverEnvironmentComponent.Cover> coverList;

                        // Gathers environment covers within touch range, then adds squadmates'
                        // shield covers before choosing by preference.
                        coverEnvComp.NearestCover(origen, coverEnvComp.RadiusTouchCoverSpot, out coverList);
                        addShieldCovers(ref coverList);
                        if (coverList != null && coverList.Count > 0)
                        {
                            int index;
                            // The chosen position is returned through index, which is then read
                            // from coverList.
                            coverEnvComp.BestCoverFromPreferences(coverList, UpDownPreference, LeftRightPreference, out index);
                            CoverEnvironmentComponent.Cover currentCover = coverList[index];
                            initCharCompForCover(currentCover);
                        }
                        else
                            undoCover();
                    }
                }
                else
                {
                    // Within range, the cover aim ray is installed only once the animator reports
                    // the character as in cover.
                    if (charAnimComp.IsInCover)
                        setCoverAimRay();
                }

                // Runs on every update while cover is requested, including the update in which a
                // cover was just chosen.
                updatePosition();
            }
        }

        /// <summary>
        /// Snapshot of the lean, low and side state last used to compute coverPosition_final;
        /// stateHasChanged compares against it.
        /// </summary>
        bool lastLeftCover;
        bool lastLowCover;
        bool lastLeanBack;

        private bool stateHasChanged()
        {
            return lastLeanBack != charComp.LeanBack ||
                   lastLowCover != charComp.IsCrouching ||
                   lastLeftCover != presentCover.IsLeftCover;
        }

        private void savePresentState()
        {
            lastLowCover = presentCover.IsLowCover;
            lastLeanBack = charComp.LeanBack;
            lastLeftCover = presentCover.IsLeftCover;
        }

        /// <summary>
        /// Can be set from outside to steer the next cover choice; OnUpdate consumes and clears it.
        /// </summary>
        public CoverEnvironmentComponent.Cover SuggestedCover = null;
        /// <summary>
        /// The cover whose coverPosition_final is current; DistanceSqToCover reads it.
        /// </summary>
        private CoverEnvironmentComponent.Cover finalPositionCover = null;
        Vector3 coverLookAt_init;
        Vector3 coverPosition_init;
        Vector3 coverPosition_final;

        private void updatePosition()
        {
            if (presentCover != null)
            {
                Vector3 normalB;
                Vector3 crossBToUp;
                float backDistFromWallEdge, slideOffset;

                if (stateHasChanged())
                {
                    // normalB is the flattened direction from the cover location to its look-at
                    // point, and crossBToUp is the sideways axis. With the location at (0,0,0) and
                    // the look-at at (0,0,2), normalB is (0,0,1) and crossBToUp is (1,0,0) under
                    // the standard cross product.
                    normalB = (coverLookAt_init - coverPosition_init).WithUp(0).GetNormalized();
                    crossBToUp = Vector3.Up.Cross(normalB);

                    backDistFromWallEdge = presentCover.IsLowCover ? coverEnvComp.BackDistFromWall_Low : coverEnvComp.BackDistFromWall_High;

                    // Cover height and lean together pick one of four pairs: a distance along
                    // normalB and a sideways slide.
                    if (presentCover.IsLowCover)
                    {
                        if (charComp.LeanBack)
                        {
                            backDistFromWallEdge = coverEnvComp.BackDistFromWall_Low;
                            slideOffset = coverEnvComp.BackSlide_Low;
                        }
                        else
                        {
                            backDistFromWallEdge = coverEnvComp.FrontDistFromWall_Low;
                            slideOffset = coverEnvComp.FrontSlide_Low;
                        }
                    }
                    else
                    {
                        if (charComp.LeanBack)
                        {
                            backDistFromWallEdge = coverEnvComp.BackDistFromWall_High;
                            slideOffset = coverEnvComp.BackSlide_High;
                        }
                        else
                        {
                            backDistFromWallEdge = coverEnvComp.FrontDistFromWall_High;
                            slideOffset = coverEnvComp.FrontSlide_High;
                        }
                    }

                    // Left covers slide the opposite way.
                    if (presentCover.IsLeftCover)
                        slideOffset = -slideOffset;

                    // With distance 0.3, slide 0.2 and the vectors above, the result is
                    // (0.2,0,0.3); a left cover gives (-0.2,0,0.3).
                    coverPosition_final = coverPosition_init + normalB * backDistFromWallEdge + crossBToUp * slideOffset;
                    finalPositionCover = presentCover;
                    // Saving the state here means the spot is not recomputed until lean, crouch or
                    // side changes.
                    savePresentState();
                }


                Vector3 pos = GameObject.WorldPosition;

                // The character moves only while it is more than 0.05 units from the spot (0.0025
                // squared), so it stops once within that tolerance.
                if (pos.DistanceSq(coverPosition_final) > 0.05f * 0.05f)
                {

                    Vector3 normalDif = coverPosition_final - GameObject.WorldPosition;
                    normalDif.Normalize();

                    // Each update walks toward a point AdjustmentSpeed units along the direction;
                    // this is a fixed step that is not scaled by frame time.
                    Vector3 goTo = GameObject.WorldPosition + normalDif * coverEnvComp.AdjustmentSpeed;

                    charControllerComp.WalkTo(goTo);

                }
            }
        }

        public float DistanceSqToCover(CoverEnvironmentComponent.Cover cover)
        {
            // For the cover whose adjusted spot has been computed, the distance is measured to
            // that spot rather than to the cover's raw location.
            if (cover != finalPositionCover)
                return GameObject.WorldPosition.DistanceSq(cover.Location);
            else
                return GameObject.WorldPosition.DistanceSq(coverPosition_final);
        }

        /// <summary>
        /// Holds the shield owner's controller when the present cover is a CoverBehindShield;
        /// OnUpdate uses it to drop cover when the owner moves.
        /// </summary>
        CharacterControllerComponent charControlComp = null;

        private void initCharCompForCover(CoverEnvironmentComponent.Cover cover)
        {
            // State is reset only for a new cover; for the same cover, only the character flags
            // below are refreshed.
            if (PresentCover != cover)
            {
                if (cover is CoverEnvironmentComponent.CoverBehindShield)
                {
                    CoverEnvironmentComponent.CoverBehindShield covBehindShield = (CoverEnvironmentComponent.CoverBehindShield)cover;
                    charControlComp = covBehindShield.Owner.GetComponent<CharacterControllerComponent>();
                }

                presentCover = cover;
                coverPosition_init = cover.Location;
                coverLookAt_init = presentCover.LookAt;
                // Storing negations makes stateHasChanged true on the next updatePosition, which
                // forces the offset spot to be computed for this cover.
                lastLeanBack = !charComp.LeanBack;
                lastLowCover = !charComp.IsCrouching;
                lastLeftCover = !presentCover.IsLeftCover;
            }

            // These flags are copied from the cover on every call, whether or not the cover is
            // new.
            charComp.CoverConfirmed = true;
            charComp.LowCover = PresentCover.IsLowCover;
            charComp.SideCover = PresentCover.IsSideCover;
            charComp.LeftCover = PresentCover.IsLeftCover;
        }


        private void undoCover()
        {
            // Clears the shield owner link, the cover and the confirmation, then restores the
            // previous aim provider.
            charControlComp = null;
            presentCover = null;
            charComp.CoverConfirmed = false;
            unsetCoverAimRay();
        }

        public override void OnEditorUpdate()
        {
            base.OnEditorUpdate();

            // These debug drawings run in OnEditorUpdate and are controlled by the Show flags.
            if (ShowCharPosition)
                DrawDebug.DrawCircle(GameObject.WorldPosition, 0.3f, Color.Yellow);
            if (ShowNearCovers)
                coverEnvComp.ShowNearCovers(GameObject.WorldPosition);
            if (ShowAimRay && aimComp != null && aimComp.AimRayProvider != null)
                DrawDebug.DrawLine(aimComp.AimRayProvider.AimRay.Origin, aimComp.AimRayProvider.AimRay.GetPoint(10f), Color.Magenta);
            // The type test amounts to a null check on presentCover.
            if (ShowPresentCover && presentCover is CoverEnvironmentComponent.Cover)
            {
                float radiusTouchCoverSpot = coverEnvComp.RadiusTouchCoverSpot * coverEnvComp.RadiusTouchCoverSpot;
                float radiusSlowDownToSpot = coverEnvComp.RadiusSlowDownToCoverSpot * coverEnvComp.RadiusSlowDownToCoverSpot;
                float distSq = GameObject.WorldPosition.DistanceSq(presentCover.Location);
                coverEnvComp.DrawCover(presentCover, 0.1f, Color.Yellow, false, true);

                float radius = 1.0f;
                Color color;
                // Green means inside touch range and orange inside slow-down range; red means
                // beyond it, and the circle still shows the slow-down radius.
                if (distSq < radiusTouchCoverSpot)
                {
                    radius = GameMath.Sqrt(radiusTouchCoverSpot);
                    color = Color.Green;
                }
                else if (distSq < radiusSlowDownToSpot)
                {
                    radius = GameMath.Sqrt(radiusSlowDownToSpot);
                    color = Color.Orange;
                }
                else
                {
                    radius = GameMath.Sqrt(radiusSlowDownToSpot);
                    color = Color.Red;
                }

                DrawDebug.DrawCircle(presentCover.Location, radius, color);

                if (ShowCharPosition)
                    DrawDebug.DrawLine(presentCover.Location, GameObject.WorldPosition, Color.Yellow);
            }
        }
    }
}
