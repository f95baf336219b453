using System.Text.Json;
using VoicesToText.Core.Helpers;
using VoicesToText.Core.Models;

namespace VoicesToText.Core.Services;

public class HistoryService
{
    private readonly string _filePath;

    public HistoryService(string? filePath = null)
    {
        _filePath = filePath ?? Path.Combine(PathHelper.AppDataFolder, "history.json");
    }

    public IReadOnlyList<HistoryEntry> LoadAll() =>
        File.Exists(_filePath) ? JsonSerializer.Deserialize<List<HistoryEntry>>(File.ReadAllText(_filePath)) ?? [] : [];

    public void Save(TranscriptionResult result) =>
        Write(LoadAll().Prepend(new HistoryEntry(Guid.NewGuid().ToString(),
            Path.GetFileName(result.SourceFilePath), result.TranscribedAt, result.FullText)));

    public void Delete(string id) => Write(LoadAll().Where(e => e.Id != id));

    public void ClearAll() => Write([]);

    private void Write(IEnumerable<HistoryEntry> entries)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        File.WriteAllText(_filePath, JsonSerializer.Serialize(entries));
    }
}
