using System;
using System.IO;
using System.Reflection;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using SQLite;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DorbeNix.Tests
{
    /// <summary>
    /// What the tests need of the platform until the platform stand-in's Forms.Init can run here:
    /// Device.PlatformServices for DependencyService, an ISQLite on a temporary database and an
    /// IAppVersion. App data goes to a temporary folder (XDG_DATA_HOME).
    /// </summary>
    internal static class TestPlatform
    {
        private static readonly object Lock = new object();
        private static bool _started;

        public static void Start()
        {
            lock (Lock)
            {
                if (_started)
                    return;
                var folder = Path.Combine(Path.GetTempPath(), "DorbeNix.Tests." + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
                Device.PlatformServices = new AssembliesOnly();
                DependencyService.RegisterSingleton<ISQLite>(new TemporarySQLite(Path.Combine(folder, ConstantList.DatabaseName)));
                DependencyService.RegisterSingleton<IAppVersion>(new TestAppVersion());
                _started = true;
            }
        }

        private class TemporarySQLite : ISQLite
        {
            private readonly string _path;

            public TemporarySQLite(string path)
            {
                _path = path;
            }

            public SQLiteConnection GetConnection() => new SQLiteConnection(_path);
        }

        private class TestAppVersion : IAppVersion
        {
            public string GetVersion() => "1.0";

            public int GetBuild() => 1;
        }

        /// <summary>
        /// DependencyService only asks for the assemblies to scan.
        /// </summary>
        private class AssembliesOnly : IPlatformServices
        {
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public bool IsInvokeRequired => throw new NotSupportedException();
            public string RuntimePlatform => throw new NotSupportedException();
            public OSAppTheme RequestedTheme => throw new NotSupportedException();
            public void BeginInvokeOnMainThread(Action action) => throw new NotSupportedException();
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
            public System.Threading.Tasks.Task<Stream> GetStreamAsync(Uri uri, System.Threading.CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        }
    }
}
