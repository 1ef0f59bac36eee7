namespace YiTranslate
{
    /// <summary>
    /// 加入房间消息; the lowercase names are the JSON keys.
    /// </summary>
    public class JoinRoomModel
    {
        public string type { get; set; }
        public string path { get; set; }
        public string roomId { get; set; }
    }
}
