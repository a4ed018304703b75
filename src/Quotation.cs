namespace Sage200_SDK_Orders
{
    /// <summary>
    /// A sales quote import; CreateQuote builds the quote itself.
    /// </summary>
    public class Quotation
    {
    }
}
