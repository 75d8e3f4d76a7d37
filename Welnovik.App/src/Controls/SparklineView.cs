/*
 * Draws a small trend line from a list of numbers onto a MAUI graphics view. The view holds the
 * data and line colour as bindable properties. Changing either one calls Invalidate, so the nested
 * drawable's Draw runs again and reads both values from the view at that moment. Draw drops
 * non-finite values, scales the rest to the height with a 2-unit margin, fills a fading area
 * underneath and strokes the line on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace Welnovik.App.Controls;

/// <summary>Kompakte Verlaufs-Linie ohne sichtbare Bedienelemente (keine Labels, keine Grid-Linien) —
/// nur eine weiche Flaechen-Fuellung + duenne Linie direkt darueber.</summary>
public sealed class SparklineView : GraphicsView
{
    /// <summary>
    /// Only assigning a new list triggers a redraw; changing the same list in place raises no
    /// property change.
    /// </summary>
    public static readonly BindableProperty DataProperty = BindableProperty.Create(
        nameof(Data), typeof(IReadOnlyList<double>), typeof(SparklineView),
        propertyChanged: (b, _, _) => ((SparklineView)b).Invalidate());

    public static readonly BindableProperty LineColorProperty = BindableProperty.Create(
        nameof(LineColor), typeof(Color), typeof(SparklineView), Colors.Gray,
        propertyChanged: (b, _, _) => ((SparklineView)b).Invalidate());

    public IReadOnlyList<double>? Data
    {
        get => (IReadOnlyList<double>?)GetValue(DataProperty);
        set => SetValue(DataProperty, value);
    }

    public Color LineColor
    {
        get => (Color)GetValue(LineColorProperty);
        set => SetValue(LineColorProperty, value);
    }

    public SparklineView()
    {
        // The drawable keeps a reference back to this view so each draw uses the current Data and
        // LineColor.
        Drawable = new SparklineDrawable(this);
        WidthRequest = 110;
        HeightRequest = 32;
        BackgroundColor = Colors.Transparent;
    }

    private sealed class SparklineDrawable : IDrawable
    {
        private readonly SparklineView _owner;

        public SparklineDrawable(SparklineView owner) => _owner = owner;

        public void Draw(ICanvas canvas, RectF rect)
        {
            // NaN/Infinity-Punkte vor der Min/Max/Range-Berechnung entfernen, damit keine
            // PointF-Koordinate NaN wird.
            var series = (_owner.Data ?? Array.Empty<double>()).Where(v => !double.IsNaN(v) && !double.IsInfinity(v)).ToArray();
            // With no finite values nothing is drawn, which also keeps points[0] below from being
            // read on an empty array.
            if (series.Length == 0)
            {
                return;
            }

            float w = rect.Width;
            float h = rect.Height;
            var max = series.Max();
            var min = series.Min();
            var range = max - min;
            // For a flat series every value equals min, so range 1 avoids dividing by zero and
            // places the line at y = h - 2.
            if (range == 0)
            {
                range = 1;
            }

            // Maps min to h - 2 and max to 2 because y grows downward, e.g. h = 32, min 10, max
            // 20: value 15 gives 32 - 0.5 * 28 - 2 = 16.
            static float NormalizeY(double v, float h, double min, double range)
                => (float)(h - (v - min) / range * (h - 4) - 2);

            // Mit nur 1 Sample wird der Punkt horizontal ueber die volle Breite gezogen,
            // damit die Flaeche trotzdem einen Fuellwert hat.
            var points = series.Length == 1
                ? new[] { new PointF(0, NormalizeY(series[0], h, min, range)), new PointF(w, NormalizeY(series[0], h, min, range)) }
                : series.Select((v, i) => new PointF(
                    i * (w / (series.Length - 1)),
                    NormalizeY(v, h, min, range))).ToArray();

            // Flaeche darunter (semitransparent).
            var area = new PathF();
            // Starting and ending at the bottom corners closes the shape along the lower edge, so
            // the fill covers everything under the line.
            area.MoveTo(0, h);
            foreach (var p in points)
            {
                area.LineTo(p.X, p.Y);
            }

            area.LineTo(w, h);
            area.Close();
            // The gradient points are relative to rect, so the fill fades from 30% opacity at the
            // top to transparent at the bottom.
            canvas.SetFillPaint(
                new LinearGradientPaint
                {
                    GradientStops = new[]
                    {
                        new PaintGradientStop(0f, _owner.LineColor.WithAlpha(0.3f)),
                        new PaintGradientStop(1f, _owner.LineColor.WithAlpha(0f)),
                    },
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(0, 1),
                },
                rect);
            canvas.FillPath(area);

            // Linie oben drueber.
            canvas.StrokeColor = _owner.LineColor;
            canvas.StrokeSize = 1.6f;
            canvas.StrokeLineCap = LineCap.Round;
            canvas.StrokeLineJoin = LineJoin.Round;
            var line = new PathF();
            line.MoveTo(points[0].X, points[0].Y);
            for (var i = 1; i < points.Length; i++)
            {
                line.LineTo(points[i].X, points[i].Y);
            }

            canvas.DrawPath(line);
        }
    }
}
