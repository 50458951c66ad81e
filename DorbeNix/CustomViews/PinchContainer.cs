using System;
using DorbeNix.Extensions;
using Xamarin.Forms;

namespace DorbeNix.CustomViews
{
    /// <summary>
    /// Same pinch zoom and double-tap reset as PinchAndPanContainer, without a pan recognizer: once
    /// zoomed, the content moves only through pinching.
    /// </summary>
    public class PinchContainer : ContentView
    {
        private double currentScale = 1;
        private double startScale = 1;
        private double xOffset = 0;
        private double yOffset = 0;

        public PinchContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += OnPinchUpdated;
            this.GestureRecognizers.Add(pinchGesture);

            var doubleTapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            doubleTapGesture.Tapped += OnTapped;
            this.GestureRecognizers.Add(doubleTapGesture);
        }

        private void OnPinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                startScale = Content.Scale;
                Content.AnchorX = 0;
                // The top-left anchor is what lets the translation clamps below keep the scaled
                // content over its original area.
                Content.AnchorY = 0;
            }

            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                // From startScale 2, an e.Scale of 1.1 adds 0.2 to currentScale; the floor of 1
                // prevents shrinking below the original size.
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
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

                // Apply scale factor
                Content.Scale = currentScale;
            }

            // Offsets are saved only on Completed; the next pinch builds on them.
            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        public void OnTapped(object sender, EventArgs e)
        {
            // Only a zoomed view is reset; a double tap at scale 1 changes nothing.
            if (Content.Scale > 1)
            {
                Content.Scale = 1;
                Content.TranslationX = Content.TranslationY = 0;
                Content.AnchorX = Content.AnchorY = 0;
                // Also clears the container's own translation, not just the content's.
                this.TranslationX = this.TranslationY = 0;
                startScale = currentScale = 1;
                xOffset = yOffset = 0;
            }
        }
    }
}
