// Stand-in for Wwise's AkCallbackType (which callbacks a posted event asks for): not its code.
[System.Flags]
public enum AkCallbackType
{
	AK_EndOfEvent = 0x0001
}
