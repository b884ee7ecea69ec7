
/// <summary>
/// Names the 15 masters as values 0 to 14; None is 15 and Count is also 15.
/// </summary>
public enum MasterType
{
	Priest,
	Overseer,
	OldSeaCaptain,
	RecruitingSergeant,
	Surveyor,
	FrenchCarpenter,
	Ferryman,
	MasterBrewer,
	PictWarchief,
	Gambler,
	KnightInstructor,
	IrrigationMaster,
	Bishop,
	Hunter,
	Shepherd,
	None,
	Count = 15
}
