/*
 * Service-level call returning the list of RemoteDossier as a task.
 */
using DorbeNix.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    public interface IRemoteDossierService
    {
        Task<List<RemoteDossier>> GetDossiers();
    }
}
