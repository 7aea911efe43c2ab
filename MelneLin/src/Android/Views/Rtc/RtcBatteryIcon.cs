/*
 * Draws a battery glyph on a square canvas and redraws it only when the level changes by a
 * noticeable amount. The Percent setter filters values (range 0–100 and a minimum change of Step)
 * and calls Invalidate. Draw then lays out a stroked body, a small terminal on the right and a
 * fill bar whose width follows Percent. All sizes are in units of one twenty-fourth of the canvas
 * width. A level of 0 or less draws only the outline and the terminal, with no fill bar.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;

namespace MelneLin.Android.Views.Rtc
{
    /** 
     * <summary>Battery level icon</summary>
     */
    public class RtcBatteryIcon : View
    {
        /// <summary>
        /// Starts at 0, so the first value assigned always passes the step check below, because
        /// leaving empty is always accepted.
        /// </summary>
        private double _percent;

        // icon changing step
        public double Step { get; set; } = 5;

        // <inheritdoc />
        public RtcBatteryIcon(Context context) : base(context)
        {
        }

        // <inheritdoc />
        public RtcBatteryIcon(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /**
         * <summary>Battery percent</summary>
         */
        public double Percent
        {
            get => _percent;
            set
            {
                // An identical value returns early and causes no redraw.
                if (object.Equals(_percent, value))
                {
                    return;
                }

                // data check
                if (value is < 0 or > 100)
                {
                    // Out-of-range values are ignored rather than clamped, so the last accepted
                    // level stays on screen; for example, 105 after 100 leaves 100 displayed.
                    return;
                }

                const double empty = 0;
                const double full = 100;

                // in 0-100 change progress value with a step 
                if (value == empty || value == full || _percent == empty || Math.Abs(value - _percent) >= Step)
                {
                    // With Step 5 and a stored 40, an incoming 43 is dropped but 45 is stored.
                    // Reaching exactly 0 or 100, or leaving 0, always updates, so the extremes are
                    // never hidden by the step filter.
                    _percent = value;
                    // Schedules a call to Draw with the new value.
                    Invalidate();
                }
            }
        }

        // <inheritdoc />
        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);

            var width = canvas.Width;
            var height = canvas.Height;

            // All the geometry below assumes a square canvas, so any other shape only logs and
            // keeps whatever base.Draw produced.
            if (width != height)
            {
                Log.Info(nameof(RtcBatteryIcon), "Different width and height - nothing to draw");
                return;
            }

            // Vertical centre line; every rectangle is placed symmetrically around it.
            var fullscreenModeOffset = (double)height / 2;
            // One layout unit u is width/24. For a 48 px canvas, u = 2 px and the outline stroke
            // is 2u = 4 px.
            var canvasOffset = (double)width / 24;
            var lineWidth = canvasOffset * 2;

            // empty battery
            bool isEmpty = Percent <= 0;

            // battery and progress colors
            int borderColor = isEmpty ? Resource.Color.red00 : Resource.Color.black03;
            int fillColor = isEmpty ? Resource.Color.red00 : Resource.Color.black03;

            using var borderPaint = new Paint
            {
                StrokeWidth = (float)lineWidth,
                Color = new Color(ContextCompat.GetColor(Context, borderColor))
            };

            borderPaint.SetStyle(Paint.Style.Stroke);

            using var fillPaint = new Paint
            {
                Color = new Color(ContextCompat.GetColor(Context, fillColor))
            };

            fillPaint.SetStyle(Paint.Style.Fill);

            // battery border
            var halfBorderHeight = canvasOffset * 6;
            // The body spans x from 2u to 19u and y from centre−6u to centre+6u; on 48 px that is
            // 4..38 by 12..36. A stroke is centred on the rectangle edge, so the outline covers
            // u..3u on the left.
            var borderEndX = lineWidth + canvasOffset * 17;

            canvas.DrawRect(
                // left top right bottom
                new Rect(
                    (int)lineWidth, (int)(fullscreenModeOffset - halfBorderHeight),
                    (int)borderEndX, (int)(fullscreenModeOffset + halfBorderHeight)
                ),
                borderPaint
            );

            // battery right node
            var nodeActiveAreaStartX = borderEndX + lineWidth;
            // The terminal starts one stroke width (2u) after the body, is 2u wide (21u..23u) and
            // has half the body's half-height.
            var nodeActiveAreaHalfH = canvasOffset * 3;
            
            canvas.DrawRect(
                new Rect(
                    (int)nodeActiveAreaStartX, (int)(fullscreenModeOffset - nodeActiveAreaHalfH),
                    (int)(nodeActiveAreaStartX + lineWidth), (int)(fullscreenModeOffset + nodeActiveAreaHalfH)
                ),
                fillPaint
            );

            // draw progress
            if (isEmpty)
            {
                // At 0% nothing more is drawn, leaving the outline and terminal only.
                return;
            }

            // calculate desired width in pixels
            var percentWidth = canvasOffset * 13 * Math.Min(Percent, 100) / 100;
            // A full fill is 13u wide, starting at 4u (one unit inside the stroke) and ending at
            // 17u. At 50% on 48 px the bar is 13 px wide (x 8..21) and 16 px tall.
            var percentStartTop = canvasOffset * 4;
            
            // draw
            var contentStartX = lineWidth * 2;
            
            canvas.DrawRect(
                new Rect(
                    (int)contentStartX, (int)(fullscreenModeOffset - percentStartTop),
                    (int)(contentStartX + percentWidth), (int)(fullscreenModeOffset + percentStartTop)
                ),
                fillPaint
            );
        }
    }
}
