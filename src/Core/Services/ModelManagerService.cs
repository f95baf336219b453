using VoicesToText.Core.Helpers;
using VoicesToText.Core.Models;

namespace VoicesToText.Core.Services;

public class ModelManagerService
{
    private static readonly (string Name, string DisplayName, string Size)[] Models =
    [
        ("tiny", "Tiny", "75 Mo"), ("base", "Base", "142 Mo"), ("small", "Small", "466 Mo"),
        ("medium", "Medium", "1,5 Go"), ("large-v3", "Large v3", "2,9 Go")
    ];

    private readonly HttpClient _http;
    private readonly string _modelsFolder;
    private readonly string _downloadUrl;

    public ModelManagerService(HttpClient http, string? modelsFolder = null,
        string downloadUrl = "https://huggingface.co/ggerganov/whisper.cpp/resolve/main/")
    {
        _http = http;
        _modelsFolder = modelsFolder ?? Path.Combine(PathHelper.AppDataFolder, "models");
        _downloadUrl = downloadUrl;
    }

    public IReadOnlyList<WhisperModelInfo> GetAvailableModels() =>
        Models.Select(m => new WhisperModelInfo(m.Name, m.DisplayName, m.Size, GetModelPath(m.Name) is not null)).ToList();

    public string? GetModelPath(string name) => File.Exists(FilePath(name)) ? FilePath(name) : null;

    private string FilePath(string name) => Path.Combine(_modelsFolder, $"ggml-{name}.bin");

    public async Task DownloadModelAsync(string name, IProgress<double> progress, CancellationToken ct)
    {
        using var response = (await _http.GetAsync($"{_downloadUrl}ggml-{name}.bin", HttpCompletionOption.ResponseHeadersRead, ct))
            .EnsureSuccessStatusCode();
        var total = response.Content.Headers.ContentLength ?? 0;
        Directory.CreateDirectory(_modelsFolder);
        var tempPath = FilePath(name) + ".part";
        await using (var input = await response.Content.ReadAsStreamAsync(ct))
        await using (var output = File.Create(tempPath))
        {
            var buffer = new byte[81920];
            int read;
            while ((read = await input.ReadAsync(buffer, ct)) > 0)
            {
                await output.WriteAsync(buffer.AsMemory(0, read), ct);
                if (total > 0) progress.Report((double)output.Length / total);
            }
        }
        File.Move(tempPath, FilePath(name), true);
        progress.Report(1);
    }
}
