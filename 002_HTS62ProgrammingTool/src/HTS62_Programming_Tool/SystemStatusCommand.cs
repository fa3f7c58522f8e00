/*
 * Sends sysstat and stores the first number of the reply as a bit field of status flags.
 */
namespace HTS62_Programming_Tool
{
    class SystemStatusCommand : HTSCommand
    {
        public int SystemStatus { get; set; }
        private static readonly string PROMPT = "$>";

        public SystemStatusCommand()
        {
            this.SystemStatus = 0;
        }

        public bool IsEventHandlerRunning()
        {
            // Tests bit 2 (value 4): a status of 6 gives true, a status of 3 gives false.
            return (SystemStatus & (1 << 2))>0;
        }

        public override string GetCommand()
        {
            return "sysstat\r";
        }

        public override void SetResult(string result)
        {
            base.SetResult(result);

            // The "$>" prompt is removed, then the reply is split on spaces; only the first token
            // is parsed, and non-numeric text makes int.Parse throw.
            string[] responses = result.Replace(PROMPT, "").Trim().Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            this.SystemStatus = int.Parse(responses[0]);
        }
    }
}
