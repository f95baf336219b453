namespace VoicesToText.Core.Helpers;

public static class PathHelper
{
    public static string AppDataFolder { get; } =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VoicesToText");

    public static string GetTempWavPath() => Path.Combine(Path.GetTempPath(), $"voicestotext_{Guid.NewGuid():N}.wav");

    public static void CleanupTempFile(string path)
    {
        try { File.Delete(path); }
        catch (IOException) { }
    }
}
