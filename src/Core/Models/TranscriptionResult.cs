namespace VoicesToText.Core.Models;

public class TranscriptionResult
{
    public string SourceFilePath { get; init; } = "";
    public string Language { get; init; } = "";
    public string ModelName { get; init; } = "";
    public TimeSpan Duration { get; init; }
    public DateTime TranscribedAt { get; init; }
    public IReadOnlyList<TranscriptionSegment> Segments { get; init; } = [];
    public string FullText => string.Join(" ", Segments.Select(s => s.Text));
}
