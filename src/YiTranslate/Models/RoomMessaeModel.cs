namespace YiTranslate
{
    /// <summary>
    /// 房间广播消息; the lowercase names are the JSON keys.
    /// </summary>
    public class RoomMessaeModel
    {
        public string type { get; set; }
        public string path { get; set; }
        public string roomId { get; set; }
        public Data data { get; set; }
    }
}
