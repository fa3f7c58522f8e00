/*
 * Base for text commands sent to a carephone. A subclass supplies the command string, the
 * receiving side stores the reply through SetResult and then calls SetExecutionFinished, and the
 * sender blocks in WaitForResult.
 */
using System;
using System.Threading;

namespace HTS62_Programming_Tool
{
    public abstract class HTSCommand
    {
        #region Constants
        public static readonly int COMMAND_EXECUTION_TIMEOUT = 1500;
        public static readonly int COMMAND_EXECUTION_TIMEOUT_LONG = 5000;
        #endregion

        public int CommandExecutionTimeout { get; set; }
        public String Result { get; private set; }

        private ManualResetEvent m_finishEvent = new ManualResetEvent(false);

        protected HTSCommand()
        {
            CommandExecutionTimeout = COMMAND_EXECUTION_TIMEOUT;
            Result = String.Empty;
        }

        public bool WaitForResult()
        {
            // Waits for the timeout plus 500 ms, which is 2000 ms by default, and returns false if
            // no signal came. The event is never reset, so after one signal every later wait
            // returns true at once.
            return m_finishEvent.WaitOne(CommandExecutionTimeout + 500);
        }
        public void SetExecutionFinished()
        {
            m_finishEvent.Set();
        }
        public virtual void SetResult(String result)
        {
            Result = result;
        }

        public abstract String GetCommand();
        public virtual bool IsAnswerValid(String receivedData) { return false; }
    }
}
