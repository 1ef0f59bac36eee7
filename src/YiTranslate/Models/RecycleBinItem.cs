using System;

namespace YiTranslate
{
    /// <summary>
    /// 回收站对象
    /// </summary>
    internal class RecycleBinItem
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; } = null!;

        /// <summary>
        /// 删除的路径
        /// </summary>
        public string DeletedPath { get; set; } = null!;

        /// <summary>
        /// 删除的时间
        /// </summary>
        public DateTime DeleteTime { get; set; }


        /// <summary>
        /// 过期的时间
        /// </summary>
        public string ExpireInfo { get; set; } = null!;

        /// <summary>
        /// 音频的时间
        /// </summary>
        public string AudioTime { get; set; } = null!;

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreationTime { get; set; }
    }
}
