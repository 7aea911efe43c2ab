/*
 * Scanner record holding a serial number, Wi-Fi credentials, last connection time and an
 * auto-connect flag.
 */
using System;

namespace Storage.Definitions.Entities;

public class AlrinorRtcScannerEntity : BaseEntity
{
	public string? SerialNumber { get; set; }

	public string? WifiSsid { get; set; }

	public string? WifiPassword { get; set; }

	public DateTimeOffset LastConnectedAt { get; set; }

	public bool IsAutoConnect { get; set; } = false;
}
