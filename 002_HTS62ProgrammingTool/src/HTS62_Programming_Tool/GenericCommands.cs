/*
 * Two command types for the HTSCommand pipeline: one sends any caller-supplied text unchanged, the
 * other requests an RF code and keeps the trimmed reply.
 */
namespace HTS62_Programming_Tool
{
    class GenericCommand : HTSCommand
    {
        private readonly string m_command;
       
        public GenericCommand(string command)
        {
            m_command = command;
        }

        public override string GetCommand()
        {
            return m_command;
        }
    }

    class ReadRFCodeCommand : HTSCommand
    {
        public ReadRFCodeCommand()
        {
            this.CommandExecutionTimeout = 18000;
        }

        public string RFCode { get; private set; }

        public override string GetCommand()
        {
            return "readrfcode\r";
        }

        public override void SetResult(string result)
        {
            base.SetResult(result);
            this.RFCode = result.Trim();
            // A literal FAIL reply becomes an empty RFCode, so callers test for an empty string
            // rather than for the failure word.
            if (this.RFCode == "FAIL") this.RFCode = "";
        }
    }
}
