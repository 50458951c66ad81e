// Stands in for Plugin.Media.CrossMedia (Xam.Plugin.Media): the entry point to the camera and the gallery.
using System;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        /// <summary>
        /// Set by the device: receives a prompt naming the camera or the gallery and returns the path of the
        /// image file chosen, or null when the user cancels. Unset, every choice is cancelled.
        /// </summary>
        public static Func<string, string> AskFile = prompt => null;

        public static IMedia Current { get; } = new Media();
    }
}
