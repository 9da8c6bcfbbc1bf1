namespace MireRo
{
    /// <summary>
    /// The SDK as callers create it.
    /// </summary>
    public class CardPrinterSdk : SdkInterface
    {
    }
}
