namespace VoicesToText.Core.Models;

public record WhisperModelInfo(string Name, string DisplayName, string SizeDisplay, bool IsInstalled);
