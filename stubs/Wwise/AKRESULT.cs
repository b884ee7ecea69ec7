// Stand-in for Wwise's AKRESULT (result codes of the sound engine calls): not its code.
public enum AKRESULT
{
	AK_Success = 1,
	AK_Fail = 2
}
