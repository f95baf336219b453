using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using MigraDocCore.Rendering;
using VoicesToText.Core.Enums;
using VoicesToText.Core.Models;

namespace VoicesToText.Core.Services;

public class ExportService
{
    public void Export(TranscriptionResult result, string path, ExportFormat format)
    {
        switch (format)
        {
            case ExportFormat.Docx:
                using (var doc = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
                    doc.AddMainDocumentPart().Document =
                        new Document(new Body(result.Segments.Select(s => new Paragraph(new Run(new Text(s.Text))))));
                break;
            case ExportFormat.Pdf:
                var pdf = new MigraDocCore.DocumentObjectModel.Document();
                var section = pdf.AddSection();
                foreach (var segment in result.Segments) section.AddParagraph(segment.Text);
                var renderer = new PdfDocumentRenderer(true) { Document = pdf };
                renderer.RenderDocument();
                renderer.PdfDocument.Save(path);
                break;
            case ExportFormat.Srt or ExportFormat.Vtt:
                var srt = format == ExportFormat.Srt;
                File.WriteAllText(path, (srt ? "" : "WEBVTT\n\n") + string.Concat(result.Segments.Select((s, i) =>
                    (srt ? $"{i + 1}\n" : "") + $"{Time(s.Start, srt)} --> {Time(s.End, srt)}\n{s.Text}\n\n")));
                break;
            default:
                File.WriteAllText(path, result.FullText);
                break;
        }
    }

    private static string Time(TimeSpan t, bool srt) =>
        $"{(int)t.TotalHours:00}:{t.Minutes:00}:{t.Seconds:00}{(srt ? ',' : '.')}{t.Milliseconds:000}";
}
