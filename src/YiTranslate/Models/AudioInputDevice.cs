namespace YiTranslate
{
    /// <summary>
    /// 录音输入设备 (WaveIn device number)
    /// </summary>
    public class AudioInputDevice
    {
        public int DeviceNumber { get; set; }
        public string Name { get; set; }
        public int Channels { get; set; }
    }
}
