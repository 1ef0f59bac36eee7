/*
 * Payload of a room broadcast message, made of two strings: device and behavior.
 */
namespace YiTranslate
{
    /// <summary>
    /// 房间广播消息的内容
    /// </summary>
    public class Data
    {
        public string device { get; set; }
        public string behavior { get; set; }
    }
}
