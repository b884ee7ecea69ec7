/// <summary>
/// Sets quest objective flow as None (0), Ordered (1) or Unordered (2).
/// </summary>
public enum QuestObjectivesSetFlowType
{
	None,
	Ordered,
	Unordered
}
