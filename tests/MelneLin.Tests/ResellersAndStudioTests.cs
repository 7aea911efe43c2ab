/*
 * Prepares three view models from hand-built responses and checks what each exposes. The first
 * groups Studio installations by product, the second shows reseller offices with scanner filters
 * on the search map, and the third shows a reseller's own office map. Services are passed as null,
 * so the tests cover only Prepare and the collections and texts it fills.
 */
using System;
using System.Linq;
using Business.Definitions.Responses.Brinotro3D;
using Business.Definitions.Responses.MyBrinotro;
using MelneLin.Definitions.Models;
using MelneLin.ViewModels.Resellers;
using MelneLin.ViewModels.Studio;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace MelneLin.Tests
{
    /// <summary>
    /// Studio licences and the reseller maps through their view models.
    /// </summary>
    public class ResellersAndStudioTests
    {
        /// <summary>
        /// Longitude is set only when a latitude is given, so Office(null) has no coordinates at
        /// all.
        /// </summary>
        private static ResellerAddressItem Office(double? latitude) =>
            new ResellerAddressItem { Address = "Office " + latitude, Latitude = latitude, Longitude = latitude == null ? null : 9.9 };

        [Fact]
        public void StudioDetailsHidesInstallationsWithoutVersionOrEnd()
        {
            var end = DateTimeOffset.Now.AddYears(1);
            var vm = new StudioDetailsViewModel(null, NullLogger<StudioDetailsViewModel>.Instance) { TextProvider = new KeyTextProvider() };
            vm.Prepare(new StudioDetailsViewModel.NavParameter("Brinotro Studio 17", new[]
            {
                new ApplicationItemResponse
                {
                    Product = new AppProductItem { Name = "Brinotro Studio 17" },
                    Installations = new[]
                    {
                        new InstallationItem { Version = "17.0.2", EndsAt = end },
                        new InstallationItem { EndsAt = end },
                        new InstallationItem { Version = "17.0.1" }
                    }
                },
                new ApplicationItemResponse
                {
                    Product = new AppProductItem { Name = "Brinotro Studio 17 Professional Lifetime" },
                    Installations = new[] { new InstallationItem { Version = "17.1.0" } }
                }
            }));

            // Each product adds a subversion header followed by its installations. Under the first
            // product only 17.0.2, which has both Version and EndsAt, is kept. The Lifetime
            // product keeps 17.1.0 even though it has no end date.
            Assert.Equal(new[] { "Subversion", "Installation", "Subversion", "Installation" },
                vm.InstallationsCollection.Select(x => x is StudioDetailsSubversionItem ? "Subversion" : "Installation"));
        }

        [Fact]
        public void SearchMapSkipsOfficesWithoutCoordinatesAndOffersStrippedScannerNames()
        {
            var vm = new SearchResellerMapViewModel(null, null, NullLogger<SearchResellerMapViewModel>.Instance) { TextProvider = new KeyTextProvider() };
            vm.Prepare(new SearchResellerMapViewModel.NavParameter(new[]
            {
                new ResellerItemResponse { Title = "A", Country = "Germany", Scanners = new[] { "Brinotro Ray" }, Addresses = new[] { Office(53.5), Office(null) } },
                new ResellerItemResponse { Title = "B", Country = "France", Scanners = new[] { "Brinotro Leo" }, PrimaryAddress = Office(48.8), Addresses = new ResellerAddressItem[0] },
                new ResellerItemResponse { Title = "C", Country = "Japan", PrimaryAddress = Office(null) }
            }));

            // A loses its office without coordinates, and B's primary address is used because its
            // Addresses list is empty. C has only a primary address without coordinates, so it
            // adds no office.
            Assert.Equal(new[] { "A", "B" }, vm.OfficesCollection.Select(x => x.Reseller.Title));
            // The expected filter names are the scanner names without their leading brand word.
            Assert.Equal(new[] { "Ray", "Leo" }, vm.FiltersNavParameter.PossibleScanners.Select(x => x.Name));
        }

        [Fact]
        public void MyResellerMapShowsLocatedOfficesDefaultFirst()
        {
            var vm = new MaResellerMapViewModel(null, null, NullLogger<MaResellerMapViewModel>.Instance);
            vm.Prepare(new MaResellerMapViewModel.NavParameter(new MyBrinotroResellerItem
            {
                Name = "Nordscan GmbH",
                Addresses = new[]
                {
                    new MyBrinotroAddressItem { City = "Munich", Latitude = 48.1, Longitude = 11.5 },
                    new MyBrinotroAddressItem { City = "Berlin" },
                    new MyBrinotroAddressItem { IsDefault = true, City = "Hamburg", Country = "", Address1 = "Am Hafen 3", Latitude = 53.5, Longitude = 9.9 }
                }
            }));

            // Berlin has no coordinates and is dropped, and the default Hamburg comes first even
            // though it is listed last.
            Assert.Equal(new[] { "Hamburg", "Munich" }, vm.OfficesCollection.Select(x => x.City));
            // The empty Country adds nothing, so the chosen address is the city and Address1
            // joined by a newline.
            Assert.Equal("Hamburg\nAm Hafen 3", vm.ChosenAddress);
        }
    }
}
