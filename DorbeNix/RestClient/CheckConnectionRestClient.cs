/*
 * Asks the current server whether the connection and the app version are accepted. The endpoint
 * client is built from the shared Settings.ArianeUrl, either in the constructor or lazily on the
 * first CheckConnection. A messenger subscription drops the client whenever Settings.Trigramme is
 * changed to blank, so the next check rebuilds it from whatever URL is then stored.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Models.Dto;
using Flurl;
using Flurl.Http;
using Flurl.Http.Configuration;
using GalaSoft.MvvmLight.Messaging;

namespace DorbeNix.RestClient
{
    public class CheckConnectionRestClient : ICheckConnectionRestClient
    {
        private IFlurlClientFactory _flurlClientFactory;
        private IFlurlClient _flurlClient;

        public CheckConnectionRestClient(IFlurlClientFactory flurlClientFactory)
        {
            _flurlClientFactory = flurlClientFactory;
            if(!string.IsNullOrEmpty(Settings.ArianeUrl))
            {
                _flurlClient = _flurlClientFactory.Get(Settings.ArianeUrl
                    .AppendPathSegment("/rest/mobile/checkConnectionAndVersion"));
            }

			// Only a blank new Trigramme clears the client; any other value leaves it pointing at
			// the URL it was built with.
			Messenger.Default.Register<PropertyChangedMessage<string>>(this, (message) =>
           {
               if (message.PropertyName.Equals(nameof(Settings.Trigramme)))
               {
                   if (string.IsNullOrWhiteSpace(message.NewValue))
                   {
                       _flurlClient = null;
                   }
               }
           });
        }

        public async Task<CheckConnectionDto> CheckConnection(CancellationToken cancellationToken)
        {
            if(_flurlClient==null && !string.IsNullOrEmpty(Settings.ArianeUrl))
            {
                _flurlClient = _flurlClientFactory.Get(Settings.ArianeUrl
                    .AppendPathSegment("/rest/mobile/checkConnectionAndVersion"));
            }else if(_flurlClient==null || string.IsNullOrEmpty(Settings.ArianeUrl))
            {
                return null;
            }

            // Flurl turns the underscore in x_mobile_version into a hyphen in the header name.
            // With no AllowAnyHttpStatus, a non-success status, a timeout or a cancellation throws
            // to the caller.
            return await _flurlClient.BaseUrl
                .WithHeaders(new
                {
                    jsessionid = Settings.ArianeToken,
                    x_mobile_version = ConstantList.VersionApplication,
                    Accept = "application/json"
                })
                .WithTimeout(ConstantList.HttpQuickTimeout)
                .GetJsonAsync<CheckConnectionDto>(
                cancellationToken,
                completionOption: HttpCompletionOption.ResponseContentRead);


        }

    }
}
