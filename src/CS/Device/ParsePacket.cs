/*
 * Declares the callback that receives raw character data, plus two parse-state values.
 */
namespace CS.Device
{
	internal enum EnumMsgProcessState
	{
		msgProcessBegin = 0,
		msgHeaderFound = 1,
	}

	public delegate void ParsePacket(char[] data);
}
