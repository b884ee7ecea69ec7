/*
 * Runs a PlayerActionEvaluator once and keeps its outcome in read-only properties, so callers can
 * check whether the action passed and read the evaluator's failure details: the first error, the
 * blocking cells and cost, and the cells to pan to, select or pick up. Per-condition results are
 * gathered only when the caller asks for them.
 */
using System.Collections.Generic;

namespace KingdomsRealm
{
    public class PlayerActionEvaluatorResult
    {
        private readonly List<EvaluatorConditionResult> m_conditionResults = new List<EvaluatorConditionResult>();

        // When includeAllErrors is false, the condition results list stays empty.
        public PlayerActionEvaluatorResult(PlayerActionEvaluator evaluator, bool includeAllErrors)
        {
            // The evaluator's other fields are read only after Evaluate returns, so the properties
            // below reflect this evaluation.
            EvaluationResult evalResult = evaluator.Evaluate(includeAllErrors ? m_conditionResults : null);

            // Any result other than Pass makes CanPerform false, not just one particular failure
            // value.
            CanPerform = (evalResult == EvaluationResult.Pass);
            PanToOnFail = evaluator.PanToOnFail;
            SelectOnFail = evaluator.SelectOnFail;
            ForcePickup = evaluator.ForcePickup;
            Capable = evaluator.Capable;
            FirstError = evaluator.FirstError;
            BlockingCells = evaluator.BlockingCells;
            BlockingLower = evaluator.BlockingLower;
            BlockingCost = evaluator.BlockingCost;
        }

        public bool CanPerform                      { get; private set; }
        public bool Capable                         { get; private set; }
        public bool BlockingLower                   { get; private set; }
        public HashSet<GridCell> BlockingCells      { get; private set; }
        public ConstructionCost BlockingCost        { get; private set; }
        public string FirstError                    { get; private set; }

        /// <summary>
        /// Exposes the same list instance that was handed to Evaluate, so callers see it and can
        /// change it directly.
        /// </summary>
        public List<EvaluatorConditionResult> ConditionResults { get { return m_conditionResults; } }
        public GridCell PanToOnFail                 { get; private set; }
        public GridCell SelectOnFail                { get; private set; }
        public GridCell ForcePickup                 { get; private set; }
    }
}
