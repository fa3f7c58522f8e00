/*
 * Sends one settings line to the device with the long timeout. A reply counts as accepted when,
 * with the "$>" prompts removed, it contains "OK" in any letter case.
 */
using System;
using Common;

namespace HTS62_Programming_Tool
{
    public class WriteUserParametersCommand : HTSCommand
    {
        private static readonly String PROMPT = "$>";
        private String m_content;

        public String Error { get; private set; }

        public WriteUserParametersCommand(String rb2000SettingsLine)
            : base()
        {
            m_content = rb2000SettingsLine;
            CommandExecutionTimeout = COMMAND_EXECUTION_TIMEOUT_LONG;
        }

        public override string GetCommand()
        {
            return "setrb2000settings " + m_content + "\r";
        }

        public void CheckResult()
        {
            // On rejection, the cleaned reply is kept in Error and an exception is thrown.
            string data = Result.Replace(PROMPT, "");
            if (!data.ToUpper().Contains("OK"))
            {
                Error = data;
                throw new Exception("Bad response from carephone. Expected OK but was :" + Error);
            }
        }

        public override bool IsAnswerValid(string receivedData)
        {
            // Same test as CheckResult, but without storing or throwing.
            return receivedData.Replace(PROMPT, "").ToUpper().Contains("OK");
        }
    }
}
