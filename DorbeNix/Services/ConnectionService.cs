/*
 * Forwards a connection check to the injected ICheckConnectionRestClient and returns its
 * CheckConnectionDto unchanged.
 */
using DorbeNix.Interfaces;
using DorbeNix.Models.Dto;
using System.Threading;
using System.Threading.Tasks;

namespace DorbeNix.Services
{
    public class ConnectionService : IConnectionService
    {
        protected readonly ICheckConnectionRestClient _checkConnectionRestClient;

        public ConnectionService(ICheckConnectionRestClient checkConnectionRestClient)
        {
            _checkConnectionRestClient = checkConnectionRestClient;
        }

        /// <summary>
        /// Exceptions and cancellation from the REST client propagate to the caller, since nothing
        /// here catches them.
        /// </summary>
        public async Task<CheckConnectionDto> CheckConnection(CancellationToken cancellationToken)
        {
            return await _checkConnectionRestClient.CheckConnection(cancellationToken);
        }
    }
}
