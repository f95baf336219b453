/*
 * Lists saved history entries and lets a view delete one, clear all, copy an entry's text or
 * return to the main screen. Each delete or clear goes to the history service first and is
 * followed by a full reload, so the shown list matches what the service returns.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VoicesToText.App.Services;
using VoicesToText.Core.Models;
using VoicesToText.Core.Services;

namespace VoicesToText.App.ViewModels;

public partial class HistoryViewModel : ObservableObject
{
    private readonly HistoryService _historyService;
    private readonly ClipboardService _clipboardService;
    private readonly NavigationService _navigation;

    [ObservableProperty]
    private IReadOnlyList<HistoryEntry> _entries = Array.Empty<HistoryEntry>();

    [ObservableProperty]
    private HistoryEntry? _selectedEntry;

    [ObservableProperty]
    private bool _hasEntries;

    public HistoryViewModel(
        HistoryService historyService,
        ClipboardService clipboardService,
        NavigationService navigation)
    {
        _historyService = historyService;
        _clipboardService = clipboardService;
        _navigation = navigation;
        Refresh();
    }

    private void Refresh()
    {
        Entries = _historyService.LoadAll();
        // Derived here rather than bound to Entries, so it stays correct only while Entries is
        // assigned through this method.
        HasEntries = Entries.Count > 0;
    }

    [RelayCommand]
    private void Delete(string id)
    {
        _historyService.Delete(id);
        Refresh();
    }

    [RelayCommand]
    private void ClearAll()
    {
        _historyService.ClearAll();
        Refresh();
    }

    [RelayCommand]
    private void CopyText(string text)
    {
        _clipboardService.CopyToClipboard(text);
    }

    [RelayCommand]
    private void GoBack() => _navigation.NavigateTo<MainViewModel>();
}
