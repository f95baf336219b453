using System.Windows.Controls;

namespace VoicesToText.App.Views;

public partial class MainView : UserControl
{
    public MainView()
    {
        InitializeComponent();
    }
}
