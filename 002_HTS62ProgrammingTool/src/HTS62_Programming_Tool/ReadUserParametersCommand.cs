/*
 * Requests the device's stored settings with the long timeout. The reply, with every "$>" prompt
 * removed, is kept in Settings, while Result keeps the raw text.
 */
using System;

namespace HTS62_Programming_Tool
{
    class ReadUserParametersCommand : HTSCommand
    {
        private static readonly String PROMPT = "$>";

        public ReadUserParametersCommand()
            : base()
        {
            CommandExecutionTimeout = COMMAND_EXECUTION_TIMEOUT_LONG;
        }
        public String Settings { get; private set; }

        public override string GetCommand()
        {
            return "getrb2000settings\r";
        }

        public override void SetResult(string result)
        {
            base.SetResult(result);
            Settings = result.Replace(PROMPT, "");
        }
    }
}
