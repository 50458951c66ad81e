using Xamarin.Essentials;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    /// <summary>
    /// Wraps the media-location permission so that callers can check it before requesting it.
    /// </summary>
    public interface IAccessMediaLocationPermission
    {
        /// <summary>
        /// Check the status of the Permission
        /// </summary>
        /// <returns></returns>
        Task<PermissionStatus> CheckStatusAsync();

        /// <summary>
        /// Request the Permission
        /// </summary>
        /// <returns></returns>
        Task<PermissionStatus> RequestAsync();
    }

}
