/*
 * Lists identifiers for RB2000, numbered from 0 in declaration order.
 */
namespace ProtocolUtilities.RB2000
{
	internal enum CMIs
	{
		HTS2000,
		UNKNOWN_ID1,
		UNKNOWN_ID2,
		HTS3000,
		HTS3100,
		HTS3000UK,
		HTS3050,
		HTS52,
		HTS50,
		HTS62_A0_01,
		HTS62_A0_02,
		HTS61
	}
}
