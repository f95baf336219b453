using VoicesToText.Core.Models;
using Whisper.net;

namespace VoicesToText.Core.Services;

public class TranscriptionService
{
    public async Task<TranscriptionResult> TranscribeAsync(string wavPath, string modelPath,
        TranscriptionOptions options, IProgress<int> progress, CancellationToken ct)
    {
        using var factory = WhisperFactory.FromPath(modelPath);
        await using var processor = factory.CreateBuilder().WithLanguage(options.Language).Build();
        await using var wav = File.OpenRead(wavPath);
        var segments = new List<TranscriptionSegment>();
        await foreach (var segment in processor.ProcessAsync(wav, ct))
        {
            segments.Add(new TranscriptionSegment(segment.Start, segment.End, segment.Text.Trim()));
            progress.Report(segments.Count);
        }

        return new TranscriptionResult
        {
            Language = options.Language,
            ModelName = Path.GetFileNameWithoutExtension(modelPath).Replace("ggml-", ""),
            TranscribedAt = DateTime.Now,
            Segments = segments
        };
    }
}
