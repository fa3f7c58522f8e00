/*
 * Declares status values for an SMS modem connection and for a database connection test, plus the
 * setup contracts that an SMS component and a scheduler expose for status, configuration and
 * control.
 */
namespace CTIServerConfig
{
    public enum ConnectionStatus
    {
        Connecting = 1,
        Connected = 2,
        Disconnected = 3,
        GSMNetworkDisconnected = 4
    }

    public interface ISMSSetup
    {
        int SignalLevel { get; }

        ConnectionStatus ConnectionStatus { get; }

        string GetLastError();
        void ApplyConfig();
    }

    public interface ISchedulerSetup
    {
        string Status { get; }

        bool IsDeleteHistoryRunning { get; }

        string RecordingPath { set; }

        void SetLogLevel(int loglevel);
        void Start();
        void Stop();
    }

    public enum enDBConnectionTest
    {
        OnGoing = 0,
        Success = 1,
        Failed = 2,
    }
}
