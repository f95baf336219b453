using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Extensions.DependencyInjection;

namespace VoicesToText.App.Services;

public partial class NavigationService : ObservableObject
{
    private readonly IServiceProvider _services;

    [ObservableProperty] private object? _currentViewModel;

    public NavigationService(IServiceProvider services)
    {
        _services = services;
    }

    public void NavigateTo<T>() where T : notnull => CurrentViewModel = _services.GetRequiredService<T>();
}
