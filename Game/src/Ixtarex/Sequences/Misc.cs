/*
 * Three behaviour-tree action blocks that test a condition and report Success or Failure through
 * SetResult. One checks the player's health ratio against a threshold and looks the player up
 * lazily. One compares the distance between two blackboard positions with a threshold and can
 * write that distance back. One compares two floats with a selectable operator. Each resolves its
 * components in Init and does its test in Run. Run sets a default result first and overwrites it
 * only when the test decides otherwise.
 */
using Ixtarex.Engine;
using System.Linq;
using System.Globalization;
using Game;
using GameMath = Ixtarex.Engine.GameMath;

namespace Ixtarex.Sequences
{
    /// <summary>
    /// Succeeds when the player's health is at least HealthAboveRatio of its maximum, and also
    /// succeeds when no player health component is found.
    /// </summary>
    [SequenceBlock("Check player health", "Behaviour Tree/Actions/Misc")]
    class BT_Action_CheckPlayerHealth : BT_ActionBlock
    {
        World world;
        SequenceComponent secComp;

        [BlockProperty]
        public float HealthAboveRatio
        { get; set; }

        /// <summary>
        /// Stays null until a player character is found; Run retries the lookup on each call while
        /// it is null.
        /// </summary>
        HealthComponent healthComp;

        public BT_Action_CheckPlayerHealth()
        {
            DefaultName = "Check player health";
            shortDescription = "PL HEALTH";

            HealthAboveRatio = 0.5f;
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            secComp = context.GetScriptOwner() as SequenceComponent;
            world = secComp.World;
            findPlayerHealth();
        }

        private void findPlayerHealth()
        {
            // The player is searched for only when there is no multiplayer component or it reports
            // offline; the null-conditional chain turns a missing LevelComponents or a missing
            // component into true.
            if (world.LevelComponents?.GetComponent<MultiplayerComponent>()?.IsOffline ?? true)
            {
                // Takes the first cached character flagged as player; the health component is
                // captured once found, so Run looks again until a player has spawned.
                CharacterCacheComponent.CharacterCacheInfo characterCacheInfo = (world.GetCharacterCache().Characters.FirstOrDefault(x => x.Character.IsPlayer));
                CharacterComponent cc = characterCacheInfo?.Character;
                if (cc != null)
                    healthComp = cc.GetComponent<HealthComponent>();
            }
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Success);
            if (healthComp == null)
                findPlayerHealth();

            if (healthComp != null)
            {
                // Both values are cast to float, so the ratio is computed in floating point.
                // Example: Amount 30 and Max 100 give 0.3, which is below the default 0.5, so
                // Failure; Amount 50 gives exactly 0.5 and stays Success.
                if ( (float)healthComp.Amount / (float)healthComp.Max  < HealthAboveRatio)
                    SetResult(result, BehaviorTreeFlowResult.Failure);
            }
        }

    }

    /// <summary>
    /// Compares the straight-line distance between A_Location and B_Location with the float
    /// resolved from Value. It succeeds for SmallerOrEqual when distance ≤ value and for Greater
    /// when distance &gt; value.
    /// </summary>
    [SequenceBlock("Compare Distance Between Points", "Behaviour Tree/Actions/Misc")]
    class BT_Action_CompareDistanceBetweenPoints : BT_ActionBlock
    {

        [BlockProperty]
        public string A_Location
        { get; set; }

        [BlockProperty]
        public string B_Location
        { get; set; }

        [BlockProperty]
        public string Value
        { get; set; }

        [BlockProperty]
        public string OutputDistance
        { get; set; }

        [BlockProperty]
        public Comparator_t Comparator
        {
            get; set;
        }

        public enum Comparator_t { SmallerOrEqual, Greater };

        BlackBoardComponent.DatedKnowledge A_Location_kn = null;
        BlackBoardComponent.DatedKnowledge B_Location_kn = null;
        BlackBoardComponent.FloatKnowledge Value_kn = null;
        BlackBoardComponent.FloatKnowledge OutputDistance_kn = null;

        /// <summary>
        /// Seeded from the default Value in the constructor, then overwritten by each Run's
        /// extraction before use.
        /// </summary>
        float val;

        BlackBoardComponent BB;

        public BT_Action_CompareDistanceBetweenPoints()
        {
            DefaultName = "Compare distance";
            shortDescription = "COMDIST";

            Comparator = Comparator_t.SmallerOrEqual;
            Value = "5";
            // InvariantCulture makes the decimal separator a dot whatever the machine's locale.
            val = float.Parse(Value, CultureInfo.InvariantCulture);
            OutputDistance = "";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent sequenceComponent = context.GetScriptOwner() as SequenceComponent;
            World world = sequenceComponent.World;
            GameObject gameObject = sequenceComponent.GetGameObject() as GameObject;

            BB = gameObject.GetComponent<BlackBoardComponent>();
        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            // Failure is the default, so a missing blackboard, an unresolvable Value or either
            // unresolvable position all fail.
            SetResult(result, BehaviorTreeFlowResult.Failure);

            if (BB == null)
                return;


            if (!BB.TryToExtractFloat(Value, ref Value_kn, out val))
                return;

            Vector3 A;
            Vector3 B;


            if (BB.TryToExtractPosition(A_Location, ref A_Location_kn, out A, true) && BB.TryToExtractPosition(B_Location, ref B_Location_kn, out B, true))
            {

                // Comparing squared values avoids a square root. Example: A (0,0,0) and B (3,4,0)
                // give 25 against 5×5 = 25, so SmallerOrEqual succeeds and Greater fails. Squaring
                // also makes a negative Value behave like its absolute value.
                float squaredVal = val * val;
                float squaredDist = A.DistanceSq(B);

                if (Comparator == Comparator_t.SmallerOrEqual && squaredDist <= squaredVal)
                {
                    SetResult(result, BehaviorTreeFlowResult.Success);
                }
                else if (Comparator == Comparator_t.Greater && squaredDist > squaredVal) // Greater distance
                {
                    SetResult(result, BehaviorTreeFlowResult.Success);
                }

                // The distance is written whenever both positions resolved, whatever the
                // comparison result; an empty OutputDistance skips both the write and the square
                // root.
                if (OutputDistance != "")
                {
                    float dist = GameMath.Sqrt(squaredDist);
                    BB.AddKnowledge(OutputDistance, ref OutputDistance_kn, dist, -1f);
                }

            }

        }

    }

    /// <summary>
    /// Compares the float from InputValue with TestValue using the selected operator, and succeeds
    /// only when the comparison holds.
    /// </summary>
    [SequenceBlock("Test float", "Behaviour Tree/Blackboard")]
    class BT_Action_TestFloat : BT_ActionBlock
    {

        [BlockProperty]
        public string InputValue { get; set; }

        [BlockProperty]
        public string TestValue { get; set; }

        public enum OperatorType { Greater, Smaller, Equal, GreaterOrEqual, SmallerOrEqual }

        [BlockProperty]
        public string Operator_DISP { get; set; }

        /// <summary>
        /// Stored as an int for the editor; the setter keeps Operator_DISP in step and calls
        /// OnChanged. A value outside OperatorType is stored as -1, which matches no case in Run,
        /// so the block then always fails.
        /// </summary>
        [BlockProperty]
        public int Operator
        {
            get
            {
                return iOperator;
            }
            set
            {
                iOperator = value;

                switch ((OperatorType)value)
                {
                    case OperatorType.Greater:
                        Operator_DISP = "Greater";
                        break;
                    case OperatorType.Smaller:
                        Operator_DISP = "Smaller";
                        break;
                    case OperatorType.Equal:
                        Operator_DISP = "Equal";
                        break;
                    case OperatorType.GreaterOrEqual:
                        Operator_DISP = "Greater Or Equal";
                        break;
                    case OperatorType.SmallerOrEqual:
                        Operator_DISP = "Smaller Or Equal";
                        break;
                    default:
                        Operator_DISP = "Unknown";
                        iOperator = -1;
                        break;
                }
                OnChanged();
            }
        }

        /// <summary>
        /// This initializer is overridden by the constructor, which sets Operator to 0 (Greater)
        /// through the setter.
        /// </summary>
        private int iOperator = 1;

        BlackBoardComponent.FloatKnowledge InputValue_kn = null;
        BlackBoardComponent.FloatKnowledge TestValue_kn = null;

        /// <summary>
        /// TestValue is parsed once in Init. If BlackBoardComponent.TryParse accepts it, that value
        /// is used on every run. Otherwise TestValue is treated as a blackboard name and resolved
        /// on each Run. Changing TestValue after Init is not re-parsed.
        /// </summary>
        bool TestValue_parsed = false;
        float TestValue_value = 0.0f;

        BlackBoardComponent BB;


        public BT_Action_TestFloat()
        {
            DefaultName = "Test float";
            shortDescription = "TEST FL";

            Operator = 0;
            InputValue = "1.0";
            TestValue = "0.5";
        }

        public override void Init(IScriptContext context)
        {
            base.Init(context);
            SequenceComponent sequenceComponent = context.GetScriptOwner() as SequenceComponent;
            GameObject gameObject = sequenceComponent.GetGameObject() as GameObject;

            BB = gameObject.GetComponent<BlackBoardComponent>();

            TestValue_parsed = BlackBoardComponent.TryParse(TestValue, out TestValue_value);

        }

        public override void Run(Connection input, IScriptContext context, RunResult result)
        {
            SetResult(result, BehaviorTreeFlowResult.Failure);

            float val1;
            if (!BB.TryToExtractFloat(InputValue, ref InputValue_kn, out val1))
                return;

            float val2;
            if (TestValue_parsed)
            {
                val2 = TestValue_value;
            }
            else
            {
                if (!BB.TryToExtractFloat(TestValue, ref TestValue_kn, out val2))
                    return;
            }

            // Equal uses exact float equality, so values that differ only by rounding do not
            // match.
            switch ((OperatorType)iOperator)
            {
                case OperatorType.Greater:
                    if (val1 > val2)
                        SetResult(result, BehaviorTreeFlowResult.Success);
                    break;
                case OperatorType.Smaller:
                    if (val1 < val2)
                        SetResult(result, BehaviorTreeFlowResult.Success);
                    break;
                case OperatorType.Equal:
                    if (val1 == val2)
                        SetResult(result, BehaviorTreeFlowResult.Success);
                    break;
                case OperatorType.GreaterOrEqual:
                    if (val1 >= val2)
                        SetResult(result, BehaviorTreeFlowResult.Success);
                    break;
                case OperatorType.SmallerOrEqual:
                    if (val1 <= val2)
                        SetResult(result, BehaviorTreeFlowResult.Success);
                    break;
            }

        }

    }

}
