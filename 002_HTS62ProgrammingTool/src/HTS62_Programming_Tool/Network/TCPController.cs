using System;
using System.Net.Sockets;
using System.Net;
using System.Timers;
using System.Threading;
using System.Text;
using Common;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace HTS62_Programming_Tool.Network
{
    /// <summary>
    /// TCP Controller for Shell communication
    /// </summary>
    public class TCPController : IDisposable
    {
        #region consts / enums / types

        /// <summary>
        /// Port for shell communication
        /// </summary>
        public const int SHELL_PORT = 10025;

        public delegate void IPEventHandler(IPAddress ipAddress);

        public delegate void IPConnectingEventHandler(IPAddress ipAddress, bool visibleViaUDP);

        public delegate void DataEventHandler(byte[] data);

        #endregion consts / enums / types

        #region events

        /// <summary>
        ///  Fires when socket has connected
        /// </summary>
        public event IPEventHandler OnConnectionEstablished;

        /// <summary>
        ///  Fires when socket has disconnected
        /// </summary>
        public event IPEventHandler OnConnectionLost;

        /// <summary>
        ///  Fires when socket has had a failed attempt to connect
        /// </summary>
        public event IPEventHandler OnConnectionFailed;

        /// <summary>
        ///  This event is fired while retrying to connect
        /// </summary>
        public event IPConnectingEventHandler OnConnecting;

        /// <summary>
        ///  Data received
        /// </summary>
        public event DataEventHandler OnDataReceived;

        /// <summary>
        ///  I Sent!
        /// </summary>
        public event DataEventHandler OnDataSent;

        #endregion events

        #region properties

        /// <summary>
        ///  Are we currently connected or not
        /// </summary>
        public bool IsConnected
        {
            get { return m_isConnected; }
            // Only the connect, receive and send callbacks and Disconnect change the connection
            // state.
            private set
            {
                m_isConnected = value;
                // in case of disconnecting event is received, then signal execution for possible loops
                if (!value)
                    m_waitForDisconnectionEvent.Set();
            }
        }

        #endregion properties

        #region private members

        /// <summary>
        ///  Timeout for SendAndWait for short commands (ie. NEW, LFC, etc)
        /// </summary>
        private static readonly double NORMAL_RESPONSE_TIMER_DURATION = 250; // e.g when connecting

        /// <summary>
        ///  Timeout for SendAndWait for long commands (ie. FWP, RBT, etc)
        /// </summary>
        private static readonly double LONG_RESPONSE_TIMER_DURATION = 2000; // e.g when changing frequency
        /// <summary>
        /// The worker sleeps this long after every pass, even when the queue is empty, so a queued
        /// command can wait about 100 ms before it is sent.
        /// </summary>
        public static readonly int COMMANDS_PROCESSING_WORKER_WAITING_TIME = 100;

        /// <summary>
        /// For commands processing queue handling
        /// </summary>
        private static object m_commandExecutionLock = new object();

        /// <summary>
        ///  TcpClient
        /// </summary>
        private TcpClient m_client;

        /// <summary>
        ///  Target IP address for the socket
        /// </summary>
        private IPAddress m_target;

        /// <summary>
        ///  Connected flag
        /// </summary>
        private bool m_isConnected;

        /// <summary>
        ///  Connecting flag
        /// </summary>
        private bool m_isConnecting;

        /// <summary>
        ///  Start time of the connection attempt
        /// </summary>
        private DateTime m_connectingSince = DateTime.MinValue;

        /// <summary>
        ///  Timeout to consider a connection attempt failed
        /// </summary>
        private int m_connectingTimeoutInSec;

        /// <summary>
        ///  Local receive buffer
        /// </summary>
        private byte[] m_buffer = new byte[4096];

        /// <summary>
        ///  Local buffer for received data
        /// </summary>
        private string m_receivedData = string.Empty;

        /// <summary>
        ///  Wait event
        /// </summary>
        private AutoResetEvent m_waitingForResponseEvent = new AutoResetEvent(false);

        /// <summary>
        /// Signals the end of an answer when no more data is received
        /// </summary>
        private System.Timers.Timer m_timer;

        

        /// <summary>
        /// Wait event for disconnection. This is useful for recalling the successive function only when disconnected from the previous one.
        /// </summary>
        private ManualResetEvent m_waitForDisconnectionEvent = new ManualResetEvent(false);

        /// <summary>
        /// Checked by the worker loop, which ends after its current sleep once Dispose sets this.
        /// </summary>
        private bool m_isDisposed = false;

        private List<HTSCommand> m_commandQueue = new List<HTSCommand>();

        private Task m_commandProcessingTask;
        /// <summary>
        /// Set only while the worker is sending this command, so DataReceived can ask it whether
        /// the answer is complete; null means incoming data only restarts the silence timer.
        /// </summary>
        private HTSCommand m_currentCommand;
        #endregion private members

        public TCPController()
        {
            // Starts at the 250 ms quiet gap; a response is treated as finished when no data
            // arrives for one interval.
            m_timer = new System.Timers.Timer(NORMAL_RESPONSE_TIMER_DURATION);
            m_timer.Enabled = false;
            m_timer.Elapsed += m_Timer_Elapsed;
            
            // The queue worker starts with the controller and runs until Dispose.
            m_commandProcessingTask = new Task(() => CommandsProcessingWorker());
            m_commandProcessingTask.Start();
        }

        private void CommandsProcessingWorker()
        {
            while (!m_isDisposed)
            {
                try
                {
                    ProcessCommand();
                }
                catch (Exception e)
                {
                    // Exceptions are logged and the loop keeps running; the finally sleep still
                    // applies.
                    Common.Trace.Instance.Error(e, true);
                }
                finally
                {
                    Thread.Sleep(COMMANDS_PROCESSING_WORKER_WAITING_TIME);
                }
            }
        }

        private void ProcessCommand()
        {
            // This lock is static, so all controllers share it and only one queued command
            // executes at a time in the process.
            lock (m_commandExecutionLock)
            {
                if (m_commandQueue.Count > 0)
                {
                    HTSCommand cmd = null;
                    lock (m_commandQueue)
                    {
                        // FIFO: the oldest command is taken first.
                        cmd = m_commandQueue[0];
                        m_commandQueue.RemoveAt(0);
                    }
                    m_currentCommand = cmd;
                    // Blocks the worker until the answer is complete, the line goes quiet, or the
                    // command timeout throws.
                    SendAndWait(cmd);
                    m_currentCommand = null;
                }
            }
        }

        #region connection handling

        /// <summary>
        ///  Connect to the given ip-address and port
        /// </summary>
        /// <param name="ip">ip-address to connect to</param>
        /// <param name="timeoutInSec">time in seconds to connect, before informing caller</param>
        /// <param name="checkUDPvisibility">if true, warn user if the device is unreachable</param>
        public void Connect(string ip, int timeoutInSec, bool checkUDPvisibility)
        {
            // One attempt at a time; the flag clears only on success or on the final failure.
            if (m_isConnecting)
                throw new Exception("Connect already in progress on " + m_target);

            // An invalid string throws here, before any connection state changes.
            var target = IPAddress.Parse(ip);
            m_isConnecting = true;
            m_connectingSince = DateTime.UtcNow;
            m_connectingTimeoutInSec = timeoutInSec;

            // The lookup runs synchronously before connecting; when skipped, the device counts as
            // visible.
            bool visibleViaUDP = checkUDPvisibility ? AutoDiscoverServer.Instance.GetDeviceInfoSync(ip, 500) != null : true;

            m_target = target;

            m_client = new TcpClient();
            SetKeepAlive(m_client);
            m_client.BeginConnect(
                target,
                SHELL_PORT,
                ConnectAsyncCallback,
                null
                );

            // Fires after BeginConnect, so the connect callback may already have run.
            if (OnConnecting != null)
                OnConnecting(target, visibleViaUDP);
        }

        private void SetKeepAlive(TcpClient tcpclient)
        {
            // Prepare KeepAlive variables.
            Byte[] Input = BitConverter.GetBytes(1);

            // KeepAliveValues takes three 4-byte integers: enabled flag, idle time before the
            // first probe in ms, and interval between probes in ms. Here: on, 4000 ms, 500 ms,
            // giving 12 bytes.
            Byte[] ActiveTime = BitConverter.GetBytes(4000);

            Byte[] Interval = BitConverter.GetBytes(500);

            // Create output buffer with following order:
            // 1st: Enable KeepAlive Packets Sending. (Possible value {0 or 1})
            // 2nd: Keep Alive Inactive Timeout. (How many time does need to inactiv to start KeepAlive packets) (Int Value)
            // 3rd: Keep Alive Response Timeout. (Ready to deny KeepAlive packets if no responses from destination) (Int Value) 
            Byte[] Output = new Byte[Input.GetLength(0) + ActiveTime.GetLength(0) + Interval.GetLength(0)];

            int Offset = 0;

            Input.CopyTo(Output, 0);
            Offset += Input.GetLength(0);

            ActiveTime.CopyTo(Output, Offset);
            Offset += ActiveTime.GetLength(0);

            Interval.CopyTo(Output, Offset);

            // Activate Sockect KeepAlive, as Described above.
            tcpclient.Client.IOControl(IOControlCode.KeepAliveValues, Output, null);
        }

        /// <summary>
        ///  Async callback for connection attempt
        ///  (Retries until the connection timeout is reached)
        /// </summary>
        /// <param name="ar"></param>
        private void ConnectAsyncCallback(IAsyncResult ar)
        {
            try
            {
                m_isConnecting = true;
                // Throws when the attempt failed, which sends control to the retry branch below.
                m_client.EndConnect(ar);
                IsConnected = true;
                m_isConnecting = false;

                try
                {
                    // Handler exceptions are swallowed so the receive loop still starts.
                    if (OnConnectionEstablished != null)
                        OnConnectionEstablished(m_target);
                }
                catch (Exception)
                {
                }

                try
                {
                    m_client.Client.BeginReceive(
                        m_buffer,
                        0,
                        m_buffer.Length,
                        SocketFlags.None,
                        ReceiveAsyncCallback,
                        null
                        );
                }
                catch (Exception)
                {
                    try
                    {
                        IsConnected = false;

                        if (OnConnectionLost != null)
                            OnConnectionLost(m_target);

                        m_client.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Retries until timeoutInSec has passed since Connect; with 10 s, new attempts
                // keep starting until 10 s have elapsed. Disconnect sets m_client to null, which
                // stops retrying.
                bool connectionFailed = false;
                // An exception occurred (for example no connection) - will try again
                if ((DateTime.UtcNow.Subtract(m_connectingSince).TotalSeconds < m_connectingTimeoutInSec)
                    && (m_client != null))
                {
                    try
                    {
                        // a socket whose connection failed is not connected again (Mono never answers)
                        m_client = new TcpClient();
                        SetKeepAlive(m_client);
                        m_client.BeginConnect(
                            m_target,
                            SHELL_PORT,
                            ConnectAsyncCallback,
                            null
                            );
                    }
                    catch (Exception)
                    {
                        connectionFailed = true;
                    }
                }
                else
                    connectionFailed = true;

                if (connectionFailed)
                {
                    // We failed connecting
                    try
                    {
                        // Cleared before OnConnectionFailed fires so a handler can call Connect
                        // again without it throwing.
                        m_isConnecting = false;
                        IsConnected = false;

                        if (OnConnectionFailed != null)
                            OnConnectionFailed(m_target);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        ///  Async callback for data received
        /// </summary>
        /// <param name="ar"></param>
        private void ReceiveAsyncCallback(IAsyncResult ar)
        {
            try
            {
                int bytes = m_client.Client.EndReceive(ar);

                // Check if there was data or not
                if (bytes == 0)
                    throw new Exception("No data received");

                // Copy the data to our local array
                try
                {
                    // A copy is needed because the next BeginReceive reuses m_buffer.
                    var data = new byte[bytes];

                    Array.Copy(m_buffer, 0, data, 0, bytes);

                    // Fire data event
                    DataReceived(data);
                }
                catch (Exception)
                {
                }

                try
                {
                    // Listen for more data
                    m_client.Client.BeginReceive(
                        m_buffer,
                        0,
                        m_buffer.Length,
                        SocketFlags.None,
                        ReceiveAsyncCallback,
                        null
                        );
                }
                catch (Exception)
                {
                    try
                    {
                        IsConnected = false;

                        if (OnConnectionLost != null)
                            OnConnectionLost(m_target);

                        m_client.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                // Sender disconnected
                try
                {
                    IsConnected = false;
                    if (OnConnectionLost != null)
                        OnConnectionLost(m_target);

                    m_client.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Data received!
        /// </summary>
        /// <param name="data"></param>
        private void DataReceived(byte[] data)
        {
            //if timer is off then it's first data received a we reset pending value
            if (!m_timer.Enabled)
                m_receivedData = "";
            // Chunks are appended until the command accepts the answer or the silence timer fires.
            m_receivedData += Encoding.ASCII.GetString(data);

            if ((m_currentCommand != null) && m_currentCommand.IsAnswerValid(m_receivedData))
            {
                // A complete answer releases the waiting sender immediately instead of waiting for
                // the quiet gap.
                m_timer.Stop();
                m_waitingForResponseEvent.Set();
            }
            else // restart timer
            {
                m_timer.Stop();
                m_timer.Start();
            }

            // Subscribers get only the new chunk, not the accumulated text.
            if (OnDataReceived != null)
                OnDataReceived(data);
        }

        private void SendAsyncCallback(IAsyncResult ar)
        {
            try
            {
                m_client.Client.EndSend(ar);
            }
            catch (Exception)
            {
                try
                {
                    // A failed send is treated the same as a lost connection.
                    IsConnected = false;
                    OnConnectionLost?.Invoke(m_target);
                    m_client.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        ///  Disconnect from the server (if connected)
        /// </summary>
        public void Disconnect()
        {
            // Reset before closing, so the wait below only sees a disconnection signalled after
            // this call.
            m_waitForDisconnectionEvent.Reset();
            // True whenever a client exists, even if it never finished connecting.
            bool wasConnected = m_client != null;
            try
            {
                if (m_client != null)
                {
                    m_client.Close();
                    m_client = null;
                }    
            }
            catch (Exception)
            {
            }
            
            // signal a connection closed in case of a connection opened before
            if (wasConnected)
            {
                // Waits up to 2 s for the receive callback to mark the connection lost;
                // OnConnectionLost may therefore be raised by both that callback and this method.
                m_waitForDisconnectionEvent.WaitOne(2000);
            }

            try
            {
                IsConnected = false;
                OnConnectionLost?.Invoke(m_target);
            }
            catch (Exception)
            {
            }
        }

        #endregion connection handling

        #region data handling

        public bool ExecuteAndWaitForResult(HTSCommand command, bool forceExecution = false)
        {
            // Every command except a forced one or a status query is preceded by a status query; a
            // device whose event handler is running rejects the command with
            // EventHandlerRunningException before it is queued.
            if ((command is SystemStatusCommand) == false && !forceExecution)
            {
                SystemStatusCommand ssc = new SystemStatusCommand();
                try
                {
                    EnqueueCommand(ssc);
                    ssc.WaitForResult();
                }
                catch (Exception ex)
                {
                    // A failed status query is only logged; the command still proceeds unless the
                    // handler check throws.
                    Common.Trace.Instance.Error(ex, true);
                }
                if (ssc.IsEventHandlerRunning())
                {
                    throw new HTS62_Programming_Tool.HTSCommands.Exceptions.EventHandlerRunningException();
                }
            }
            EnqueueCommand(command);
            // Blocks the caller until the worker marks the command finished.
            return command.WaitForResult();
        }

        public void ExecuteAsync(IASyncHTSCommand command)
        {
            // The lock is held only while the task starts, not while the command runs.
            lock (m_commandExecutionLock)
            {
                new Task(() => {
                    try
                    {
                        command.ExecuteAsync(this);
                    }
                    catch (Exception e)
                    {
                        Common.Trace.Instance.Error(e, true);
                    }
                }).Start();

            }
        }

        public void EnqueueCommand(HTSCommand cmd)
        {
            lock (m_commandQueue)
            {
                m_commandQueue.Add(cmd);
            }
        }

        /// <summary>
        ///  Send to socket
        /// </summary>
        private void SendAndWait(HTSCommand command)
        {
            // Characters outside ASCII are sent as '?'.
            byte[] data = Encoding.ASCII.GetBytes(command.GetCommand());

            // A timeout throws here, skipping SetResult and SetExecutionFinished; the worker logs
            // the exception.
            string answer = SendAndWait(data, command.CommandExecutionTimeout);
            command.SetResult(answer);
            command.SetExecutionFinished();
        }

        /// <summary>
        ///  Send to socket and wait for the reply
        /// </summary>
        /// <returns></returns>
        internal string SendAndWait(string command, int timeoutInMs)
        {
            byte[] data = Encoding.ASCII.GetBytes(command);
            return SendAndWait(data, timeoutInMs);
        }

        internal string SendAndWait(byte[] data, int timeoutInMs)
        {
            try
            {
                // Long commands get a 2000 ms quiet gap instead of 250 ms; the finally restores
                // 250 ms after every send.
                if (timeoutInMs >= HTSCommand.COMMAND_EXECUTION_TIMEOUT_LONG)
                {
                    m_timer.Interval = LONG_RESPONSE_TIMER_DURATION;
                }

                // When not connected, nothing is sent or waited for and an empty string is
                // returned.
                if (IsConnected)
                {
                    // Reset waiting event
                    m_waitingForResponseEvent.Reset();

                    // Reset received data
                    m_receivedData = string.Empty;

                    m_client.Client.BeginSend(
                        data,
                        0,
                        data.Length,
                        SocketFlags.None,
                        new AsyncCallback(SendAsyncCallback),
                        null
                        );

                    // Fire event
                    if (OnDataSent != null)
                        OnDataSent(data);

                    // Wait for the event
                    if (m_waitingForResponseEvent.WaitOne(timeoutInMs))
                        return m_receivedData;
                    else
                        throw new Exception("timeout on waiting for answer while sending data:");
                }

                return string.Empty;
            }
            finally
            {
                m_timer.Interval = NORMAL_RESPONSE_TIMER_DURATION;
            }
        }

        internal void SetResponseTimeDuration(int durationInMs)
        {
            // Lasts only until the current SendAndWait's finally restores the normal interval.
            m_timer.Interval = durationInMs;
        }

        private void m_Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Fires once per silence; the next received chunk restarts it.
            m_timer.Stop(); //do not retrigger
            m_waitingForResponseEvent.Set();
        }

        public void SendRawData(byte[] ba)
        {
            // Bypasses the queue and the response wait; NoDelay is enabled so these bytes leave at
            // once, then disabled again.
            m_client.Client.NoDelay = true;
            m_client.Client.Send(ba);
            m_client.Client.NoDelay = false;
        }

        #endregion data handling

        public void Dispose()
        {
            // Set first so the worker loop stops taking commands.
            m_isDisposed = true;
            Disconnect();
            m_client?.Dispose();
            m_timer?.Dispose();
        }

        public bool HasCommandsInQueue()
        {
            lock (m_commandQueue)
            {
                // The command currently executing has already been removed, so it is not counted.
                return m_commandQueue.Count() > 0;
            }
        }

        public IPAddress GetConnectedIpAddress()
        {
            // Still returns the last target after a disconnect; null before the first Connect.
            return m_target;
        }
    }
}
