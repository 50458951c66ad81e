/*
 * Five calls, one each for camera, storage read, storage write, media and access media location,
 * that check and request a permission and return the resulting Xamarin.Essentials
 * PermissionStatus.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace DorbeNix.Interfaces
{
    public  interface IPermissionService
    {
        Task<PermissionStatus> CheckAndRequestCameraPermission();

        Task<PermissionStatus> CheckAndRequestStorageReadPermission();

        Task<PermissionStatus> CheckAndRequestStorageWritePermission();

        Task<PermissionStatus> CheckAndRequestMediaPermission();

        Task<PermissionStatus> CheckAndRequestAccessMediaLocationPermission();
    }
}
