/*
 * Asks the server for a CheckConnectionDto; the token can cancel the request.
 */
using DorbeNix.Models.Dto;

namespace DorbeNix.Interfaces
{
    public interface ICheckConnectionRestClient
    {
        System.Threading.Tasks.Task<CheckConnectionDto> CheckConnection(System.Threading.CancellationToken cancellationToken);
    }
}
