/*
 * Holds the outcome of one checked condition: whether it passed, plus an error given both as a
 * localised string ID and as formatted text.
 */
namespace KingdomsRealm
{
    public class EvaluatorConditionResult
    {
        /// <summary>
        /// The private setters are assigned only here, so a result keeps its values once built.
        /// </summary>
        public EvaluatorConditionResult(LocalizedStringID errorID, string formattedError, bool passed)
        {
            ErrorID = errorID;
            Passed = passed;
            FormattedError = formattedError;
        }

        public LocalizedStringID ErrorID            { get; private set; }
        public bool Passed                          { get; private set; }
        public string FormattedError                { get; private set; }
    }
}
