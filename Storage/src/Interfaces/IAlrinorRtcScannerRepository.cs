/*
 * Contract that adds three operations to the base repository: removing serial-less scanners, an
 * insert that trims the list by connection time, and an exact serial lookup.
 */
using System.Collections.Generic;
using Storage.Definitions.Entities;

namespace Storage.Interfaces;

public interface IAlrinorRtcScannerRepository : IBaseRepository<AlrinorRtcScannerEntity>
{
	void DeleteAllUnknownScanners();
	void InsertAndActualize(AlrinorRtcScannerEntity connectedScanner);
	IEnumerable<AlrinorRtcScannerEntity> GetBySerialNumber(string serialNumber);
}
