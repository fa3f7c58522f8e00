namespace HTS62_Programming_Tool.controls
{
    /// <summary>
    /// What the device tells of its GSM module (gsmver).
    /// </summary>
    public class GsmModuleInfo
    {
        public string ProductType { get; set; }
        public string SerialNumber { get; set; }
        public string IMEI { get; set; }
        public string Version { get; set; }
        public string Connection { get; set; }
        public string SimCardStatus { get; set; }
        public string SignalLevel { get; set; }
    }
}
