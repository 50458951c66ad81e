/*
 * Checks the runtime permissions the photo code needs and asks for them when missing: camera,
 * storage read and write, media library and media location. Each method first reads the current
 * status and prompts the user only when it is not Granted. It then returns whatever status
 * results, so callers must compare the result against Granted themselves.
 */
using DorbeNix.Interfaces;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DorbeNix.Services
{
    /// <summary>
    /// With no access modifier the class is internal, visible only inside its own assembly.
    /// </summary>
    class PermissionService : IPermissionService
    {
        private readonly IAccessMediaLocationPermission _accessMediaLocationPermission;

        public PermissionService(IAccessMediaLocationPermission accessMediaLocationPermission)
        {
            _accessMediaLocationPermission = accessMediaLocationPermission;
        }

        public async Task<PermissionStatus> CheckAndRequestCameraPermission()
        {
            // A Granted status returns at once without showing a prompt; any other status, e.g.
            // Denied, is replaced by the result of RequestAsync.
            var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Camera>();
            }
            return status;
        }

        public async Task<PermissionStatus> CheckAndRequestStorageReadPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.StorageRead>();
            }
            return status;
        }

        public async Task<PermissionStatus> CheckAndRequestStorageWritePermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.StorageWrite>();
            }
            return status;
        }

        public async Task<PermissionStatus> CheckAndRequestMediaPermission()
        {
            var status = await Permissions.CheckStatusAsync<Permissions.Media>();
            if (status != PermissionStatus.Granted)
            {
                status = await Permissions.RequestAsync<Permissions.Media>();
            }
            return status;
        }

        /// <summary>
        /// Uses the same check-then-request pattern, but goes through the injected
        /// IAccessMediaLocationPermission instead of a Xamarin.Essentials Permissions type.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestAccessMediaLocationPermission()
        {
            var status = await _accessMediaLocationPermission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await _accessMediaLocationPermission.RequestAsync();
            }
            return status;
        }
    }
}
