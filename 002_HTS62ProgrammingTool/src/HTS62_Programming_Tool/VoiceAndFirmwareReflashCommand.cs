/*
 * Runs a voice reflash and then a firmware reflash over the same TCPController, reporting them as
 * one operation. The firmware command is created and started only from the voice command's success
 * handler, so the steps never overlap. Progress from each step counts for half of the combined
 * percentage. An error in either step is forwarded through OnError; after a voice error the
 * firmware step never starts. OnSuccess fires only after the firmware step succeeds.
 */
namespace HTS62_Programming_Tool
{
    public class VoiceAndFirmwareReflashCommand : IASyncHTSCommand
    {
        private readonly string m_voiceFilePath;
        private readonly string m_firmwareFilePath;
        private readonly bool m_keepUserAudioMessage;
        private readonly bool m_keepUserSettings;
        private readonly bool m_keepFactorySettings;
        private int m_voiceReflashProgressPercentage;
        private int m_firmwareReflashProgressPercentage;
        /// <summary>
        /// Kept from ExecuteAsync so the voice success handler can start the firmware step on the
        /// same connection.
        /// </summary>
        private Network.TCPController m_tcpController;

        public event ProgressHandler OnProgress;
        public event ErrorHandler OnError;
        public event SuccessHandler OnSuccess;

        public VoiceAndFirmwareReflashCommand(string voiceFilePath, string firmwareFilePath, bool keepUserAudioMessage, bool keepUserSettings, bool keepFactorySettings)
        {
            m_voiceFilePath = voiceFilePath;
            m_firmwareFilePath = firmwareFilePath;
            m_keepUserAudioMessage = keepUserAudioMessage;
            m_keepUserSettings = keepUserSettings;
            m_keepFactorySettings = keepFactorySettings;
        }
        public void ExecuteAsync(Network.TCPController tcpController)
        {
            m_tcpController = tcpController;
            var cmdVoice = new VoiceReflashCommand(m_voiceFilePath);
            cmdVoice.OnError += Cmd_OnError;
            cmdVoice.OnSuccess += VoiceReflashCommand_OnSuccess;
            cmdVoice.OnProgress += VoiceReflashCommand_OnProgress;
            tcpController.ExecuteAsync(cmdVoice);
        }

        private void VoiceReflashCommand_OnProgress(int progress, string status)
        {
            m_voiceReflashProgressPercentage = progress;
            // Integer halves of each step are summed: voice at 51 and firmware at 0 gives 25 + 0 =
            // 25, and the total reaches 100 only when both steps report 100.
            OnProgress?.Invoke(m_voiceReflashProgressPercentage / 2 + m_firmwareReflashProgressPercentage / 2, status);
        }

        private void VoiceReflashCommand_OnSuccess()
        {
            // The user-data flags apply only to the firmware step; the voice step takes just its
            // file path.
            var cmdFirmware = new FirmwareReflashCommand(m_firmwareFilePath, m_keepUserAudioMessage, m_keepUserSettings, m_keepFactorySettings);
            cmdFirmware.OnError += Cmd_OnError;
            cmdFirmware.OnSuccess += FirmwareReflash_OnSuccess;
            cmdFirmware.OnProgress += FirmwareReflashCommand_OnProgress;
            // m_tcpController is set in ExecuteAsync, which must run before the voice step can
            // succeed.
            m_tcpController?.ExecuteAsync(cmdFirmware);
        }

        private void FirmwareReflashCommand_OnProgress(int progress, string status)
        {
            m_firmwareReflashProgressPercentage = progress;
            OnProgress?.Invoke(m_voiceReflashProgressPercentage / 2 + m_firmwareReflashProgressPercentage / 2, status);
        }

        private void FirmwareReflash_OnSuccess()
        {
            OnSuccess?.Invoke();
        }
        /// <summary>
        /// Shared by both steps, so a subscriber cannot tell from the event which step failed.
        /// </summary>
        private void Cmd_OnError(string error)
        {
            OnError?.Invoke(error);
        }

        public delegate void ErrorHandler(string error);
        public delegate void ProgressHandler(int progress, string status);
        public delegate void SuccessHandler();
    }
}
