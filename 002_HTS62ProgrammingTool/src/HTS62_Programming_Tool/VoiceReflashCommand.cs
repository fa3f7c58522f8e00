using System.IO;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

namespace HTS62_Programming_Tool
{
    /// <summary>
    /// Uploads a voice file as raw chunks of SLICE_SIZE bytes between "pushfirmware startvoice" and
    /// "pushfirmware endvoice". Each control step must be answered with "OK".
    /// </summary>
    public class VoiceReflashCommand : IASyncHTSCommand
    {
        /// <summary>
        /// Progress milestones in percent: 0 while the file loads, 2 when the download starts, and
        /// 10 once the device has accepted the start command. The chunks then carry progress from
        /// 10 towards 100.
        /// </summary>
        private const int PROGRESS_DELETE_01 = 0;

        private const int PROGRESS_DOWNLOAD_START = 2;
        private const int PROGRESS_DOWNLOAD_STARTED = 10;

        private const int PROGRESS_DOWNLOAD_STOP = 100;


        private static readonly int SLICE_SIZE = 1024;

        private String m_filename;

        public event ProgressHandler OnProgress;
        public event ErrorHandler OnError;
        public event SuccessHandler OnSuccess;

        public VoiceReflashCommand(String filename)
        {
            m_filename = filename;
        }

        /// <summary>
        ///   Execute... the download of the voice file...
        /// </summary>
        public void ExecuteAsync(Network.TCPController tcpController)
        {
            // Every failure, including a reply other than "OK", is logged and reported through
            // OnError, and nothing propagates to the caller. OnSuccess fires only after all three
            // acknowledgements.
            try
            {
                if (OnProgress != null) OnProgress(PROGRESS_DELETE_01, "ReflashLoadingImageFile");
                // Fetch the voice file...
                byte[] voiceFile = File.ReadAllBytes(m_filename);

                // Change the response time to "slow"... we need to wait longer in the Tcp...
                tcpController.SetResponseTimeDuration(100);

                // start downloading...
                if (OnProgress != null) OnProgress(PROGRESS_DOWNLOAD_START, "VoiceFileDownloading");

                // Send voice command line...
                if (tcpController.SendAndWait("pushfirmware startvoice", 20000).Trim() != "OK")
                    throw new Exception(MainForm.GetTranslation("ReflashErrorFailedToSendVoiceFile"));

                // Fire the first progress message...
                if (OnProgress != null) OnProgress(PROGRESS_DOWNLOAD_STARTED, "VoiceFileDownloading");

                // Go thru the slices 
                int numSlices = voiceFile.Length / SLICE_SIZE;
                // size of each slice in % of the total remaining 90% of operation...
                var eachSliceProgressInc = (float)(PROGRESS_DOWNLOAD_STOP - PROGRESS_DOWNLOAD_STARTED) / numSlices;
                // With a 10240-byte file, numSlices is 10 and each chunk adds 90 / 10 = 9 percent.
                float currProgress = PROGRESS_DOWNLOAD_STARTED;

                foreach (var thisChunk in voiceFile.Slices(SLICE_SIZE, false))
                {
                    // push it...
                    tcpController.SendRawData(thisChunk);
                    // Progress is reported before the increment, so the first chunk reports 10
                    // and, in the example above, the last reports 91.
                    if (OnProgress != null) OnProgress((int)currProgress, "VoiceFileDownloading");
                    currProgress += eachSliceProgressInc;
                }

                // Send the CRC block...
                byte[] crcData = { 16, 1, 32, 2, 48, 3, 64, 4, 80, 5, 96, 6, 112, 7, 128, 8, 144, 9, 160, 10, 176, 11, 192, 12, 208, 13, 224, 14, 240, 15 };

                // The fixed block must be acknowledged before the voice session is closed. This
                // wait uses a longer timeout than the start command.
                if (tcpController.SendAndWait(crcData, 30000).Trim() != "OK")
                    throw new Exception(MainForm.GetTranslation("ReflashErrorFailedToSendVoiceFile"));

                // Close the voice operation...
                if (tcpController.SendAndWait("pushfirmware endvoice", 10000).Trim() != "OK")
                    throw new Exception(MainForm.GetTranslation("ReflashErrorFailedToSendVoiceFile"));

                // Report success...
                if (OnSuccess != null) OnSuccess();
            }
            catch (Exception ex)
            {
                Common.Trace.Instance.Error(ex, true);
                if (OnError != null) OnError(ex.Message);
            }
        }

        /// <summary>
        /// Concatenates two byte arrays.
        /// </summary>
        /// <param name="first"></param>
        /// <param name="second"></param>
        /// <returns></returns>
        private static byte[] Combine(byte[] first, byte[] second)
        {
            // The result is first followed by second; neither input is changed.
            byte[] ret = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, ret, 0, first.Length);
            Buffer.BlockCopy(second, 0, ret, first.Length, second.Length);
            return ret;
        }


        /// <summary>
        /// Reads a file and returns its content as hex strings of SLICE_SIZE bytes each.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private List<String> GetSlicesFromFile(String filename)
        {
            // Every slice has exactly SLICE_SIZE bytes, and the last one is padded with zeros. A
            // 2500-byte file gives 3 slices; the last holds 452 data bytes and 572 zero bytes.
            // Each slice becomes 2048 hex characters.
            byte[] firmwareFile = File.ReadAllBytes(filename);
            // Converted from .bin buffer to hex data split by "lines"... 
            List<String> theSlices = new List<string>();
            // Rescue the file in slices of SLICE_SIZE bytes
            byte[] chunk = null;
            for (int currStartIndex = 0; currStartIndex < firmwareFile.Length; currStartIndex += SLICE_SIZE)
            {
                // fetch the chunk from the file...
                chunk = new byte[SLICE_SIZE];
                // A new chunk is allocated on each pass, so the padding past the copied length is
                // always zero.
                Array.Copy(firmwareFile, currStartIndex, chunk, 0, Math.Min(SLICE_SIZE, firmwareFile.Length - currStartIndex));
                // Convert it to hex...
                String hexSlice = ConvertToHex(chunk);
                // And store the slice...
                theSlices.Add(hexSlice);
            }
            return theSlices;
        }

        string ConvertToHex(byte[] ba)
        {
            StringBuilder hex = new StringBuilder();
            foreach (byte b in ba)
                hex.Append(b.ToString("X2"));
            return hex.ToString();
        }



        public delegate void ErrorHandler(String error);
        public delegate void ProgressHandler(int progress, String status);
        public delegate void SuccessHandler();
    }
}
