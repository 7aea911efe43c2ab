/*
 * Stands in for the device's maintenance operations without touching any hardware. Most
 * write-style calls wait a fixed delay and then report success, while the time-zone and file calls
 * answer from in-memory state built in the constructor. The zone object and the file list are
 * created once per instance and shared by every call, so SetTimeZoneAsync changes what later
 * GetTimeZoneAsync calls return. File listing and file lookup both read the same list.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System;
using MelneLin.ViewModels.Ray;
using SelteDex.Definitions.Requests;
using SelteDex.Definitions.Responses;
using SelteDex.Interfaces;

namespace MelneLin.Services.Mocks;

public partial class MockMaintenanceOperationsService : IMaintenanceOperationsService
{
    private readonly ZoneInfoResponse _zone;
    private readonly IEnumerable<PreviewImageItem> _files;

    public MockMaintenanceOperationsService()
    {
        // Gmt is set as a negative seven-hour offset next to its zone name; SetTimeZoneAsync later
        // replaces only Zone, so Gmt keeps this value.
        _zone = new ZoneInfoResponse
        {
            Gmt = -TimeSpan.FromHours(7),
            Zone = "America/Boise"
        };

        _files = MockPreviewImages();
    }

    public Task<DateTimeOffset> GetTimeAsync(CancellationToken token)
    {
        throw new NotImplementedException();
    }

    public Task<ZoneInfoResponse> GetTimeZoneAsync(CancellationToken token)
    {
        return Task.FromResult(_zone);
    }

    public Task<bool> SetNewRprAsync(string path, CancellationToken token)
    {
        // If the token is cancelled during the delay, the continuation is cancelled too, so the
        // task ends Canceled rather than returning false.
        return Task
                .Delay(2000, token)
                .ContinueWith(_ => true, token);

    }

    public Task<bool> SetNewSoftAsync(string path, CancellationToken token)
    {
        return Task
                .Delay(1000, token)
                .ContinueWith(_ => true, token);
    }

    public Task<bool> SetNextBootAsync(string sfrSd, CancellationToken token)
    {
        return Task
                .Delay(1000, token)
                .ContinueWith(_ => true, token);
    }

    public Task<bool> SetTimeAsync(DateTimeOffset time, CancellationToken token)
    {
        throw new NotImplementedException();
    }

    public Task<bool> SetTimeZoneAsync(string zonePath, CancellationToken token)
    {
        // The shared instance is mutated, so any ZoneInfoResponse obtained earlier from
        // GetTimeZoneAsync shows the new name as well.
        _zone.Zone = zonePath;
        return Task.FromResult(true);
    }

    public Task<bool> TransferAsync(TransferRequest request, CancellationToken token)
    {
        return Task
                .Delay(1000, token)
                .ContinueWith(_ => true, token);
    }

    public Task<string> GetTransferredFileNameAsync(CancellationToken token)
    {
        return Task
                .Delay(1000, token)
                .ContinueWith(_ => "tranferred_filename", token);
    }

    public Task<string> GetVersionAsync(CancellationToken token)
    {
        throw new NotImplementedException();
    }

    public Task<IEnumerable<string>> GetFilesListAsync(CancellationToken token)
    {
        // Select is lazy, so the paths are produced when the caller enumerates the result, not
        // inside Task.Run.
        return Task.Run(() => _files.Select(x => x.FilePath), token);
    }

    public Task<byte[]> GetFileAsync(string filePath, CancellationToken token)
    {
        // Matching uses exact, case-sensitive string equality; a path not in the list completes
        // the task with null.
        return Task.Run(() => _files.FirstOrDefault(x => x.FilePath == filePath)?.Data!, token);
    }

    /// <summary>
    /// Sample files of the scanner's card: three previews (a small grey JPEG each) stamped with
    /// their capture time, and a scan that is not a preview.
    /// </summary>
    private static IEnumerable<PreviewImageItem> MockPreviewImages()
    {
        var image = Convert.FromBase64String(
            "/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDABALDA4MChAODQ4SERATGCgaGBYWGDEjJR0oOjM9PDkzODdASFxOQERXRTc4UG1RV19iZ2hnPk1xeXBkeFxlZ2P/wAALCAAQABABAREA/8QAFQABAQAAAAAAAAAAAAAAAAAABwb/xAAWEAADAAAAAAAAAAAAAAAAAAAABUL/2gAIAQEAAD8Am0kiAkkP0kiAkk//2Q==");

        // All four entries share one byte array, so a caller that changes the bytes of one file
        // changes them for every file.
        return new List<PreviewImageItem>
        {
            new PreviewImageItem("/media/sd/Scans/scan_24_03_15_09_30_Preview.jpg", image),
            new PreviewImageItem("/media/sd/Scans/scan_24_03_15_10_05_Preview.jpg", image),
            new PreviewImageItem("/media/sd/Scans/scan_24_03_14_16_45_Preview.jpg", image),
            new PreviewImageItem("/media/sd/Scans/scan_24_03_15_10_05.fls", image)
        };
    }
}
