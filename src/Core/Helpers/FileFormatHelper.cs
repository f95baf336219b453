namespace VoicesToText.Core.Helpers;

public static class FileFormatHelper
{
    public static readonly string[] SupportedExtensions =
        [".mp3", ".wav", ".m4a", ".flac", ".ogg", ".opus", ".aac", ".wma", ".mp4", ".mkv", ".mov", ".avi", ".webm", ".wmv"];

    public static bool IsSupported(string path) =>
        SupportedExtensions.Contains(Path.GetExtension(path), StringComparer.OrdinalIgnoreCase);
}
