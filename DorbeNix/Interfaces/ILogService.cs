using System.Reflection;

namespace DorbeNix.Interfaces
{
    /// <summary>
    /// Permet la gestion des logs
    /// </summary>
    public interface ILogService
    {
        /// <summary>
        /// Initialisation du système de log (à appeler dans l'App.xaml.cs)
        /// </summary>
        void Initialize(Assembly assembly, string assemblyName);
    }
}
