/*
 * Fetches the list of RemoteDossier from the server as a task.
 */
using DorbeNix.Models;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    public interface IDossierRestClient
    {
        Task<List<RemoteDossier>> GetDossiers();
    }
}
