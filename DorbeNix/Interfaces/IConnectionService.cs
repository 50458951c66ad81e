/*
 * Service-level connection check returning a CheckConnectionDto; the token cancels the call.
 */
using DorbeNix.Models.Dto;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    public interface IConnectionService
    {
        Task<CheckConnectionDto> CheckConnection(System.Threading.CancellationToken cancellationToken);
    }
}
