using System.Windows;
using Microsoft.Win32;
using VoicesToText.Core.Helpers;

namespace VoicesToText.App.Services;

public class DialogService
{
    public string? OpenFileDialog()
    {
        var dialog = new OpenFileDialog
            { Filter = "Fichiers audio et vidéo|" + string.Join(";", FileFormatHelper.SupportedExtensions.Select(e => "*" + e)) };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    public string? SaveFileDialog(string defaultName, string filter, string? initialDirectory)
    {
        var dialog = new SaveFileDialog { FileName = defaultName, Filter = filter, InitialDirectory = initialDirectory ?? "" };
        return dialog.ShowDialog() == true ? dialog.FileName : null;
    }

    public bool Confirm(string message, string title) =>
        MessageBox.Show(message, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
}
