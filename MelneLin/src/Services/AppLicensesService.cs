/*
 * Builds one plain-text block of third-party license notices. GetLicensesAsync walks a fixed
 * package list and awaits GetPackageLicense once per package, in the order written. It then adds a
 * platform list: on iOS those entries are read as LicenseIos, and on every other platform as
 * LicenseAndroid. Each entry is the package name, a blank line, the license text read through the
 * file provider, and another blank line. The file provider turns the name and file type into a
 * path. Reads run one after another, so the output order matches the source order.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MelneLin.Definitions.Types;
using MelneLin.Services.Interfaces;
using Xamarin.Essentials;

namespace MelneLin.Services
{
    public class AppLicensesService : IAppLicensesService
    {
        private readonly IFileProvider _fileProvider;

        public AppLicensesService(
            IFileProvider fileProvider)
        {
            _fileProvider = fileProvider;
        }

        /// <summary>
        /// If any read throws or the token is cancelled, the exception propagates and no partial
        /// text is returned.
        /// </summary>
        public async Task<string> GetLicensesAsync(CancellationToken token)
        {
            // The block opens with two empty lines, and each Append copies in one package section.
            // For example, "Polly" adds "Polly", an empty line, the license text, and another
            // empty line, with each AppendLine using Environment.NewLine.
            var stringBuilder = new StringBuilder()
                .AppendLine()
                .AppendLine()
                .Append(await GetPackageLicense("Autofac.Extras.Moq", InternalFileType.License, token))
                .Append(await GetPackageLicense("AutoMapper", InternalFileType.License, token))
                .Append(await GetPackageLicense("coverlet.collector", InternalFileType.License, token))
                .Append(await GetPackageLicense("FluentValidation", InternalFileType.License, token))
                .Append(await GetPackageLicense("JunitXml.TestLogger", InternalFileType.License, token))
                .Append(await GetPackageLicense("LiteDB", InternalFileType.License, token))
                .Append(await GetPackageLicense("MimeTypeMapOfficial", InternalFileType.License, token))
                .Append(await GetPackageLicense("Moq", InternalFileType.License, token))
                .Append(await GetPackageLicense("MvvmCross", InternalFileType.License, token))
                .Append(await GetPackageLicense("Newtonsoft.Json", InternalFileType.License, token))
                .Append(await GetPackageLicense("OpenTl.BouncyCastle", InternalFileType.License, token))
                .Append(await GetPackageLicense("Polly", InternalFileType.License, token))
                .Append(await GetPackageLicense("ReactiveUI", InternalFileType.License, token))
                .Append(await GetPackageLicense("RestSharp", InternalFileType.License, token))
                .Append(await GetPackageLicense("Xamarin.Essentials", InternalFileType.License, token))
                .Append(await GetPackageLicense("xunit.runner.visualstudio", InternalFileType.License, token))
                .Append(await GetPackageLicense("xunit", InternalFileType.License, token))
                .Append(await GetPackageLicense("XunitXml.TestLogger", InternalFileType.License, token));

            // Any platform that is not iOS, not only Android, takes the Android list and the
            // LicenseAndroid file type.
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                stringBuilder
                    .Append(await GetPackageLicense("Cirrious.FluentLayout", InternalFileType.LicenseIos, token))
                    .Append(await GetPackageLicense("Xamarin.FFImageLoading", InternalFileType.LicenseIos, token))
                    .Append(await GetPackageLicense("Xamarin.Firebase.iOS", InternalFileType.LicenseIos, token));
            }
            else
            {
                stringBuilder
                    .Append(await GetPackageLicense("Xamarin.Firebase.Android", InternalFileType.LicenseAndroid, token))
                    .Append(await GetPackageLicense("Xamarin.AndroidX", InternalFileType.LicenseAndroid, token))
                    .Append(await GetPackageLicense("Xamarin.Google", InternalFileType.LicenseAndroid, token))
                    .Append(await GetPackageLicense("Xamarin.GooglePlayServices.Maps", InternalFileType.LicenseAndroid, token))
                    .Append(await GetPackageLicense("Xamarin.Kotlin.StdLib", InternalFileType.LicenseAndroid, token))
                    .Append(await GetPackageLicense("Xam.Plugins.Android.ExoPlayer.UI", InternalFileType.LicenseAndroid, token))
                    .Append(await GetPackageLicense("Square.Picasso", InternalFileType.LicenseAndroid, token));
            }

            // A final newline closes the last package section.
            stringBuilder.AppendLine();

            return stringBuilder.ToString();
        }

        /// <summary>
        /// The package name also serves as the file name. With License and "Polly", FileProvider
        /// reads "Licenses/Polly.txt" on Android and "Data/Licenses/Polly.txt" on iOS. Each call
        /// builds and returns its own builder.
        /// </summary>
        private async Task<StringBuilder> GetPackageLicense(string packageName, InternalFileType licenseType, CancellationToken token)
        {
            var result = new StringBuilder()
                .AppendLine(packageName)
                .AppendLine();

            var license = await _fileProvider.ReadAllTextAsync(licenseType, packageName, token);

            return result
                .AppendLine(license)
                .AppendLine();
        }
    }
}
