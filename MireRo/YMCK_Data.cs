namespace MireRo
{
    /// <summary>
    /// One byte plane per colour channel. Each is described as all-0 or all-1 bytes; the arrays are
    /// not checked for equal length.
    /// </summary>
    public class YMCK_Data
    {
        /// <summary>
        /// Y通道全0或者全1的byte数据
        /// </summary>
        public byte[] Y { set; get; }
        /// <summary>
        /// M通道全0或者全1的byte数据
        /// </summary>
        public byte[] M { set; get; }
        /// <summary>
        /// C通道全0或者全1的byte数据
        /// </summary>
        public byte[] C { set; get; }
        /// <summary>
        /// K通道全0或者全1的byte数据
        /// </summary>
        public byte[] K { set; get; }
    }
}
