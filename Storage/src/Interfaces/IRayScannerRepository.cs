/*
 * Scanner repository contract that adds a lookup by serial number.
 */
using System.Collections.Generic;
using Storage.Definitions.Entities;

namespace Storage.Interfaces;

public interface IRayScannerRepository : IBaseRepository<RayScannerEntity>
{
	IEnumerable<RayScannerEntity> GetBySerialNumber(string serialNumber);
}
