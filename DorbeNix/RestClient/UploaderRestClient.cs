/*
 * Calls the upload server for resumable photo uploads. Every method first rebuilds the shared
 * _flurlClient from a URL held in Settings, sends one request, and turns the JSON reply into a
 * DTO. Failures are logged, not thrown, and the method then returns null. RefreshUploadToken
 * authenticates with the sign-in session id, Settings.ArianeToken. The session and upload methods
 * instead read Settings.UploaderToken.Token, and RefreshUploadToken does not store what it
 * returns, so UploaderToken has to be populated elsewhere before those methods run. The usual
 * sequence is to find a session with GetUploadSession or create one with InitUploadSession, then
 * send its token to UploadFile or ResumeFile.
 */
using DorbeNix.Common;
using System;
using System.Threading.Tasks;
using Flurl.Http.Configuration;
using DorbeNix.Interfaces;
using DorbeNix.Models.Dto;
using System.Threading;
using Flurl;
using Flurl.Http;
using System.Net.Http;
using Newtonsoft.Json;
using NLog;
using DorbeNix.Models;
using System.IO;
using System.Net;
using Flurl.Http.Content;

namespace DorbeNix.RestClient
{
    /// <summary>
    /// Drives resumable photo uploads: token refresh, session lookup or creation, and file or chunk
    /// posts.
    /// </summary>
    public class UploaderRestClient : IUploaderRestClient
    {
        /// <summary>
        /// Kept so that each call can build a client for its own endpoint.
        /// </summary>
        private IFlurlClientFactory _flurlClientFactory;
        /// <summary>
        /// Overwritten at the start of every method, so it only ever holds the endpoint of the most
        /// recent call on this instance.
        /// </summary>
        private IFlurlClient _flurlClient;

        private readonly ILogger Logger = LogManager.GetCurrentClassLogger();

        public UploaderRestClient(IFlurlClientFactory flurlClientFactory)
        {
            _flurlClientFactory = flurlClientFactory;
        }

        /// <summary>
        /// Returns null on any failure; the error is logged rather than thrown.
        /// </summary>
        public async Task<UploadTokenDto> RefreshUploadToken(CancellationToken cancellationToken)
        {
            // Built from ArianeUrl, the server chosen at sign-in, so this needs a successful
            // Authenticate first; if ArianeUrl is null, the failure happens before the try block
            // and is not caught.
            _flurlClient = _flurlClientFactory.Get(Settings.ArianeUrl.AppendPathSegment("/rest/mobile/refreshUploaderToken"));
            try
            {
                return await _flurlClient.BaseUrl
                    .WithHeaders(new { jsessionid = Settings.ArianeToken, Accept = "application/json" })
                    .WithTimeout(ConstantList.HttpTimeout)
                    .GetJsonAsync<UploadTokenDto>(
                    cancellationToken: cancellationToken,
                    completionOption: HttpCompletionOption.ResponseContentRead);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to refresh Uplad token.");
            }

            // Reached only when the request threw, including on cancellation or timeout.
            return null;

        }

        /// <summary>
        /// Looks up an existing session by its Guid, which is appended to SessionUrl as a path
        /// segment.
        /// </summary>
        public async Task<UploadSessionDto> GetUploadSession(Guid token, CancellationToken cancellationToken)
        {
            // Every method below needs Settings.UploaderToken to be set, because its Token is read
            // for the header.
            _flurlClient = _flurlClientFactory.Get(Settings.SessionUrl.AppendPathSegment(token.ToString()));
            try
            {

                // Allowing 404 and 409 lets their JSON bodies be parsed as UploadSessionResponse
                // and checked for errors below; any other non-success status throws and ends in
                // the catch.
                UploadSessionResponse response = await _flurlClient.BaseUrl
                    .WithHeaders(new { jsessionid = Settings.UploaderToken.Token.ToString(), Accept = "application/json" })
                    .WithTimeout(ConstantList.HttpTimeout)
                    .AllowHttpStatus(new HttpStatusCode[] { HttpStatusCode.NotFound, HttpStatusCode.Conflict })
                    .GetJsonAsync<UploadSessionResponse>(
                    cancellationToken: cancellationToken,
                    completionOption: HttpCompletionOption.ResponseContentRead);

                // A body with an errors list means the session could not be used; null is returned
                // after logging.
                if (response.errors != null)
                {
                    Logger.Error("Error occured during upload session [{0}] retrieving => Response = [{1}]", token.ToString(), response.Status.Message);
                    response.errors.ForEach((msg) => Logger.Error(msg));
                    return null;
                }

                // This is the session object from the body, which may be null if the server sent
                // none.
                return response.Session;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to retrieve upload session [{0}].", token.ToString());
            }

            return null;

        }

        /// <summary>
        /// Creates a new upload session for a repair file; 404 and 417 error bodies are read, not
        /// thrown.
        /// </summary>
        public async Task<UploadSessionDto> InitUploadSession(DossierDto dossier, CancellationToken cancellationToken)
        {
            // InitSessionUrl is used as it is, with no path segment or query parameter added.
            _flurlClient = _flurlClientFactory.Get(Settings.InitSessionUrl);

            try
            {
                // The origin and version headers are fixed literals here, unlike the app version
                // sent by CheckConnectionRestClient.
                UploadSessionResponse response = await _flurlClient.BaseUrl
                    .WithHeaders(new { jsessionid = Settings.UploaderToken.Token.ToString(), x_mobile_origin = "ARIANE", x_mobile_version = "ATM", Accept = "application/json" })
                    .WithTimeout(ConstantList.HttpTimeout)
                    .AllowHttpStatus(new HttpStatusCode[] { HttpStatusCode.NotFound, HttpStatusCode.ExpectationFailed })
                    .PostJsonAsync(new UploadSessionInitRequest(dossier),
                    cancellationToken: cancellationToken,
                    completionOption: HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<UploadSessionResponse>();



                // An errors list here, whether on a 404, a 417 or a success, yields null, so a
                // non-null result means a session was created.
                if (response.errors != null)
                {
                    Logger.Error("Error occured during new upload session intialization => Response = [{0}]", response.Status.Message);
                    response.errors.ForEach((msg) => Logger.Error(msg));
                    return null;
                }

                return response.Session;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to init new upload session");
            }

            return null;

        }

        /// <summary>
        /// Posts a whole file as multipart. Unlike session calls, the session is still returned
        /// when errors are present, so callers must not treat a non-null result as success.
        /// </summary>
        public async Task<UploadSessionDto> UploadFile(string fileName, byte[] data, Guid sessionToken, CancellationToken cancellationToken)
        {
            // The session token goes in as the "token" query parameter, not in the path as with
            // GetUploadSession.
            _flurlClient = _flurlClientFactory.Get(Settings.UploadUrl.SetQueryParam("token", sessionToken.ToString()));

            try
            {
                Logger.Debug($"Uploading {data.Length} bytes");
                // x_file_size is the full length of data, since the whole file goes in one
                // request; 404, 417 and 409 replies are parsed, not thrown.
                UploadFileResponse response = await _flurlClient.BaseUrl
                    .WithHeaders(new { jsessionid = Settings.UploaderToken.Token.ToString(), x_file = fileName, x_file_size = data.Length, Accept = "application/json" })
                    .WithTimeout(ConstantList.HttpTimeout)
                    .AllowHttpStatus(new HttpStatusCode[] { HttpStatusCode.NotFound, HttpStatusCode.ExpectationFailed, HttpStatusCode.Conflict })
                    .SendAsync(HttpMethod.Post,
                    BuildContent(fileName, data),
                    cancellationToken: cancellationToken,
                    completionOption: HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<UploadFileResponse>();

                if (response.errors != null)
                {
                    Logger.Error("Error occured during photo[{0}] upload => Response = [{1}]", fileName, response.Status.Message);
                    response.errors.ForEach((msg) => Logger.Error(msg));
                }

                return response.Session;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to upload photo [{0}].", fileName);
            }

            return null;

        }

        /// <summary>
        /// Posts one chunk: x_file_size is this chunk's length and x_file_globalsize the full file
        /// size, e.g. a 300000-byte chunk of a 1200000-byte photo.
        /// </summary>
        public async Task<UploadSessionDto> ResumeFile(string fileName, long fileSize, byte[] data, Guid sessionToken, CancellationToken cancellationToken)
        {
            // Same query-parameter scheme as UploadFile, but sent to ResumeUrl, which takes
            // partial content.
            _flurlClient = _flurlClientFactory.Get(Settings.ResumeUrl.SetQueryParam("token", sessionToken.ToString()));

            try
            {
                Logger.Debug($"Uploading {data.Length} bytes");
                // Besides this chunk's length, the header set carries fileSize as
                // x_file_globalsize, so the server can tell when all parts have arrived.
                UploadFileResponse response = await _flurlClient.BaseUrl
                    .WithHeaders(new { jsessionid = Settings.UploaderToken.Token.ToString(), x_file = fileName, x_file_size = data.Length, x_file_globalsize = fileSize, Accept = "application/json" })
                    .WithTimeout(ConstantList.HttpTimeout)
                    .AllowHttpStatus(new HttpStatusCode[] { HttpStatusCode.NotFound, HttpStatusCode.ExpectationFailed, HttpStatusCode.Conflict })
                    .SendAsync(HttpMethod.Post,
                    BuildContent(fileName, data),
                    cancellationToken: cancellationToken,
                    completionOption: HttpCompletionOption.ResponseContentRead)
                    .ReceiveJson<UploadFileResponse>();

                if (response.errors != null)
                {
                    Logger.Error("Error occured during photo[{0}] upload => Response = [{1}]", fileName, response.Status.Message);
                    response.errors.ForEach((msg) => Logger.Error(msg));
                }

                // As with UploadFile, the session is returned even after errors were logged, so
                // callers must check it themselves.
                return response.Session;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Unable to upload photo [{0}].", fileName);
            }

            return null;

        }

        /// <summary>
        /// Wraps the bytes as a single multipart "file" field named after the file.
        /// </summary>
        private CapturedMultipartContent BuildContent(string fileName, byte[] data)
        {
            // A new content object is built for each request, since a multipart body is sent once.
            CapturedMultipartContent captureMultipart = new CapturedMultipartContent();

            // The MemoryStream wraps the caller's array without copying it, so data must stay
            // unchanged until the send completes.
            captureMultipart.AddFile("file", new MemoryStream(data), fileName);

            return captureMultipart;
        }
    }
}
