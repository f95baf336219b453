/*
 * Backs the main screen, which takes one audio or video file from selection through transcription
 * to copy or export. The user picks a file, and SetFile checks its format and clears any earlier
 * result. Transcribe first downloads the chosen Whisper model if it has no local path. It then
 * extracts audio to a temporary WAV, transcribes it, and saves the result to history, while
 * reporting progress through StatusMessage and ProgressValue. One CancellationTokenSource is
 * shared by the download, extraction and transcription steps, and CancelTranscription cancels
 * whichever step is running. Settings supply the starting language and model, and they remember
 * the last export folder.
 */
using System.Diagnostics;
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using VoicesToText.App.Services;
using VoicesToText.Core.Helpers;
using VoicesToText.Core.Models;
using VoicesToText.Core.Services;

namespace VoicesToText.App.ViewModels;

public partial class MainViewModel : ObservableObject
{
    private readonly AudioExtractorService _audioExtractor;
    private readonly TranscriptionService _transcriptionService;
    private readonly ModelManagerService _modelManager;
    private readonly ExportService _exportService;
    private readonly HistoryService _historyService;
    private readonly SettingsService _settingsService;
    private readonly DialogService _dialogService;
    private readonly ClipboardService _clipboardService;
    private readonly NavigationService _navigation;
    private readonly UpdateCheckService _updateCheck;

    [ObservableProperty] private string? _selectedFilePath;
    [ObservableProperty] private string? _selectedFileName;
    /// <summary>
    /// These defaults are overwritten in the constructor by the saved settings.
    /// </summary>
    [ObservableProperty] private string _selectedLanguage = "fr";
    [ObservableProperty] private string _selectedModel = "small";
    [ObservableProperty] private bool _isProcessing;
    [ObservableProperty] private string _statusMessage = "Prêt";
    /// <summary>
    /// Percentage on a 0–100 scale, filled by both the download and the transcription stages.
    /// </summary>
    [ObservableProperty] private double _progressValue;
    [ObservableProperty] private string? _transcriptionText;
    [ObservableProperty] private TranscriptionResult? _currentResult;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _hasResult;
    [ObservableProperty] private IReadOnlyList<WhisperModelInfo> _availableModels = [];
    [ObservableProperty] private bool _isUpdateAvailable;
    [ObservableProperty] private string _updateUrl = "";

    public IReadOnlyList<LanguageOption> Languages { get; } =
    [
        new("fr", "Français"), new("en", "English"), new("es", "Español"),
        new("de", "Deutsch"), new("it", "Italiano"), new("pt", "Português"),
        new("nl", "Nederlands"), new("ja", "日本語"), new("zh", "中文"),
        new("ko", "한국어"), new("ar", "العربية"), new("auto", "Auto-détection")
    ];

    /// <summary>
    /// Non-null only while a Transcribe run (download and/or transcription) is active;
    /// CancelTranscription signals it, and Transcribe disposes and clears it on every exit path.
    /// </summary>
    private CancellationTokenSource? _cts;

    public MainViewModel(
        AudioExtractorService audioExtractor,
        TranscriptionService transcriptionService,
        ModelManagerService modelManager,
        ExportService exportService,
        HistoryService historyService,
        SettingsService settingsService,
        DialogService dialogService,
        ClipboardService clipboardService,
        NavigationService navigation,
        UpdateCheckService updateCheck)
    {
        _audioExtractor = audioExtractor;
        _transcriptionService = transcriptionService;
        _modelManager = modelManager;
        _exportService = exportService;
        _historyService = historyService;
        _settingsService = settingsService;
        _dialogService = dialogService;
        _clipboardService = clipboardService;
        _navigation = navigation;
        _updateCheck = updateCheck;

        // Language and model come from persisted settings, so the first run uses whatever
        // SettingsService returns as defaults.
        var settings = _settingsService.Load();
        SelectedLanguage = settings.DefaultLanguage;
        SelectedModel = settings.SelectedModel;
        AvailableModels = _modelManager.GetAvailableModels();
        // The returned task is discarded, so the constructor does not wait for the update check to
        // finish.
        _ = CheckForUpdateAsync();
    }

    private async Task CheckForUpdateAsync()
    {
        await _updateCheck.CheckForUpdateAsync();
        // The flags are only raised here, never cleared, so a later check cannot hide the update
        // link once it has been shown.
        if (_updateCheck.IsUpdateAvailable)
        {
            IsUpdateAvailable = true;
            UpdateUrl = _updateCheck.DownloadUrl;
        }
    }

    [RelayCommand]
    private void SelectFile()
    {
        var path = _dialogService.OpenFileDialog();
        if (path is not null)
            SetFile(path);
    }

    public void SetFile(string path)
    {
        // On an unsupported file, only ErrorMessage changes; the previous selection and any shown
        // result stay as they were.
        if (!FileFormatHelper.IsSupported(path))
        {
            ErrorMessage = $"Format non supporté : {Path.GetExtension(path)}";
            return;
        }

        SelectedFilePath = path;
        SelectedFileName = Path.GetFileName(path);
        ErrorMessage = null;
        // A new file invalidates the old result, so the text, the result object and the HasResult
        // flag are cleared together.
        TranscriptionText = null;
        HasResult = false;
        CurrentResult = null;
    }

    [RelayCommand]
    private async Task Transcribe()
    {
        if (SelectedFilePath is null) return;
        // Captured locally so that a file change during the awaits below does not affect this run.
        var filePath = SelectedFilePath;

        var selectedModel = SelectedModel;
        var modelPath = _modelManager.GetModelPath(selectedModel);

        if (modelPath is null)
        {
            // When the configured model name is not in the known list, the method returns
            // silently, with no message.
            var modelInfo = AvailableModels.FirstOrDefault(m => m.Name == selectedModel);
            if (modelInfo is null)
                return;

            if (!_dialogService.Confirm(
                    $"Le modèle {modelInfo.DisplayName} ({modelInfo.SizeDisplay}) n'est pas installé.\n\n" +
                    $"Voulez-vous le télécharger maintenant ?",
                    "Modèle manquant — VoicesToText"))
                return;

            IsProcessing = true;
            ErrorMessage = null;
            ProgressValue = 0;
            // This source is reused by the transcription stage below through ??=, so one cancel
            // covers download and transcription alike.
            _cts = new CancellationTokenSource();

            try
            {
                StatusMessage = $"Téléchargement du modèle {modelInfo.DisplayName}…";
                var modelProgress = new Progress<double>(p =>
                {
                    // Download progress arrives as a fraction; for example, 0.42 becomes
                    // ProgressValue 42 and the text "… 42 %".
                    ProgressValue = p * 100;
                    StatusMessage = $"Téléchargement du modèle {modelInfo.DisplayName}… {p * 100:F0} %";
                });
                await _modelManager.DownloadModelAsync(selectedModel, modelProgress, _cts.Token);
                AvailableModels = _modelManager.GetAvailableModels();
                // Reasserts the captured model name after AvailableModels is replaced by the
                // refreshed list.
                SelectedModel = selectedModel;
                modelPath = _modelManager.GetModelPath(selectedModel);

                // Even after a download that throws nothing, a missing path counts as failure, so
                // IsProcessing is reset and the source is released before returning.
                if (modelPath is null)
                {
                    ErrorMessage = "Le modèle n'a pas pu être téléchargé.";
                    StatusMessage = "Erreur";
                    IsProcessing = false;
                    _cts?.Dispose();
                    _cts = null;
                    return;
                }

                StatusMessage = "Modèle téléchargé, lancement de la transcription…";
            }
            catch (OperationCanceledException)
            {
                StatusMessage = "Téléchargement annulé";
                IsProcessing = false;
                _cts?.Dispose();
                _cts = null;
                return;
            }
            catch (Exception ex)
            {
                ErrorMessage = $"Échec du téléchargement : {ex.Message}";
                StatusMessage = "Erreur";
                IsProcessing = false;
                _cts?.Dispose();
                _cts = null;
                return;
            }
        }

        IsProcessing = true;
        ErrorMessage = null;
        ProgressValue = 0;
        // Keeps the source created for the download if there was one; otherwise, a fresh source is
        // made for this transcription.
        _cts ??= new CancellationTokenSource();
        string? wavPath = null;

        try
        {
            StatusMessage = "Extraction audio…";
            ProgressValue = 10;
            wavPath = await _audioExtractor.ExtractToWavAsync(filePath, _cts.Token);
            // Duration is read from the original file, not from the extracted WAV.
            var duration = await _audioExtractor.GetDurationAsync(filePath);

            StatusMessage = "Transcription en cours…";
            ProgressValue = 30;

            var options = new TranscriptionOptions { Language = SelectedLanguage };
            var whisperProgress = new Progress<int>(seg =>
            {
                StatusMessage = $"Transcription… ({seg} segments)";
                // Each segment adds 2 points from a base of 30, capped at 95 so that 100 only
                // appears on completion; 10 segments give 50, and 40 segments would give 110 but
                // show 95.
                ProgressValue = Math.Min(30 + seg * 2, 95);
            });

            var result = await _transcriptionService.TranscribeAsync(
                wavPath, modelPath, options, whisperProgress, _cts.Token);

            // The result is rebuilt so that SourceFilePath and Duration refer to the user's file
            // instead of the temporary WAV.
            var finalResult = new TranscriptionResult
            {
                SourceFilePath = filePath,
                Language = result.Language,
                ModelName = result.ModelName,
                Duration = duration,
                TranscribedAt = result.TranscribedAt,
                Segments = result.Segments
            };

            CurrentResult = finalResult;
            TranscriptionText = finalResult.FullText;
            HasResult = true;
            StatusMessage = $"Terminé — {finalResult.Segments.Count} segments";
            ProgressValue = 100;

            // History is saved only after a successful transcription; cancelled or failed runs are
            // not recorded.
            _historyService.Save(finalResult);
        }
        catch (OperationCanceledException)
        {
            StatusMessage = "Annulé";
        }
        catch (Exception ex)
        {
            ErrorMessage = $"Erreur : {ex.Message}";
            StatusMessage = "Erreur";
        }
        finally
        {
            IsProcessing = false;
            // The temporary WAV is removed whatever the outcome, but only if extraction got far
            // enough to return a path.
            if (wavPath is not null) PathHelper.CleanupTempFile(wavPath);
            _cts?.Dispose();
            _cts = null;
        }
    }

    [RelayCommand]
    private void CancelTranscription() => _cts?.Cancel();

    [RelayCommand]
    private void CopyText()
    {
        if (TranscriptionText is not null)
            _clipboardService.CopyToClipboard(TranscriptionText);
    }

    [RelayCommand]
    private void Export(string formatStr)
    {
        if (CurrentResult is null) return;

        // formatStr must be an ExportFormat member name; Enum.Parse is case-sensitive here and
        // throws on anything else.
        var format = Enum.Parse<Core.Enums.ExportFormat>(formatStr);
        var ext = format switch
        {
            Core.Enums.ExportFormat.Txt => "txt",
            Core.Enums.ExportFormat.Docx => "docx",
            Core.Enums.ExportFormat.Pdf => "pdf",
            Core.Enums.ExportFormat.Srt => "srt",
            Core.Enums.ExportFormat.Vtt => "vtt",
            _ => "txt"
        };

        var filter = $"Fichier {ext.ToUpperInvariant()}|*.{ext}";
        // The suggested name reuses the source file's base name, for example "interview.mp4"
        // becomes "interview.srt"; with no file selected, it becomes "transcription.srt".
        var defaultName = Path.GetFileNameWithoutExtension(SelectedFilePath ?? "transcription") + "." + ext;

        var settings = _settingsService.Load();
        var path = _dialogService.SaveFileDialog(defaultName, filter, settings.LastExportDirectory);

        if (path is not null)
        {
            _exportService.Export(CurrentResult, path, format);
            // Settings are reloaded and saved only when a path was chosen, so cancelling the
            // dialog keeps the previous export folder.
            settings.LastExportDirectory = Path.GetDirectoryName(path);
            _settingsService.Save(settings);
            StatusMessage = $"Exporté : {Path.GetFileName(path)}";
        }
    }

    [RelayCommand]
    private void NavigateToHistory() => _navigation.NavigateTo<HistoryViewModel>();

    [RelayCommand]
    private void NavigateToSettings() => _navigation.NavigateTo<SettingsViewModel>();

    [RelayCommand]
    private static void OpenDonate()
    {
        var url = "https://www.paypal.com/donate/?hosted_button_id=YOUR_BUTTON_ID";
        // UseShellExecute makes the system open the address with the default browser instead of
        // treating it as an executable.
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }

    [RelayCommand]
    private void OpenUpdate()
    {
        // Guards against launching before an update was found, since UpdateUrl starts out empty.
        if (string.IsNullOrEmpty(UpdateUrl)) return;
        Process.Start(new ProcessStartInfo(UpdateUrl) { UseShellExecute = true });
    }
}
