using System;
using DorbeNix.Extensions;
using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Wraps one Content view: pinch zooms it, dragging moves it only while Content.Scale is not 1,
    /// and a double tap resets it. Content must be set before any gesture arrives.
    /// </summary>
    public class PinchAndPanContainer : ContentView
    {
        double currentScale = 1;
        double startScale = 1;
        double xOffset = 0;
        double yOffset = 0;

        public PinchAndPanContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            this.GestureRecognizers.Add(pinchGesture);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            this.GestureRecognizers.Add(panGesture);

            // Two taps are required, so a single tap leaves the zoom untouched.
            var doubleTapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            doubleTapGesture.Tapped += OnTapped;
            this.GestureRecognizers.Add(doubleTapGesture);
        }

        void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                startScale = Content.Scale;
                // With the anchor at the top-left corner, Scale grows the content right and down,
                // which is what the translation clamps below assume.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                // Each update adds (e.Scale - 1) * startScale: from startScale 2, an e.Scale of
                // 1.1 adds 0.2. The floor of 1 stops zooming out below the original size.
                currentScale = Math.Max(1, currentScale);

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate.
                var renderedX = Content.X + xOffset;
                var deltaX = renderedX / Width;
                var deltaWidth = Width / (Content.Width * startScale);
                var originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the Y pixel coordinate.
                var renderedY = Content.Y + yOffset;
                var deltaY = renderedY / Height;
                var deltaHeight = Height / (Content.Height * startScale);
                var originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                var targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                var targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                // Both translations stay in [-size * (currentScale - 1), 0], so the scaled content
                // still covers its original area: at scale 2 with Content.Width 300, TranslationX
                // stays within [-300, 0].
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

                // Apply scale factor
                Content.Scale = currentScale;
            }

            // Offsets are committed only here, so the next pinch or pan starts from where this one
            // left the content.
            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        public void OnTapped(object sender, EventArgs e)
        {
            if (Content.Scale > 1)
            {
                Content.Scale = 1;
                Content.TranslationX = Content.TranslationY = 0;
                Content.AnchorX = Content.AnchorY = 0;
                this.TranslationX = this.TranslationY = 0;
                startScale = currentScale = 1;
                xOffset = yOffset = 0;
            }
        }

        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            if (Content.Scale == 1) return;

            switch (e.StatusType)
            {
                // TotalX and TotalY are cumulative since the pan began, so they are added to the
                // offset saved at the last Completed, not to the current translation.
                case GestureStatus.Running:
                    // Translate and ensure we don't pan beyond the wrapped user interface element bounds.
                    double xOffsetMove = e.TotalX * this.Scale + xOffset;
                    double yOffsetMove = e.TotalY * this.Scale + yOffset;

                    var minXOffset = Math.Min(0, -Content.Width * (Content.Scale - 1));
                    // The same range as the pinch's clamp: Content.Width 300 at Scale 2 gives
                    // [-300, 0], so the scaled content still covers its original area.
                    var maxXOffset = 0;

                    if (xOffsetMove < minXOffset)
                        xOffsetMove = minXOffset;

                    if (xOffsetMove > maxXOffset)
                        xOffsetMove = maxXOffset;

                    var minYOffset = Math.Min(0, -Content.Height * (Content.Scale - 1));
                    var maxYOffset = 0;

                    if (yOffsetMove < minYOffset)
                        yOffsetMove = minYOffset;
                    if (yOffsetMove > maxYOffset)
                        yOffsetMove = maxYOffset;

                    Content.TranslationX = xOffsetMove;
                    Content.TranslationY = yOffsetMove;

                    break;

                case GestureStatus.Completed:
                    // Store the translation applied during the pan
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }
    }
}
