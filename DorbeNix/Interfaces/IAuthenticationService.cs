/*
 * Authenticates a User into a UserStatus, cancellable by token, and refreshes the Produit URLs
 * starting from a given Ariane URL.
 */
using DorbeNix.Models;
using DorbeNix.Models.Dto;
using System.Net.Http;
using System.Threading.Tasks;

namespace DorbeNix.Interfaces
{
    public interface IAuthenticationService
    {
        Task<UserStatus> Authenticate(User user, System.Threading.CancellationToken cancellationToken);

        Task RefreshProduitUrls(string arianeUrl);
    }
}
