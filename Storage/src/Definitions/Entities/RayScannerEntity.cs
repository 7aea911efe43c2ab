/*
 * Scanner record with a Wi-Fi name, a serial number and nested ScanSettings.
 */
using Storage.Definitions.Data;

namespace Storage.Definitions.Entities;

public class RayScannerEntity : BaseEntity
{
	public string WifiSsid { get; set; }
	public string SerialNumber { get; set; }
	public ScanSettings ScanSettings { get; set; }
}
