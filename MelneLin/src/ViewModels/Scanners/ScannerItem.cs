/*
 * Holds a scanner's type, fixed at construction, together with a serial number that can be
 * changed.
 */
using MelneLin.Definitions.Types;

namespace MelneLin.ViewModels.Scanners
{
    public class ScannerItem
    {
        public ScannerItem(ScannerType type)
        {
            Type = type;
        }

        public ScannerType Type { get; }
        public string SerialNumber { get; set; }
    }
}
