/*
 * Declares one step that sends work through a TCPController.
 */
using HTS62_Programming_Tool.Network;
using HTS62_Programming_Tool.Properties;

namespace HTS62_Programming_Tool{
	public interface IHTSCommand
    {
        void Execute(TCPController tcpController);
    }
}
