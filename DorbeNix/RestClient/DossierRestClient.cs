/*
 * Downloads the user's dossiers from the current server and tidies vehicle data before handing
 * them back. Like the connection check, it builds its endpoint client from Settings.ArianeUrl at
 * construction or lazily, and drops it when Settings.Trigramme is set to blank. GetDossiers reads
 * the raw JSON array and wraps it so Json.NET can bind it to RemoteDossierList. It then runs
 * ProcessDossiers over the list in place.
 */
using System;
using System.Collections.Generic;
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
using Newtonsoft.Json;
using NLog;

namespace DorbeNix.RestClient
{
    public class DossierRestClient : IDossierRestClient
    {
        private IFlurlClientFactory _flurlClientFactory;
        private IFlurlClient _flurlClient;
        private readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public DossierRestClient(IFlurlClientFactory flurlClientFactory)
        {
            _flurlClientFactory = flurlClientFactory;

            if (!string.IsNullOrEmpty(Settings.ArianeUrl))
            {
                _flurlClient = _flurlClientFactory.Get(Settings.ArianeUrl.AppendPathSegment("/rest/mobile/dossier"));
            }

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

        public async Task<List<RemoteDossier>> GetDossiers()
        {
            List<RemoteDossier> results = new List<RemoteDossier>();

            // Rebuilt here when a blank Trigramme cleared the client and a URL has since been
            // stored. Unlike the connection check, an existing client is used even if ArianeUrl is
            // now empty. The request below gets a fresh CancellationToken, so only HttpTimeout
            // bounds it.
            if (_flurlClient == null && !string.IsNullOrEmpty(Settings.ArianeUrl))
            {
                _flurlClient = _flurlClientFactory.Get(Settings.ArianeUrl.AppendPathSegment("/rest/mobile/dossier"));
            }
            else if (_flurlClient == null)
            {
                // With no client and no URL, no request is made and the result is an empty list.
                return results;
            }

            // A non-success status throws, as transport errors and timeouts do, so the caller
            // keeps its local dossiers instead of taking an empty list for the server's.
            var response = await _flurlClient.BaseUrl
                .WithHeaders(new { jsessionid = Settings.ArianeToken, Accept = "application/json" })
                .WithTimeout(ConstantList.HttpTimeout)
                .GetAsync(cancellationToken: new CancellationToken(),
                           completionOption: HttpCompletionOption.ResponseContentRead);

            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();

                // The server sends a bare array, which has no property to bind to
                // RemoteDossierList. Wrapping turns [{…},{…}] into {Dossiers :[{…},{…}]}, and
                // Json.NET accepts the unquoted property name.
                var wrappedJson = "{Dossiers :" + json + "}";

                var result = JsonConvert.DeserializeObject<RemoteDossierList>(wrappedJson);
                // ProcessDossiers edits the deserialized objects in place and returns the same
                // list.
                results.AddRange(ProcessDossiers(result.Dossiers));

            }

            return results;

        }

        /// <summary>
        /// Harmonize data between remote object and local object
        /// </summary>
        /// <param name="dossiers"></param>
        /// <returns></returns>
        private List<RemoteDossier> ProcessDossiers(List<RemoteDossier> dossiers)
        {
            for (int i = 0; i < dossiers.Count; i++)
            {
                RemoteDossier item = dossiers[i];

                // The current thread's culture drives both the lowercasing and the title casing
                // below.
                System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                System.Globalization.TextInfo textInfo = cultureInfo.TextInfo;
                if(item.Vehicule!=null)
                {
                    // ToTitleCase leaves all-capital words alone as acronyms, hence the
                    // lowercasing first: "ALFA-ROMEO" becomes "alfa romeo", then "Alfa Romeo". A
                    // null, empty or whitespace-only Marque comes out unchanged, since it holds no
                    // hyphen to replace.
                    item.Vehicule.Marque = string.IsNullOrWhiteSpace(item.Vehicule.Marque)?item.Vehicule.Marque?.Replace("-", " "):textInfo.ToTitleCase(item.Vehicule.Marque.ToLower().Replace("-", " "));
                }


            }

            return dossiers;

        }

        /// <summary>
        /// This is the target for the wrapped JSON built in GetDossiers, so its property name must
        /// match the wrapper's key.
        /// </summary>
        public class RemoteDossierList
        {
            public List<RemoteDossier> Dossiers
            {
                get;
                set;
            }
        }
    }
}
