/*
 * Enumerates information format codes, each name giving a unit count and a maximum character
 * count.
 */
namespace MireRo
{
    /// <summary>
    /// Information format
    /// </summary>
    public enum MSG_ISO_Format
    {
        /// <summary>
        /// Zero is the only code without a unit or character limit.
        /// </summary>
        T_NOP = 0x00,
        T1_Unit6_MAXChar76 = 0x0B,
        T1_Unit7_MAXChar69 = 0x0C,
        T1_Unit6_MAXChar79 = 0x0D,

        T2_Unit4_MAXChar37 = 0x15,

        T3_Unit4_MAXChar104 = 0x1F,
        T3_Unit7_MAXChar69 = 0x20,
        T3_Unit6_MAXChar79 = 0x21,
    }
}
