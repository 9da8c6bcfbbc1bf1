using System.Drawing;

namespace MireRo
{
    /// <summary>
    /// Electrical Data Struct
    /// </summary>
    public struct CommonCardPrinterData_stampImageInstruction
    {
        /// <summary>
        ///X coordinate （Unit : mm）
        /// </summary>
        public int x;
        /// <summary>
        ///Y-coordinate (unit: mm)
        /// </summary>
        public int y;
        /// <summary>
        ///Width (Unit: mm)
        /// </summary>
        public int width;
        /// <summary>
        ///height (Unit: mm)
        /// </summary>
        public int height;

        /// <summary>
        /// Every field is given a value here. A struct made with default() instead has x, y, width
        /// and height all 0, which is an empty area at the origin.
        /// </summary>
        public CommonCardPrinterData_stampImageInstruction(int x, int y, int width, int height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>
    /// Electrical Data Struct
    /// </summary>
    public struct CommonCardPrinterData_stampTextInstruction
    {
        /// <summary>
        /// Font name
        /// </summary>
        public string font;
        /// <summary>
        /// Font size (unit : points)
        /// </summary>
        public float font_size;
        /// <summary>
        /// Format (Font.Style enumeration (system.drawing namespace))
        /// </summary>
        public FontStyle style;
        /// <summary>
        ///Pixel coordinates at the upper left corner of the character to be written (Unit : mm)
        /// </summary>
        public float UpperLeftX;
        /// <summary>
        ///Y coordinate at the upper left corner of the character to be written (Unit: mm)
        /// </summary>
        public float UpperLeftY;

        /// <summary>
        /// A struct made with default() instead of this constructor has font set to null, a size of
        /// 0 and FontStyle.Regular, so code that reads the struct must handle a null font name.
        /// </summary>
        public CommonCardPrinterData_stampTextInstruction(string font, float font_size, FontStyle style, float UpperLeftX, float UpperLeftY)
        {
            this.font = font;
            this.font_size = font_size;
            this.style = style;
            this.UpperLeftX = UpperLeftX;
            this.UpperLeftY = UpperLeftY;
        }
    }
}
