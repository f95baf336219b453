using System.Text.Json;
using VoicesToText.Core.Helpers;
using VoicesToText.Core.Models;

namespace VoicesToText.Core.Services;

public class SettingsService
{
    private readonly string _filePath;

    public SettingsService(string? filePath = null)
    {
        _filePath = filePath ?? Path.Combine(PathHelper.AppDataFolder, "settings.json");
    }

    public AppSettings Load() =>
        File.Exists(_filePath) ? JsonSerializer.Deserialize<AppSettings>(File.ReadAllText(_filePath)) ?? new() : new();

    public void Save(AppSettings settings)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        File.WriteAllText(_filePath, JsonSerializer.Serialize(settings));
    }
}
