using System.Windows.Controls;

namespace VoicesToText.App.Views;

public partial class HistoryView : UserControl
{
    public HistoryView()
    {
        InitializeComponent();
    }
}
