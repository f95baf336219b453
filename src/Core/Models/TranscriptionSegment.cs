namespace VoicesToText.Core.Models;

public record TranscriptionSegment(TimeSpan Start, TimeSpan End, string Text);
