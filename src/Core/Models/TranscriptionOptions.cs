namespace VoicesToText.Core.Models;

public class TranscriptionOptions
{
    public string Language { get; set; } = "auto";
}
