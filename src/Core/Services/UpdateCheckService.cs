using System.Net.Http.Json;
using System.Text.Json;

namespace VoicesToText.Core.Services;

public class UpdateCheckService
{
    private readonly HttpClient _http;
    private readonly string _releaseUrl;

    public bool IsUpdateAvailable { get; private set; }
    public string DownloadUrl { get; private set; } = "";

    public UpdateCheckService(HttpClient http,
        string releaseUrl = "https://api.github.com/repos/YOUR_ACCOUNT/VoicesToText/releases/latest")
    {
        _http = http;
        _releaseUrl = releaseUrl;
    }

    public async Task CheckForUpdateAsync()
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, _releaseUrl) { Headers = { { "User-Agent", "VoicesToText" } } };
        using var response = (await _http.SendAsync(request)).EnsureSuccessStatusCode();
        var release = await response.Content.ReadFromJsonAsync<JsonElement>();
        var tag = release.GetProperty("tag_name").GetString()!;
        if (Version.TryParse(tag.TrimStart('v'), out var latest)
            && latest > typeof(UpdateCheckService).Assembly.GetName().Version)
        {
            DownloadUrl = release.GetProperty("html_url").GetString()!;
            IsUpdateAvailable = true;
        }
    }
}
