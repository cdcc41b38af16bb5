/// <summary>
/// Lists task kinds, from eating through raising a child, plus None.
/// </summary>
public enum TaskType
{
	Eat,
	FindFemale,
	MoveFemaleToHome,
	MakeAChild,
	GrowAChild,
	GetChildToAGroup,
	None
}
