/*
 * Authenticates a User over REST and returns a UserStatus; the token can cancel the call.
 */
using DorbeNix.Models.Dto;
using DorbeNix.Models;
using System.Net.Http;

namespace DorbeNix.Interfaces
{
    public interface IAuthenticateRestClient
    {
        System.Threading.Tasks.Task<UserStatus> Authenticate(User user, System.Threading.CancellationToken cancellationToken);
    }
}
