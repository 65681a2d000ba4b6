// Stand-in for Syncfusion.SfChart.XForms.SfChart: holds title, axes and series; GetStream draws them as a PNG with SkiaSharp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SkiaSharp;
using Xamarin.Forms;

namespace Syncfusion.SfChart.XForms
{
    public class SfChart : View
    {
        private const int ImageWidth = 800, ImageHeight = 500;
        private const float Left = 100, Right = 770, Top = 70, Bottom = 400, TextScale = 1.5f;
        /// <summary>
        /// Every series is filled with this one color; Syncfusion's default palette gives each
        /// series a different color.
        /// </summary>
        private static readonly SKColor ColumnColor = new SKColor(0x1E, 0x88, 0xE5);

        public ChartTitle Title { get; } = new ChartTitle();
        public ChartAxis PrimaryAxis { get; set; }
        public ChartAxis SecondaryAxis { get; set; }
        public ChartSeriesCollection Series { get; } = new ChartSeriesCollection();

        public Stream GetStream()
        {
            using (var surface = SKSurface.Create(new SKImageInfo(ImageWidth, ImageHeight)))
            {
                Draw(surface.Canvas);
                using (var image = surface.Snapshot())
                using (var png = image.Encode(SKEncodedImageFormat.Png, 100))
                {
                    var stream = new MemoryStream();
                    png.SaveTo(stream);
                    stream.Position = 0;
                    return stream;
                }
            }
        }

        private void Draw(SKCanvas canvas)
        {
            var foreground = ToSk(Title.TextColor, SKColors.Black);
            canvas.Clear(ToSk(BackgroundColor, SKColors.White));

            using (var paint = new SKPaint { IsAntialias = true, TextSize = 16 * TextScale, TextAlign = SKTextAlign.Center })
            {
                var titleWidth = paint.MeasureText(Title.Text ?? string.Empty) + 20;
                var titleRect = new SKRect(ImageWidth / 2f - titleWidth / 2, 8, ImageWidth / 2f + titleWidth / 2, 16 + paint.TextSize);
                paint.Color = ToSk(Title.BackgroundColor, SKColors.Transparent);
                canvas.DrawRect(titleRect, paint);
                if (Title.BorderWidth > 0)
                {
                    paint.Style = SKPaintStyle.Stroke;
                    paint.StrokeWidth = (float)Title.BorderWidth;
                    paint.Color = ToSk(Title.BorderColor, foreground);
                    canvas.DrawRect(titleRect, paint);
                    paint.Style = SKPaintStyle.Fill;
                }
                paint.Color = foreground;
                canvas.DrawText(Title.Text ?? string.Empty, ImageWidth / 2f, 8 + paint.TextSize, paint);
            }

            var points = Series.Select(s => Points(s).ToList()).ToList();
            var values = points.SelectMany(p => p).Select(p => p.Y).ToList();
            var min = Math.Min(0, values.DefaultIfEmpty(0).Min());
            var max = Math.Max(0, values.DefaultIfEmpty(0).Max());
            if (max <= min) max = min + 1;
            var raw = (max - min) / 5;
            var magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            var step = new[] { 1, 2, 5, 10 }.Select(f => f * magnitude).First(s => s >= raw);
            min = Math.Floor(min / step) * step;
            max = Math.Ceiling(max / step) * step;
            float Y(double v) => (float)(Bottom - (v - min) / (max - min) * (Bottom - Top));

            using (var line = new SKPaint { IsAntialias = true, StrokeWidth = 1 })
            using (var label = AxisPaint(SecondaryAxis?.LabelStyle, foreground, SKTextAlign.Right))
            {
                for (var v = min; v <= max + step / 2; v += step)
                {
                    line.Color = v == 0 ? foreground : foreground.WithAlpha(60);
                    canvas.DrawLine(Left, Y(v), Right, Y(v), line);
                    canvas.DrawText(v.ToString("0.##", CultureInfo.CurrentCulture), Left - 8, Y(v) + label.TextSize / 3, label);
                }
                line.Color = foreground;
                canvas.DrawLine(Left, Top, Left, Bottom, line);
                canvas.DrawLine(Left, Bottom, Right, Bottom, line);
            }

            var categories = points.FirstOrDefault() ?? new List<(string X, double Y)>();
            var band = (Right - Left) / Math.Max(1, categories.Count);
            var angle = (float)((PrimaryAxis as CategoryAxis)?.LabelRotationAngle ?? 0);
            using (var column = new SKPaint { IsAntialias = true, Color = ColumnColor })
            using (var label = AxisPaint(PrimaryAxis?.LabelStyle, foreground, angle < 0 ? SKTextAlign.Right : angle > 0 ? SKTextAlign.Left : SKTextAlign.Center))
            {
                var columnWidth = band * 0.7f / Math.Max(1, points.Count);
                for (var s = 0; s < points.Count; s++)
                {
                    for (var i = 0; i < points[s].Count; i++)
                    {
                        var x = Left + band * i + band * 0.15f + columnWidth * s;
                        canvas.DrawRect(SKRect.Create(x, Math.Min(Y(points[s][i].Y), Y(0)), columnWidth, Math.Abs(Y(0) - Y(points[s][i].Y))), column);
                    }
                }
                for (var i = 0; i < categories.Count; i++)
                {
                    canvas.Save();
                    canvas.Translate(Left + band * (i + 0.5f), Bottom + 6 + label.TextSize * (angle == 0 ? 1 : 0.5f));
                    canvas.RotateDegrees(angle);
                    canvas.DrawText(categories[i].X, 0, 0, label);
                    canvas.Restore();
                }
            }

            using (var title = new SKPaint { IsAntialias = true, TextSize = 13 * TextScale, TextAlign = SKTextAlign.Center })
            {
                title.Color = ToSk(PrimaryAxis?.Title?.TextColor ?? Color.Default, foreground);
                canvas.DrawText(PrimaryAxis?.Title?.Text ?? string.Empty, (Left + Right) / 2, ImageHeight - 14, title);
                title.Color = ToSk(SecondaryAxis?.Title?.TextColor ?? Color.Default, foreground);
                canvas.Save();
                canvas.Translate(12 + title.TextSize, (Top + Bottom) / 2);
                canvas.RotateDegrees(-90);
                canvas.DrawText(SecondaryAxis?.Title?.Text ?? string.Empty, 0, 0, title);
                canvas.Restore();
            }
        }

        private static IEnumerable<(string X, double Y)> Points(ChartSeries series)
        {
            foreach (var item in series.ItemsSource ?? Enumerable.Empty<object>())
            {
                var type = item.GetType();
                var x = type.GetProperty(series.XBindingPath).GetValue(item);
                var y = type.GetProperty(series.YBindingPath).GetValue(item);
                yield return (Convert.ToString(x, CultureInfo.CurrentCulture), Convert.ToDouble(y, CultureInfo.CurrentCulture));
            }
        }

        private static SKPaint AxisPaint(ChartAxisLabelStyle style, SKColor fallback, SKTextAlign align) => new SKPaint
        {
            IsAntialias = true,
            TextAlign = align,
            TextSize = (float)(style?.FontSize > 0 ? style.FontSize : 12) * TextScale,
            Color = ToSk(style?.TextColor ?? Color.Default, fallback)
        };

        private static SKColor ToSk(Color color, SKColor fallback) => color.IsDefault
            ? fallback
            : new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }
}
