/*
 * Defines the kinds of steps for BS8521, numbered explicitly from zero to six.
 */
namespace ProtocolUtilities.BS8521
{
	public class BS8521DeviceDriverEnum
	{
		public enum StepType
		{
			Nothing = 0,
			ST001_PhoneNumber = 1,
			ST002_CallSequence = 2,
			ST003_2DigitsNumber = 3,
			ST004_DeviceId = 4,
			ST005_PinCode = 5,
			ST006_Bool = 6
		}
	}
}
