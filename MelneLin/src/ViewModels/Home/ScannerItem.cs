/*
 * Wraps one scanner response for the home screen's scanner list and tap command.
 */
using Business.Definitions.Responses.MyBrinotro;


namespace MelneLin.ViewModels.Home
{
   public class ScannerItem
{    public ScannerItem(ScannerItemResponse item)
    {
        Item = item;
    }

    public ScannerItemResponse Item { get; }
}
}
