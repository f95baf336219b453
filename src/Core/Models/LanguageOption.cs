namespace VoicesToText.Core.Models;

public record LanguageOption(string Code, string Name);
