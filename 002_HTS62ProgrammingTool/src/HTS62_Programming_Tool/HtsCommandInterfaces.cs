/*
 * Defines a contract for commands run asynchronously against a TCPController, and enums for
 * reflash and PIN-change outcomes.
 */
using HTS62_Programming_Tool.Network;

namespace HTS62_Programming_Tool
{
    public interface IASyncHTSCommand
    {
        /// <summary>
        /// TCPController.ExecuteAsync calls this on a new task, passing itself; exceptions are
        /// logged, not rethrown.
        /// </summary>
        void ExecuteAsync(TCPController tcpController);
		
    }

    public enum ReflashInfoStatusEnum
    {
        Undefined = 0,

        Fail,

        Success,

        Incompatible,

        ReconnectCarephone
    }

    public enum ChangePinCodeStatusEnum
    {
        Undefined = 0,

        Fail,

        Success,
    }
}
