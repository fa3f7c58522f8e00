using HTS62_Programming_Tool.Network;
using HTS62_Programming_Tool.Properties;
using Provider.ProtocolUtilities;
using Provider.ProtocolUtilities.Frames;

namespace HTS62_Programming_Tool{
	public interface IHTSCommand
    {
        void Execute(TCPController tcpController);
    }
}
