/*
 * Issues the device's factory reset command, ended by a carriage return, and allows it the long
 * execution timeout.
 */
namespace HTS62_Programming_Tool
{
    internal class FactoryResetCommand : HTSCommand
    {
        public FactoryResetCommand()
            : base()
        {
            CommandExecutionTimeout = COMMAND_EXECUTION_TIMEOUT_LONG;
        }

        public override string GetCommand()
        {
            return "resethts factory\r";
        }
    }
}
