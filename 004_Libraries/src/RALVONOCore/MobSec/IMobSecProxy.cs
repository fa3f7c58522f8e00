using System;

namespace RALVONOCore.MobSec
{
	/// <summary>
	/// Represents the interface to MobSec: client - single device
	/// </summary>
	public interface IMobSecProxy
	{
		/// <summary>
		/// Returns true when the service is running.
		/// </summary>
		/// <returns></returns>
		bool IsOnline();

		// These objects are passed to PI to inform about an event.
		void CreateEventOnPI(Guid eventGuid, Guid subscriberGuid, int SEC, string dbFormattedCLI, string simPhoneNumber, bool forceSL);

		//
		// SocketCall compatible variant without subscriber ID nor simPhoneNumber.
		//
		void CreateEventOnPI(Guid eventGuid, int SEC, string columnInfo, string dbFormattedCLI, bool forceSL);

		//
		// SocketCall compatible variant with multiple subscribers.
		//
		void CreateMultipleSubscriberEventOnPI(Guid eventGuid, int SEC, string dbFormattedCLI, string receivedCLI, bool forceSL);

		//
		// Attaches any kind of "payload" at the passed event GUID to history.
		void WriteHistoryDetail(Guid eventGuid, int SEC, string payload);

		//
		// Checks the client side queue for the existence of this event ID.
		//
		bool IsEventInUpperList(Guid eventGuid);
	}
}
