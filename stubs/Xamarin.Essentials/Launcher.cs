// Stands in for Xamarin.Essentials.Launcher: the device opens the address.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        /// <summary>
        /// Set by the device: receives each address opened. Unset, the address goes to the console.
        /// </summary>
        public static Action<string> Show = text => Console.Out.WriteLine(text);

        public static Task OpenAsync(Uri uri)
        {
            Show(uri.ToString());
            return Task.CompletedTask;
        }
    }
}
