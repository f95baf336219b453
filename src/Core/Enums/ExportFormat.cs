namespace VoicesToText.Core.Enums;

public enum ExportFormat { Txt, Docx, Pdf, Srt, Vtt }
