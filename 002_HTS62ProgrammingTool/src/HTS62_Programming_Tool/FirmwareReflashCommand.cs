/*
 * Sends a firmware file to the device over a TCPController in four steps. A start command carries
 * three keep flags, then the file goes as raw 1024-byte slices, then an end block, then an end
 * command. The start, end-block and end steps must each be answered with "OK". Progress is
 * reported from 10 to 100 through OnProgress. Any exception, a refused answer included, is traced
 * and reported as its message through OnError.
 */
using System;
using System.IO;

namespace HTS62_Programming_Tool
{
    /// <summary>
    /// Uploads a firmware file to the device as the voice file is uploaded, with what the device keeps of its data.
    /// </summary>
    public class FirmwareReflashCommand : IASyncHTSCommand
    {
        private const int PROGRESS_DOWNLOAD_STARTED = 10;
        private const int PROGRESS_DOWNLOAD_STOP = 100;
        private static readonly int SLICE_SIZE = 1024;
        private static readonly byte[] END_BLOCK = { 16, 1, 32, 2, 48, 3, 64, 4, 80, 5, 96, 6, 112, 7, 128, 8, 144, 9, 160, 10, 176, 11, 192, 12, 208, 13, 224, 14, 240, 15 };

        private readonly string m_filename;
        private readonly string m_keepOptions;

        public event VoiceReflashCommand.ProgressHandler OnProgress;
        public event VoiceReflashCommand.ErrorHandler OnError;
        public event VoiceReflashCommand.SuccessHandler OnSuccess;

        public FirmwareReflashCommand(string filename, bool keepUserAudioMessage, bool keepUserSettings, bool keepFactorySettings)
        {
            m_filename = filename;
            // The flags are user audio, user settings and factory settings in that order, so
            // (true, false, true) gives "1 0 1".
            m_keepOptions = string.Format("{0} {1} {2}", keepUserAudioMessage ? 1 : 0, keepUserSettings ? 1 : 0, keepFactorySettings ? 1 : 0);
        }

        private static void Expect(string answer)
        {
            // After trimming, the answer must be exactly "OK"; any other answer stops the upload
            // with a translated error.
            if (answer.Trim() != "OK")
                throw new Exception(MainForm.GetTranslation("ReflashErrorFailedToSendFirmwareFile"));
        }

        public void ExecuteAsync(Network.TCPController tcpController)
        {
            try
            {
                byte[] firmwareFile = File.ReadAllBytes(m_filename);
                tcpController.SetResponseTimeDuration(100);
                Expect(tcpController.SendAndWait("pushfirmware startfirmware " + m_keepOptions, 20000));
                OnProgress?.Invoke(PROGRESS_DOWNLOAD_STARTED, "FirmwareFileDownloading");

                float progress = PROGRESS_DOWNLOAD_STARTED;
                // Each slice's share of the 90 points from 10 to 100: a 4096-byte file gives 90 *
                // 1024 / 4096 = 22.5 per slice over four slices. Math.Max avoids dividing by zero
                // for an empty file, which has no slices.
                float sliceProgress = (float)(PROGRESS_DOWNLOAD_STOP - PROGRESS_DOWNLOAD_STARTED) * SLICE_SIZE / Math.Max(firmwareFile.Length, 1);
                foreach (byte[] slice in firmwareFile.Slices(SLICE_SIZE, false))
                {
                    // Slices are not acknowledged one by one, and the last one is sent short
                    // because padding is off.
                    tcpController.SendRawData(slice);
                    progress += sliceProgress;
                    // When the length is not a multiple of the slice size the sum can pass 100, so
                    // it is capped.
                    OnProgress?.Invoke((int)Math.Min(progress, PROGRESS_DOWNLOAD_STOP), "FirmwareFileDownloading");
                }

                Expect(tcpController.SendAndWait(END_BLOCK, 30000));
                Expect(tcpController.SendAndWait("pushfirmware endfirmware", 10000));
                OnSuccess?.Invoke();
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
                OnError?.Invoke(ex.Message);
            }
        }
    }
}
