/*
 * Fetches the product URL list from the environment server, or from a hidden override URL once
 * RefreshArianeUrl has run. The endpoint client is built from EnvironmentList.ArianeUrl at
 * construction and is replaced only by RefreshArianeUrl. A change to Settings.ArianeHiddenUrl
 * therefore reaches GetProduitUrls only after that refresh.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models.Dto;
using Flurl;
using Flurl.Http;
using Flurl.Http.Configuration;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DorbeNix.RestClient
{
    public class ProduitRestClient : IProduitRestClient
    {
        private IFlurlClientFactory _flurlClientFactory;
        private IFlurlClient _flurlClient;

        public ProduitRestClient(IFlurlClientFactory flurlClientFactory)
        {
            _flurlClientFactory = flurlClientFactory;
            _flurlClient = _flurlClientFactory.Get(EnvironmentList.ArianeUrl.AppendPathSegment("/rest/mobile/produit/url"));
        }

        public async Task<ProduitUrlDto> GetProduitUrls()
        {
            var result = new ProduitUrlDto();

            // AllowAnyHttpStatus keeps an error status from throwing, so such a reply yields the
            // empty ProduitUrlDto. Timeouts and transport errors still throw. The fresh
            // CancellationToken means only the timeout can stop the request.
            var response = await _flurlClient.BaseUrl
                    .WithTimeout(ConstantList.HttpMediumTimeout)
                    .AllowAnyHttpStatus()
                    .GetAsync(cancellationToken: new CancellationToken(),
                    completionOption: HttpCompletionOption.ResponseContentRead);

            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();

                result = JsonConvert.DeserializeObject<ProduitUrlDto>(json);

            }

            return result;
        }

        public async Task RefreshArianeUrl()
        {
            // An empty hidden URL falls back to the environment URL.
            var arianeUrl = string.IsNullOrEmpty(Settings.ArianeHiddenUrl) ? EnvironmentList.ArianeUrl : Settings.ArianeHiddenUrl;
            await Task.Run(() => _flurlClient =  _flurlClientFactory.Get(arianeUrl.AppendPathSegment("/rest/mobile/produit/url")));
        }
    }



}
