/*
 * Fetches a ProduitUrlDto from the server and refreshes the Ariane URL.
 */
using DorbeNix.Models.Dto;

namespace DorbeNix.Interfaces
{
    public interface IProduitRestClient
    {
        System.Threading.Tasks.Task<ProduitUrlDto> GetProduitUrls();

        System.Threading.Tasks.Task RefreshArianeUrl();
    }
}
