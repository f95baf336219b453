namespace VoicesToText.Core.Models;

public record HistoryEntry(string Id, string FileName, DateTime TranscribedAt, string Text);
