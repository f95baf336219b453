using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VoicesToText.App.Services;
using VoicesToText.Core.Models;
using VoicesToText.Core.Services;

namespace VoicesToText.App.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    private readonly SettingsService _settingsService;
    private readonly NavigationService _navigation;

    public AppSettings Settings { get; }
    public IReadOnlyList<LanguageOption> Languages { get; }
    public IReadOnlyList<WhisperModelInfo> AvailableModels { get; }

    public SettingsViewModel(SettingsService settingsService, ModelManagerService modelManager, MainViewModel main, NavigationService navigation)
    {
        _settingsService = settingsService;
        _navigation = navigation;
        Settings = _settingsService.Load();
        Languages = main.Languages;
        AvailableModels = modelManager.GetAvailableModels();
    }

    [RelayCommand]
    private void Save()
    {
        _settingsService.Save(Settings);
        _navigation.NavigateTo<MainViewModel>();
    }

    [RelayCommand]
    private void GoBack() => _navigation.NavigateTo<MainViewModel>();
}
