/*
 * Pairs a system event code with a boolean voice flag in one value type.
 */
namespace RALVONOCore
{
	public struct RalvonoSecInfo
	{
		public E_SYSTEM_EVENT_CODE Sec;
		public bool HasVoice;
	}
}
