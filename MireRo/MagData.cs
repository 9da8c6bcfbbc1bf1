namespace MireRo
{
    /// <summary>
    /// Each track string is paired with its own format, so track1 is read with track1_format, and
    /// likewise for tracks 2 and 3. Any track may be left null; nothing here checks text against
    /// its format.
    /// </summary>
    public class MagData
    {
        /// <summary>
        /// 磁道1字符串
        /// </summary>
        public string track1 { set; get; }
        /// <summary>
        /// 磁道2字符串
        /// </summary>
        public string track2 { set; get; }
        /// <summary>
        /// 磁道3字符串
        /// </summary>
        public string track3 { set; get; }
        /// <summary>
        /// 磁道1格式
        /// </summary>
        public MSG_ISO_Format track1_format { set; get; }
        /// <summary>
        /// 磁道2格式
        /// </summary>
        public MSG_ISO_Format track2_format { set; get; }
        /// <summary>
        /// 磁道3格式
        /// </summary>
        public MSG_ISO_Format track3_format { set; get; }
    }
}
