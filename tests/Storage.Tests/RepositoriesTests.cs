/*
 * Tests the storage repositories against a LiteDB database kept in a memory stream, so each test
 * starts empty and writes no file. xUnit creates a new instance of the class for each test and
 * calls Dispose afterwards, which releases that database. The tests cover serial lookup, trimming
 * and clearing of RTC scanners, and bulk updates of notifications.
 */
using System;
using System.IO;
using System.Linq;
using LiteDB;
using Microsoft.Extensions.Logging.Abstractions;
using Storage;
using Storage.Definitions.Entities;
using Xunit;

namespace Storage.Tests
{
    public class RepositoriesTests : IDisposable
    {
        private readonly LiteDatabase _db = new LiteDatabase(new MemoryStream());

        public void Dispose() => _db.Dispose();

        [Fact]
        public void RayScanners_AreFoundBySerialSuffixIgnoringCase()
        {
            var repository = new RayScannerRepository(_db, NullLogger<RayScannerRepository>.Instance);
            repository.Insert(new RayScannerEntity { SerialNumber = "AB123" });
            repository.Insert(new RayScannerEntity { SerialNumber = "ab123" });
            repository.Insert(new RayScannerEntity { SerialNumber = "AB124" });

            // Only the two serials that end in b123 when case is ignored should match, and AB124
            // should not.
            Assert.Equal(2, repository.GetBySerialNumber("b123").Count());
        }

        [Fact]
        public void RtcScanners_AreTrimmedToTheFiveLastConnected()
        {
            var repository = new AlrinorRtcScannerRepository(_db, NullLogger<AlrinorRtcScannerRepository>.Instance);
            var start = DateTimeOffset.Now;
            // The entries are inserted out of time order, so which five are kept must depend on
            // LastConnectedAt. S0 has the earliest time and is expected to be dropped.
            foreach (var i in new[] { 3, 0, 5, 1, 4, 2 })
                repository.InsertAndActualize(new AlrinorRtcScannerEntity { SerialNumber = $"S{i}", LastConnectedAt = start.AddMinutes(i) });

            // The results are sorted so the assertion does not depend on the order the repository
            // returns them in.
            var serials = repository.Get().Select(x => x.SerialNumber).OrderBy(x => x);
            Assert.Equal(new[] { "S1", "S2", "S3", "S4", "S5" }, serials);
        }

        [Fact]
        public void RtcScanners_WithoutSerialAreDeletedAsUnknown()
        {
            var repository = new AlrinorRtcScannerRepository(_db, NullLogger<AlrinorRtcScannerRepository>.Instance);
            repository.Insert(new AlrinorRtcScannerEntity { SerialNumber = null });
            repository.Insert(new AlrinorRtcScannerEntity { SerialNumber = "S1" });

            repository.DeleteAllUnknownScanners();

            Assert.Equal("S1", repository.Get().Single().SerialNumber);
            Assert.Single(repository.GetBySerialNumber("S1"));
        }

        [Fact]
        public void PushNotifications_MarkedSeenLeaveTheUnseenList()
        {
            var repository = new PushNotificationRepository(_db, NullLogger<PushNotificationRepository>.Instance);
            var first = repository.Insert(new PushNotificationEntity { Title = "1" });
            repository.Insert(new PushNotificationEntity { Title = "2" });

            // Insert returns the new id. The projection copies Id, Title and CreatedAt and sets
            // IsSeen, and the predicate limits the update to the first notification.
            var updated = repository.UpdateMany(x => new PushNotificationEntity { Id = x.Id, Title = x.Title, CreatedAt = x.CreatedAt, IsSeen = true }, x => x.Id == first);

            Assert.Equal(1, updated);
            Assert.Equal("2", repository.GetUnseenNotifications().Single().Title);
            // Marking a notification seen does not delete it, so both stay in the full list.
            Assert.Equal(2, repository.Get().Count());
        }
    }
}
