using System.Security;

namespace DorbeNix.Interfaces
{
    /// <summary>
    /// Permet la gestion des alertes
    /// </summary>
    [SecurityCritical]
    public interface IAlertManager
    {
        /// <summary>
        /// Ajoute la notification et déclenche l'alerte
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="duration"></param>
        void Alert(string title, string message, int duration);

        /// <summary>
        /// Efface toutes les notifications
        /// </summary>
        void Clear();
    }
}
