namespace VoicesToText.Core.Models;

public class AppSettings
{
    public string DefaultLanguage { get; set; } = "fr";
    public string SelectedModel { get; set; } = "small";
    public string? LastExportDirectory { get; set; }
}
