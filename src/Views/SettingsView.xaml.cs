/*
 * Code-behind for the settings screen that only loads its XAML-defined layout.
 */
using System.Windows.Controls;

namespace VoicesToText.App.Views;

public partial class SettingsView : UserControl
{
    public SettingsView()
    {
        InitializeComponent();
    }
}
