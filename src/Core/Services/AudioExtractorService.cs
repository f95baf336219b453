using FFMpegCore;
using VoicesToText.Core.Helpers;

namespace VoicesToText.Core.Services;

public class AudioExtractorService
{
    public async Task<string> ExtractToWavAsync(string path, CancellationToken ct)
    {
        var wavPath = PathHelper.GetTempWavPath();
        try
        {
            await FFMpegArguments.FromFileInput(path)
                .OutputToFile(wavPath, true, o => o.WithCustomArgument("-vn -ac 1 -ar 16000 -c:a pcm_s16le"))
                .CancellableThrough(ct)
                .ProcessAsynchronously();
            return wavPath;
        }
        catch
        {
            PathHelper.CleanupTempFile(wavPath);
            throw;
        }
    }

    public async Task<TimeSpan> GetDurationAsync(string path) => (await FFProbe.AnalyseAsync(path)).Duration;
}
