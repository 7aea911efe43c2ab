/*
 * LiteDB scanner repository that adds a suffix-based serial lookup.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Microsoft.Extensions.Logging;
using Storage.Definitions.Entities;
using Storage.Interfaces;

namespace Storage;

public class RayScannerRepository : BaseRepository<RayScannerEntity>, IRayScannerRepository
{
	public RayScannerRepository(ILiteDatabase db, ILogger<RayScannerRepository> logger) : base(db, logger)
	{
	}

	public IEnumerable<RayScannerEntity> GetBySerialNumber(string serialNumber)
	{
		// A stored serial matches when it ends with the given text, ignoring case. For example,
		// "123" matches both "AB123" and "xy123".
		return Db.GetCollection<RayScannerEntity>()
			.Find(x => x.SerialNumber.EndsWith(serialNumber, StringComparison.InvariantCultureIgnoreCase));
	}
}
