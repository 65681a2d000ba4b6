/*
 * Renders chart images into one PDF with SkiaSharp, hands the finished stream to the storage
 * service and returns the file path that the service reports. InOrder sorts each dictionary of
 * streams, and the productivity charts come before the powder charts. Each image is scaled to the
 * content width and moves to a fresh page when it would cross the bottom margin. Cancellation is
 * checked before each chart and propagates, while any other exception becomes a failed Result
 * carrying its message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CSharpFunctionalExtensions;
using RalmeRia.Dtos;
using RalmeRia.Services.Interfaces;
using SkiaSharp;

namespace RalmeRia.Services.Impl
{
    /// <summary>
    /// Writes one A4 PDF: the OptiStar name, then the productivity and the powder charts, each in
    /// Hourly/Daily/Monthly/Annual order (taken from the dictionary keys), two charts a page.
    /// </summary>
    public class ChartReportService : IChartReportService
    {
        /// <summary>
        /// A4 size in PDF points, with the margin kept on every side, which leaves a content width
        /// of 515.
        /// </summary>
        private const float PageWidth = 595, PageHeight = 842, Margin = 40;
        /// <summary>
        /// Sort index used by InOrder; a key that ends in none of these gets index -1 and sorts
        /// before Hourly.
        /// </summary>
        private static readonly string[] Periods = { "Hourly", "Daily", "Monthly", "Annual" };

        private readonly IStorageService _storageService;

        public ChartReportService(IStorageService storageService)
        {
            _storageService = storageService ?? throw new ArgumentNullException(nameof(storageService));
        }

        public async Task<Result<string>> CreatePdfAndGetFilePath(string fileName, OptiStarChartStreams chartStreams, CancellationToken ct)
        {
            try
            {
                var pdf = new MemoryStream();
                using (var document = SKDocument.CreatePdf(pdf))
                using (var paint = new SKPaint { IsAntialias = true, TextSize = 24, Color = SKColors.Black })
                {
                    var canvas = document.BeginPage(PageWidth, PageHeight);
                    canvas.DrawText(chartStreams.OptiStarName, Margin, Margin + paint.TextSize, paint);
                    var y = Margin + paint.TextSize * 2;
                    foreach (var chart in InOrder(chartStreams.ProductivityStreams).Concat(InOrder(chartStreams.PowderStreams)))
                    {
                        ct.ThrowIfCancellationRequested();
                        using (var image = SKImage.FromEncodedData(chart))
                        {
                            // Keeps the aspect ratio at 515 wide. A 1000 by 600 image gets 309:
                            // the first chart starts at 88 and ends at 397, the next starts at 417
                            // and ends at 726, and a third would pass 802 and so opens a new page.
                            var height = (PageWidth - 2 * Margin) * image.Height / image.Width;
                            if (y + height > PageHeight - Margin)
                            {
                                document.EndPage();
                                canvas = document.BeginPage(PageWidth, PageHeight);
                                y = Margin;
                            }
                            canvas.DrawImage(image, SKRect.Create(Margin, y, PageWidth - 2 * Margin, height));
                            y += height + Margin / 2;
                        }
                    }
                    document.EndPage();
                    document.Close();
                }

                return Result.Success(await _storageService.WriteMemoryStreamToFile(fileName, pdf));
            }
            catch (Exception e) when (!(e is OperationCanceledException))
            {
                // Any other failure, including chart data that SkiaSharp cannot decode, is
                // reported through the Result instead of being thrown.
                return Result.Failure<string>(e.Message);
            }
        }

        private static IEnumerable<Stream> InOrder(IDictionary<string, Stream> streams) =>
            streams.OrderBy(s => Array.FindIndex(Periods, p => s.Key.EndsWith(p))).Select(s => s.Value);
    }
}
