using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using VoicesToText.App.Services;
using VoicesToText.App.ViewModels;
using VoicesToText.Core.Services;

namespace VoicesToText.App;

public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var navigation = AppServices.Create().BuildServiceProvider().GetRequiredService<NavigationService>();
        navigation.NavigateTo<MainViewModel>();
        new MainWindow { DataContext = navigation }.Show();
    }
}

public static class AppServices
{
    public static IServiceCollection Create() => new ServiceCollection()
        .AddSingleton(new HttpClient())
        .AddSingleton<AudioExtractorService>()
        .AddSingleton<TranscriptionService>()
        .AddSingleton<ModelManagerService>()
        .AddSingleton<ExportService>()
        .AddSingleton<HistoryService>()
        .AddSingleton<SettingsService>()
        .AddSingleton<UpdateCheckService>()
        .AddSingleton<DialogService>()
        .AddSingleton<ClipboardService>()
        .AddSingleton<NavigationService>()
        .AddSingleton<MainViewModel>()
        .AddTransient<HistoryViewModel>()
        .AddTransient<SettingsViewModel>();
}
