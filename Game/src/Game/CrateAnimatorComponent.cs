/*
 * Drives a crate model's animator and reacts when the crate opens. CrateAnimatorProxy caches the
 * indexes of the isReady and isOpening animator variables and turns the animator's "open" event
 * into OpenEvent. The component builds the proxy in OnStart from a child object found by name, and
 * its verbs set the two booleans. When the open event fires, it starts the main menu's
 * "CrateOpening" animation in the crate's color and plays the matching background screen effect.
 */
namespace Game
{
    using Ixtarex.Engine;
    using Ixtarex.OnlinePlatform.Shared;
    using Ixtarex.Util;
    using Ixtarex.Aspects;

    internal class CrateAnimatorProxy
    {
        public AnimatorComponent animator;

        // All variables index
        int isReady;
        /// <summary>
        /// The indexes are looked up once in the constructor, so setting a value later does not
        /// search by name again.
        /// </summary>
        int isOpening;

        /// <summary>
        /// Both properties only have setters, and each writes straight to the animator through the
        /// cached index.
        /// </summary>
        public bool IsReady
        {
            set { this.animator.SetBoolValue(this.isReady, value); }
        }
        public bool IsOpening
        {
            set { this.animator.SetBoolValue(this.isOpening, value); }
        }

        /// <summary>
        /// Every animator event arrives here, and only the one named "open" is forwarded, reaching
        /// OpenEvent only when it has subscribers.
        /// </summary>
        void OnEvent(object sender, AnimatorEventArgs animatorEvent)
        {
            switch (animatorEvent.Name)
            {
                case ("open"):
                    if (this.OpenEvent != null)
                        this.OpenEvent();
                    break;
            }
        }

        public event System.Action OpenEvent;

        // Contructor, init animator proxy
        public CrateAnimatorProxy(AnimatorComponent animator)
        {
            this.animator = animator;

            // Setup variables
            isReady = animator.GetVariableIndex("isReady");
            isOpening = animator.GetVariableIndex("isOpening");

            // Setup events
            animator.EventHandlers += this.OnEvent;
        }
    }

    [Component("Game Specific/MetaGame/CrateAnimator", false)]
    public class CrateAnimatorComponent : Ixtarex.Engine.Component, IFastAccess
    {
        /// <summary>
        /// This is the name of the descendant object that carries the AnimatorComponent, and the
        /// search for it includes the whole child tree.
        /// </summary>
        public string bdaeObjectName { get; set; } = "CrateModel";

        CrateAnimatorProxy animatorProxy;

            /// <summary>
            /// The verbs use animatorProxy, so AnimateReady and AnimateOpen must be called after
            /// OnStart has run.
            /// </summary>
            public override void OnStart()
            {
                animatorProxy = new CrateAnimatorProxy(
                    GameObject.GetChildByName(bdaeObjectName, true).GetComponent<Ixtarex.Engine.AnimatorComponent>());

                if (animatorProxy != null)
                {
                    animatorProxy.OpenEvent += onOpen;
                }
            }

            public override void OnStop()
            {
                base.OnStop();

                // Unsubscribing keeps a stopped component from reacting to later open events from
                // the same animator.
                if (animatorProxy != null)
                {
                    animatorProxy.OpenEvent -= onOpen;
                }
            }

            void onOpen()
            {
                // Each lookup uses a null-conditional operator, so a missing main menu or a
                // missing component leaves the result null instead of throwing.
                GameObject mainMenuObject = UISceneExtentions.GetMainMenu(World);

                MainMenuComponent mm = mainMenuObject?.GetComponent<MainMenuComponent>();
                Menu3DLoaderComponent menuLoader = mainMenuObject?.GetComponent<Menu3DLoaderComponent>();

                AssetsBackgroundVfxComponent VfxBackground =
                        mm?.BackgroundStageGameObject.GetChildByName("Vfx", true)?.GetComponent<AssetsBackgroundVfxComponent>();

                // The open event is ignored unless both the menu loader and the background effect
                // component are found.
                if (menuLoader == null || VfxBackground == null)
                    return;

                // The crate's object name is the key that GetCrateColor uses to pick the animation
                // color.
                string name = this.GameObject.Name; // Name of the crate

                menuLoader.TriggerAnimation(
                          "CrateOpening",
                          this.GameObject,
                          menuLoader.GetCrateColor(name),
                          true);

                VfxBackground.NativePlayBackgroundScreenVfx(
                      "CrateOpening");
            }

            [Verb]
            public void AnimateReady()
            {
                animatorProxy.IsReady = true;
            }

            [Verb]
            public void AnimateOpen()
            {
                animatorProxy.IsOpening = true;
            }
        }
    }
