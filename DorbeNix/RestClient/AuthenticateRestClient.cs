/*
 * Signs a user in by trying each configured product server in turn until one accepts the
 * credentials. Authenticate walks Settings.Urls and posts the user as JSON to each server's
 * authenticate endpoint, using a client from the injected factory. The first accepted reply wins.
 * Its server URL is written to the shared Settings.ArianeUrl, which the other REST clients in this
 * document read to build their endpoints.
 */
using DorbeNix.Common;
using DorbeNix.Interfaces;
using DorbeNix.Models;
using DorbeNix.Models.Dto;
using Flurl;
using Flurl.Http;
using Flurl.Http.Configuration;
using NLog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DorbeNix.RestClient
{
    public class AuthenticateRestClient : IAuthenticateRestClient
    {
        private IFlurlClientFactory _flurlClientFactory;
        private readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public AuthenticateRestClient(IFlurlClientFactory flurlClientFactory)
        {
            _flurlClientFactory = flurlClientFactory;
        }

        public async Task<UserStatus> Authenticate(User user, CancellationToken cancellationToken)
        {
            // Holds the latest reply that is neither accepted nor rejected. It is preferred over a
            // rejection when no server accepts.
            UserStatus userStatus = null;
            UserStatus errorUserStatus = null;

            foreach (KeyValuePair<string, string> entry in Settings.Urls)
            {
                IFlurlClient flurlClient = _flurlClientFactory.Get(entry.Value.AppendPathSegment("/rest/mobile/authenticate"));

                try
                {
                    // A cancelled request throws inside the await and is caught below. The next
                    // pass then stops here, so cancellation ends the loop without throwing.
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        UserStatus currentUserStatus = await flurlClient.BaseUrl
                            .WithHeaders(new { Accept = "application/json" })
                            .WithTimeout(ConstantList.HttpMediumTimeout)
                            .PostJsonAsync(user,
                            cancellationToken: cancellationToken,
                            completionOption: HttpCompletionOption.ResponseContentRead)
                            .ReceiveJson<UserStatus>();

                        if (currentUserStatus != null && ConstantList.AuthenticationOK.Equals(currentUserStatus.CodeStatut))
                        {
                            currentUserStatus.Trigramme = entry.Key;
                            Settings.ArianeUrl = entry.Value;
                            // Returning at once leaves the remaining servers untried. Trigramme
                            // records the key of the Settings.Urls entry that accepted.
                            return currentUserStatus;
                        }
                        else if (currentUserStatus != null && !ConstantList.AuthenticationKO.Equals(currentUserStatus.CodeStatut))
                        {
                            userStatus = currentUserStatus;
                        }
                        else
                        {
                            Logger.Debug("User " + user.Login + " unknown for product " + entry.Key);
                            // A null reply also lands here and overwrites any earlier rejection.
                            errorUserStatus = currentUserStatus;
                        }
                    } else
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // Network errors, timeouts and unreadable JSON are only logged, so one
                    // unreachable server does not stop the others from being tried.
                    Logger.Debug(e);
                }
            }
            // With three servers answering KO, other, KO, the second reply is returned. With all
            // KO, the last KO reply is returned, and null if every request threw.
            return (userStatus != null) ? userStatus : errorUserStatus;
        }
    }
}
