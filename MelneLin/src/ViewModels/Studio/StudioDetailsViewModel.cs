/*
 * Turns the applications in the navigation parameter into one flat list of header and installation
 * rows for a studio details page. Prepare splits the applications by whether the product name
 * contains "professional", ignoring case. All professional products share one combined header
 * followed by their installations, and every other product gets its own header followed by its
 * installations. Only installations with a non-empty version that either have an end date or
 * belong to a lifetime product are listed. The finished list is added to InstallationsCollection
 * in a single call at the end of Prepare.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MelneLin.ViewModels.Common;
using Business.Definitions.Responses.MyBrinotro;
using Microsoft.Extensions.Logging;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Text.RegularExpressions;

namespace MelneLin.ViewModels.Studio
{
    public class StudioDetailsViewModel : PageViewModel<StudioDetailsViewModel.NavParameter>
    {
        public StudioDetailsViewModel(IMvxNavigationService navigationService, ILogger<StudioDetailsViewModel> logger)
            : base(navigationService, logger)
        {
            InstallationsCollection = new MvxObservableCollection<StudioDetailsBaseItem>();
        }

        public MvxObservableCollection<StudioDetailsBaseItem> InstallationsCollection { get; }

        public override void Prepare(NavParameter parameter)
        {
            base.Prepare(parameter);

            var items = new List<StudioDetailsBaseItem>();

            // The second clause already implies the first, so this selects every name containing
            // "professional", for example both "Brinotro Studio 12 Professional" and a lifetime
            // variant of it.
            var professionalVersions = parameter
                .Applications
                .Where(x => x.Product.Name.Contains("professional", StringComparison.OrdinalIgnoreCase)
                            || x.Product.Name.Contains("professional", StringComparison.OrdinalIgnoreCase) && x.Product.Name.Contains("lifetime", StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (professionalVersions.Any())
            {
                var installations = new List<StudioDetailsInstallationItem>();

                foreach (var professionalVersion in professionalVersions)
                {
                    // A null Installations list yields null here, and null?.Count > 0 is false, so
                    // such a product adds no rows.
                    var validInstallations = professionalVersion.Installations?
                        .Where(installation => (installation.EndsAt != null || professionalVersion.Product.Name.Contains("lifetime", StringComparison.OrdinalIgnoreCase)) && !string.IsNullOrEmpty(installation.Version))
                        .ToList();

                    var hasValidInstallations = validInstallations?.Count > 0;

                    if (hasValidInstallations)
                    {
                        // The lifetime flag is taken from the product name and passed to every row
                        // of that product.
                        installations.AddRange(validInstallations.Select(x => new StudioDetailsInstallationItem(TextProvider, x,
                            professionalVersion.Product.Name.Contains("lifetime", StringComparison.OrdinalIgnoreCase))));
                    }
                }

                // The header is added even when no installation passed the filter. Null counts add
                // 0, so products with 2 of 5 and 1 of 3 used give 3 of 8.
                items.Add(new StudioDetailsSubversionItem(TextProvider, "Professional", professionalVersions.Sum(x => x.UsedInstallations.GetValueOrDefault()),
                    professionalVersions.Sum(x => x.TotalInstallations.GetValueOrDefault())));
                items.AddRange(installations);
            }

            // This condition reduces to the negation of the professional filter, so each
            // application lands in exactly one of the two groups.
            var otherVersions = parameter
                .Applications
                .Where(x => !x.Product.Name.Contains("professional", StringComparison.OrdinalIgnoreCase)
                            && (!x.Product.Name.Contains("professional", StringComparison.OrdinalIgnoreCase) || !x.Product.Name.Contains("lifetime", StringComparison.OrdinalIgnoreCase)))
                .ToList();

            if (otherVersions.Any())
            {
                var groupedItems = new List<StudioDetailsBaseItem>();
                foreach (var otherVersion in otherVersions)
                {
                    // The header title is the text after "Brinotro Studio", a number and an
                    // optional space, so "Brinotro Studio 12 Lite" gives "Lite". A name that does
                    // not match gives an empty title.
                    groupedItems.Add(new StudioDetailsSubversionItem(TextProvider,
                        Regex.Match(otherVersion.Product.Name, @"^Brinotro Studio \d+ ?(.*)$").Groups[1].Value,
                        otherVersion.UsedInstallations.GetValueOrDefault(), otherVersion.TotalInstallations.GetValueOrDefault()));

                    // Same rule as for professional products, checked against this product's own
                    // name.
                    var validInstallations = otherVersion.Installations?
                        .Where(installation => (installation.EndsAt != null || otherVersion.Product.Name.Contains("lifetime", StringComparison.OrdinalIgnoreCase)) && !string.IsNullOrEmpty(installation.Version))
                        .ToList();

                    var hasValidInstallations = validInstallations?.Count > 0;

                    if (hasValidInstallations)
                    {
                        groupedItems.AddRange(validInstallations.Select(x => new StudioDetailsInstallationItem(TextProvider, x,
                            otherVersion.Product.Name.Contains("lifetime", StringComparison.OrdinalIgnoreCase))));
                    }
                }

                items.AddRange(groupedItems);
            }

            // Professional rows come first, then each other product's header and rows in input
            // order.
            InstallationsCollection.AddRange(items);
        }

        public class NavParameter
        {
            public NavParameter(string majorVersion, IEnumerable<ApplicationItemResponse> applications)
            {
                MajorVersion = majorVersion;
                Applications = applications;
            }

            public string MajorVersion { get; }

            public IEnumerable<ApplicationItemResponse> Applications { get; }
        }
    }
}
