/*
 * Declares the queries an SMS protocol handler answers: event code, GPS data, battery and
 * location. It also gives a behaviour type that says how the message is handled, and builds
 * request and response texts.
 */
using RALVONOCore;

namespace ProtocolUtilities.common
{
	public enum E_SMS_BEHAVIOR_TYPE
	{
		STANDALONE_EVENT = 0,
		REATTACH_TO_EXISTING_EVENT = 1,
		GPS_COORDINATES_ONLY = 2,
		IGNORE = 3
	}

	public interface ISMSProtocol
	{
		E_SYSTEM_EVENT_CODE GetSystemEventCode();

		bool IsSpeakListen();

		GPSData GetGPSData();

		string GetBatteryLevel();

		string GetLocationInformation();

		E_SMS_BEHAVIOR_TYPE GetBehaviorType();

		string BuildRequestPositionMessage();

		string GetSMSResponse();

		bool SupportVolumeUpDown();

		bool DisplayMissingVoiceAfterTimeout();
	}
}
