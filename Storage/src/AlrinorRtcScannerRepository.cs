/*
 * Stores connected-scanner records in LiteDB on top of the shared repository. It can remove
 * records whose serial number is null and look records up by exact serial. Its insert also trims
 * the stored list by connection time.
 */
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using Microsoft.Extensions.Logging;
using Storage.Definitions.Entities;
using Storage.Interfaces;

namespace Storage;

public class AlrinorRtcScannerRepository : BaseRepository<AlrinorRtcScannerEntity>, IAlrinorRtcScannerRepository
{
	public AlrinorRtcScannerRepository(ILiteDatabase db, ILogger<AlrinorRtcScannerRepository> logger) : base(db, logger)
	{
	}

	public void DeleteAllUnknownScanners()
	{
		// Only records with a null SerialNumber are removed. An empty-string serial is not null,
		// so it is kept.
		Db.GetCollection<AlrinorRtcScannerEntity>()
			.DeleteMany(x => x.SerialNumber == null);
	}

	public void InsertAndActualize(AlrinorRtcScannerEntity connectedScanner)
	{
		Insert(connectedScanner);

		// Sorts newest first by LastConnectedAt and skips five records. This finds the
		// sixth-newest record, which includes the one just inserted. At most one record is deleted
		// per call: with six stored, the oldest goes and five remain.
		var scannerToRemove = Db.GetCollection<AlrinorRtcScannerEntity>()
			.Query()
			.OrderByDescending(x => x.LastConnectedAt)
			.Skip(5)
			.FirstOrDefault();

		if (scannerToRemove == null)
			return;
		Delete(scannerToRemove.Id);
	}

	public IEnumerable<AlrinorRtcScannerEntity> GetBySerialNumber(string serialNumber)
	{
		return Db.GetCollection<AlrinorRtcScannerEntity>().Find(x => x.SerialNumber == serialNumber);
	}
}
