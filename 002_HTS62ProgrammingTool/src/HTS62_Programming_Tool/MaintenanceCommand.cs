/*
 * Builds a maintenance request from an enum value and marks it successful when the device reply
 * starts with "ok".
 */
namespace HTS62_Programming_Tool
{
    class MaintenanceCommand : HTSCommand
    {
        MaintenanceCommandEnum m_command;

        public bool IsCommandSuccessful { get; private set; }

        public MaintenanceCommand(MaintenanceCommandEnum command)
        {
            this.m_command = command;
            this.IsCommandSuccessful = false;
        }

        public override string GetCommand()
        {
            // Format "D" sends the enum's numeric value, so a member whose value is 3 produces
            // "maintenance 3".
            return "maintenance " + this.m_command.ToString("D");
        }

        public override void SetResult(string result)
        {
            base.SetResult(result);
            // The test is case-insensitive and on the prefix only, so "OK", "ok\r\n" and "okay"
            // all count as success.
            this.IsCommandSuccessful = result.ToLower().StartsWith("ok");
        }
    }

}
