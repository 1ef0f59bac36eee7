/*
 * Holds one monitor's sequence number and its width and height as integers.
 */
namespace YiTranslate
{
    /// <summary>
    /// 显示器序号和大小
    /// </summary>
    public class DisPlay
    {
        public int Seq { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
