using System.Windows;

namespace VoicesToText.App.Services;

public class ClipboardService
{
    public void CopyToClipboard(string text) => Clipboard.SetText(text);
}
