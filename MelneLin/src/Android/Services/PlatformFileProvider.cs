/*
 * Reads files bundled in the Android app's assets, returning their text, an open stream, or
 * whether a name exists.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using MelneLin.Services.Interfaces;

namespace MelneLin.Android.Services;

public class PlatformFileProvider : IPlatformFileProvider
{
    public async Task<string> ReadAllTextAsync(
        string filePath,
        System.Threading.CancellationToken token)
    {
        await using var fileStream = Application.Context.Assets.Open(filePath);
        using var streamReader = new StreamReader(fileStream);
        return await streamReader.ReadToEndAsync();
    }

    public Stream GetStream(string filePath)
    {
        return Application.Context.Assets.Open(filePath);
    }

    public bool Exists(string filePath)
    {
        // Only names at the root of the assets folder are listed, and matching is by suffix, so
        // "data.json" also matches "mydata.json".
        var list = Application.Context.Assets.List(string.Empty);
        return list is not null && list.Any(x => x.EndsWith(filePath));
    }
}
