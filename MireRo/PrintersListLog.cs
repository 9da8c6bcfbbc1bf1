namespace MireRo
{
    /// <summary>
    /// Counts of printers split by model and connection type. The total attached is the sum of all
    /// four, for example 2+1+0+3 = 6.
    /// </summary>
    public class PrintersListLog
    {
        /// <summary>
        /// k30的LAN连接的打印机数
        /// </summary>
        public int K30LAN { set; get; }
        /// <summary>
        /// k30的USB连接的打印机数
        /// </summary>
        public int K30USB { set; get; }
        /// <summary>
        /// k60的LAN连接的打印机数
        /// </summary>
        public int K60LAN { set; get; }
        /// <summary>
        /// k60的USB连接的打印机数
        /// </summary>
        public int K60USB { set; get; }
    }
}
