/*
 * Uploads one Dossier as a task that the token can cancel.
 */
using DorbeNix.Models;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    public interface IUploadService
    {
        Task UploadDossier(Dossier dossier, System.Threading.CancellationToken cancellationToken);
    }
}
