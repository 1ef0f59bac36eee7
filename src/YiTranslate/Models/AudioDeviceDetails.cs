/*
 * Describes one audio endpoint, using NAudio's CoreAudioApi DeviceState and DataFlow enums for its
 * state and its capture or render direction.
 */
using NAudio.CoreAudioApi;

namespace YiTranslate
{
    public class AudioDeviceDetails
    {
        public string? Id { get; set; }
        public string? Name { get; set; }
        public string? InterfaceName { get; set; }
        public DeviceState State { get; set; }
        public double Volume { get; set; }
        public bool IsMuted { get; set; }
        public DataFlow DataFlow { get; set; }
        public int Channels { get; set; }
        public int SampleRate { get; set; }
    }

}
