/*
 * A behaviour-tree action scales a character's movement speed by how far it still is from a target
 * distance. Run resolves the end distance, the current distance and a slope, plus an optional
 * minimum speed, through the blackboard. The current distance is either the distance between
 * positions A and B or the DistanceNow value. Run takes the absolute difference and passes it to
 * AdaptSpeed. The resulting speed is either written into the character input's Forward and Strafe
 * along the current velocity direction, or stored under OutSpeed. Init must run first to find the
 * blackboard.
 */
using System;


using Ixtarex.Engine;
using Ixtarex.Engine.ScriptInspect;
using Ixtarex.Sequences;

namespace Ixtarex.Sequences
{
    [SequenceBlock("Set speed according distance", "Behaviour Tree/Actions/Misc")]
    class BT_Action_SetSpeedFromDistance : BT_ActionBlock
    {

        /// <summary>
        /// A field, not a local: the out argument below writes into it. When MinSpeed is empty it
        /// keeps 0, or the value read in an earlier Run.
        /// </summary>
        private float minSpeed = 0.0f; 

        private Game.BlackBoardComponent.FloatKnowledge DistanceEnd_kn = null;
        private Game.BlackBoardComponent.FloatKnowledge DistanceNow_kn = null;
        private Game.BlackBoardComponent.FloatKnowledge Slope_kn = null;
        private Game.BlackBoardComponent.FloatKnowledge MinSpeed_kn = null;
        
        private Game.BlackBoardComponent.DatedKnowledge A_kn = null;
        private Game.BlackBoardComponent.DatedKnowledge B_kn = null;

        private Game.BlackBoardComponent.FloatKnowledge OutSpeed_kn = null;

        public BT_Action_SetSpeedFromDistance()
        {
            this.DefaultName = "speed from distance";
            
            shortDescription = "SP DIST";

            // Slope -1 selects the slow-down branch of AdaptSpeed. An empty MinSpeed skips the
            // minimum-speed lookup.
            Slope = "-1";
            MinSpeed = "";
            DistanceNow = "PresentDistance";
            DistanceEnd = "TargetDistance";
            // An empty A selects the DistanceNow path. When A is set, B must resolve too.
            A = "";
            B = "";
        }

        [BlockProperty]
        [System.ComponentModel.Category("003.Known Distances")]
        public string DistanceEnd { get; set; }

        [BlockProperty]
        [System.ComponentModel.Category("003.Known Distances")]
        public string DistanceNow { get; set; }

        [BlockProperty]
        [System.ComponentModel.Category("005.Known Positions")]
        public string A { get; set; }

        [BlockProperty]
        [System.ComponentModel.Category("005.Known Positions")]
        public string B { get; set; }

        [BlockProperty]
        [System.ComponentModel.Category("008.Misc")]
        public string Slope { get; set; }

        [BlockProperty]
        [System.ComponentModel.Category("008.Misc")]
        public string MinSpeed { get; set; }

        public enum ResultType { ApplyOnInput, WriteInOutSpeed};

        [BlockProperty]
        [System.ComponentModel.Category("010.Output")]
        public ResultType Result { get; set; }

        [BlockProperty]
        [System.ComponentModel.Category("010.Output")]
        public string OutSpeed { get; set; }



        Game.BlackBoardComponent BB = null;



        public override void Init(Ixtarex.Sequences.IScriptContext context)
        {
            base.Init(context);

            SequenceComponent secComp = context.GetScriptOwner() as SequenceComponent;
            World world = secComp.World;

            GameObject gameObject = secComp.GetGameObject() as GameObject;
            this.BB = gameObject.GetComponent<Game.BlackBoardComponent>();
        }


        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure is the default for every lookup that fails before AdaptSpeed.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (this.BB == null)
                return;

            if (this.BB.CharacterInput == null)
                return;

            if (!this.BB.TryToExtractFloat(this.DistanceEnd, ref this.DistanceEnd_kn, out float distanceEnd_f))
            {
                return;
            }

            float distanceNow_f;
            // With A set, the current distance is measured between A and B, and DistanceNow is
            // ignored.
            if (this.A != "")
            {
                Vector3 a_pos, b_pos;
                if (!this.BB.TryToExtractPosition(this.A, ref this.A_kn, out a_pos,false /* compute location */) || !this.BB.TryToExtractPosition(this.B, ref this.B_kn, out b_pos,false /* compute location */))
                {
                    return;
                }

                // distance A => B
                distanceNow_f = a_pos.Distance(b_pos);
            }
            else
            {
                if (!this.BB.TryToExtractFloat(this.DistanceNow, ref this.DistanceNow_kn, out distanceNow_f))
                {
                    return;
                }
            }

            if (!this.BB.TryToExtractFloat(this.Slope, ref this.Slope_kn, out float slope_f))
            {
                return;
            }

            if (this.MinSpeed != "")
            {
                if (!this.BB.TryToExtractFloat(this.MinSpeed, ref this.MinSpeed_kn, out minSpeed))
                    return;
            }

            // Example: DistanceEnd 2 and current distance 5 give distRemain 3. The absolute value
            // makes overshooting count the same as falling short.
            float distRemain = GameMath.Abs(distanceEnd_f - distanceNow_f);

            float finalSpeed;
            // The result only reports AdaptSpeed's verdict. The speed below is still applied or
            // written even when it returned false, in which case it is 0 for a negative slope.
            // Far from the target (speedOut of 1 or more) a moving character keeps a speed of 1.
            if (AdaptSpeed(this.BB.CharacterInput, this.BB.CharacterController, slope_f, distRemain, minSpeed, out finalSpeed))
                SetResult(result, BehaviorTreeFlowResult.Success);
            else 
                SetResult(result, BehaviorTreeFlowResult.Failure);

        
            if(Result == ResultType.ApplyOnInput)
            {
                // A negative speed leaves the input untouched.
                if (finalSpeed >= 0.0f)
                {
                    // Speeds below 0.1 stop the character on both axes.
                    if (finalSpeed < 0.1f)
                    {
                        this.BB.CharacterInput.Writer.Forward = 0.0f;
                        this.BB.CharacterInput.Writer.Strafe = 0.0f;
                    }
                    else
                    {
                        // Keeps the current direction of travel, rescales it to finalSpeed, and
                        // projects it on the character's front and right axes. Example: moving
                        // straight ahead with finalSpeed 0.5 gives Forward 0.5 and Strafe 0.
                        Vector3 velocity = this.BB.CharacterController.Velocity;
                        velocity.Normalize();
                        velocity *= finalSpeed;
                        this.BB.CharacterInput.Writer.Forward = this.BB.Character.GameObject.Front.Dot(velocity);
                        this.BB.CharacterInput.Writer.Strafe = this.BB.Character.GameObject.Right.Dot(velocity);
                    }
                }
            }
            else
            {
                // Same 0.1 cut-off as the applied path; values above it are stored as they are.
                if (finalSpeed < 0.1f)
                    finalSpeed = 0.0f;

                this.BB.AddKnowledge(this.OutSpeed, ref this.OutSpeed_kn, finalSpeed, -1f);

            }

        }
        /// <summary>
        /// A static helper. It reads the input writer and controller velocity only for a negative
        /// slope. A positive slope returns true with speed 1.0. A zero slope returns true with the
        /// remaining distance as the speed.
        /// </summary>
        public static bool AdaptSpeed(Game.CharacterInputComponent charInput, Game.CharacterControllerComponent charControl, float slope, float distRemain, float minSpeed, out float finalSpeed)
        {
            bool retVal = true;

            finalSpeed = 1.0f;

            float inputForward_f = 0;
            float inputStrafe_f = 0;

            // Example: slope -1 and distRemain 0.6 give speedOut 0.6.
            float speedOut = GameMath.Abs(distRemain * slope);

            if (slope < 0) // ralentit à l'approche
            {
                // With a negative slope the speed starts at 0. It is raised in the speedOut < 1
                // branch, or set to 1.0 while still far away and moving.
                finalSpeed = 0.0f;

                inputForward_f = charInput.Writer.Forward;
                inputStrafe_f = charInput.Writer.Strafe;
                // Squared length of the current input. It is compared with squared speeds below.
                float val1 = inputForward_f * inputForward_f + inputStrafe_f * inputStrafe_f;

                // si val1 > 0 le joueur appuie sur une direction
                if (val1 == 0)
                {
                    // No directional input: returns false with speed 0.
                    retVal = false;
                }
                else if (speedOut < 1f) // dans ce cas on reduit la vitesse quand le joueur est pret du point, on compare le carré des input au carré de la vitesse => on definit une vitesse mini
                {
                    // Example: Forward 1, Strafe 0 gives val1 1 > 0.36, so the speed is the larger
                    // of minSpeed and 0.6: 0.6 with minSpeed 0.2, 0.8 with minSpeed 0.8. With
                    // Forward 0.5, val1 0.25 is not above 0.36, so the speed stays 0 and the
                    // result is still true.
                    float val1dist = speedOut * speedOut;

                    if (val1 > val1dist)
                    {
                        if (minSpeed > speedOut)
                            finalSpeed = minSpeed;
                        else
                            finalSpeed = speedOut;
                    }
                }
                else if (charControl.Velocity.LengthSq < 0.001f)
                {
                    // Far from the target but nearly still (squared velocity under 0.001): returns
                    // false with speed 0.
                    retVal = false;
                } 
                else
                {
                    // Still far from the target: no slow-down yet.
                    finalSpeed = 1.0f;
                }
            }
            else if (slope == 0) // constant speed to approch target : remaining distance = approaching speed
            {
                // Example: distRemain 3 gives speed 3. distRemain 0.05 gives 0.05, which the 0.1
                // cut-off in Run turns into a stop.
                finalSpeed = distRemain;
            }


            return retVal;
        }

    }
}
