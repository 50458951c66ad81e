// Stands in for the Ariane back-office server: the REST endpoints the app calls (product URLs, sign-in, connection and
// version check, dossiers, uploader token, upload sessions, upload and resume), written from the app's rest clients.
// Start: dotnet run --project stubs/ArianeServer -- --urls http://127.0.0.1:5080 [--DataFolder <folder>]
using System.Text.Json;

namespace ArianeServer;

public static class Program
{
    public static void Main(string[] args) => Build(args).Run();

    // Builds the server without starting it, so a test can start it in-process (e.g. with "--urls http://127.0.0.1:0"),
    // then read its address from app.Urls and its data folder from app.Services.GetRequiredService<Donnees>().DataFolder.
    // Settings: DataFolder (default: ArianeServer under the temp folder), UploaderTokenMinutes (60), UploadSessionHours (24),
    // MinimumVersion (default: the seed's VersionMinimum).
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
        builder.Services.AddSingleton(new Donnees(
            Path.Combine(AppContext.BaseDirectory, "seed.json"),
            builder.Configuration["DataFolder"] ?? Path.Combine(Path.GetTempPath(), "ArianeServer"),
            TimeSpan.FromMinutes(builder.Configuration.GetValue("UploaderTokenMinutes", 60)),
            TimeSpan.FromHours(builder.Configuration.GetValue("UploadSessionHours", 24))));

        var app = builder.Build();
        var donnees = app.Services.GetRequiredService<Donnees>();
        donnees.VersionMinimum = app.Configuration["MinimumVersion"] ?? donnees.VersionMinimum;
        app.MapGet("/rest/mobile/produit/url", ProduitUrls);
        app.MapPost("/rest/mobile/authenticate", Authenticate);
        app.MapGet("/rest/mobile/checkConnectionAndVersion", CheckConnectionAndVersion);
        app.MapGet("/rest/mobile/dossier", Dossiers);
        app.MapGet("/rest/mobile/refreshUploaderToken", RefreshUploaderToken);
        app.MapPost("/rest/uploader/session/init", InitSession);
        app.MapGet("/rest/uploader/session/{token}", GetSession);
        app.MapPost("/rest/uploader/upload", (HttpContext context, Donnees donnees) => ReceiveFile(context, donnees, false));
        app.MapPost("/rest/uploader/resume", (HttpContext context, Donnees donnees) => ReceiveFile(context, donnees, true));
        return app;
    }

    private static string BaseAddress(HttpRequest request) => $"{request.Scheme}://{request.Host}{request.PathBase}";

    // E1: every product key answers this server's own address.
    private static ProduitUrlDto ProduitUrls(HttpRequest request, Donnees donnees)
    {
        string baseAddress = BaseAddress(request);
        return new ProduitUrlDto(
            donnees.Produits.ToDictionary(produit => produit, _ => baseAddress),
            baseAddress + "/rest/uploader/session/init",
            baseAddress + "/rest/uploader/upload",
            baseAddress + "/rest/uploader/resume",
            baseAddress + "/rest/uploader/session");
    }

    // E2: "2" unknown user or wrong password, "3" version below the minimum, "4" subscription ended, "1" accepted.
    private static UserStatus Authenticate(User user, Donnees donnees)
    {
        var utilisateur = donnees.Authentifier(user.Login, user.Password);
        if (utilisateur == null)
            return new UserStatus("2", "Identifiant ou mot de passe incorrect.", null, null, null, null, null);
        if (!donnees.VersionAcceptee(user.VersionApplication))
            return new UserStatus("3", MessageVersion(user.VersionApplication, donnees), null, null, null, null, null);
        if (utilisateur.AbonnementTermine)
            return new UserStatus("4", $"Abonnement terminé le {utilisateur.FinAbonnement:dd/MM/yyyy}.", utilisateur.CodeGarage, utilisateur.CodeClient, null, null, null);

        string uploaderToken = JsonSerializer.Serialize(donnees.NouveauJetonUploader(utilisateur));
        return new UserStatus("1", null, utilisateur.CodeGarage, utilisateur.CodeClient,
            donnees.NouveauJetonAriane(utilisateur), uploaderToken, utilisateur.Produit);
    }

    private static string MessageVersion(string version, Donnees donnees) =>
        $"La version {version} de l'application n'est plus acceptée. Veuillez installer la version {donnees.VersionMinimum} ou plus récente.";

    // E4: the token must come from a sign-in and the app's version must be accepted. The message tells a refused version.
    private static CheckConnectionDto CheckConnectionAndVersion(HttpRequest request, Donnees donnees)
    {
        string version = request.Headers["x-mobile-version"];
        if (!donnees.VersionAcceptee(version))
            return new CheckConnectionDto(false, MessageVersion(version, donnees));
        return new CheckConnectionDto(donnees.UtilisateurAriane(request.Headers["jsessionid"]) != null, null);
    }

    // E5: the signed-in user's garage's dossiers, as a bare array.
    private static IResult Dossiers(HttpRequest request, Donnees donnees)
    {
        var utilisateur = donnees.UtilisateurAriane(request.Headers["jsessionid"]);
        return utilisateur == null ? Results.Unauthorized() : Results.Json(donnees.DossiersDuGarage(utilisateur.CodeGarage));
    }

    // E6: a new uploader token for the signed-in user.
    private static IResult RefreshUploaderToken(HttpRequest request, Donnees donnees)
    {
        var utilisateur = donnees.UtilisateurAriane(request.Headers["jsessionid"]);
        return utilisateur == null ? Results.Unauthorized() : Results.Json(donnees.NouveauJetonUploader(utilisateur));
    }

    private static IResult Erreur(int statusCode, string message, UploadSessionDto session = null) =>
        Results.Json(new UploadSessionResponse(new List<string> { message }, new StatusDto(message), session), statusCode: statusCode);

    private static IResult Reponse(string message, UploadSessionDto session) =>
        Results.Json(new UploadSessionResponse(null, new StatusDto(message), session));

    // E8: a session expecting every photo of the dossier and DocCtrl.json. An imported dossier must be one of the garage's.
    private static async Task<IResult> InitSession(HttpRequest request, Donnees donnees)
    {
        var utilisateur = donnees.UtilisateurUploader(request.Headers["jsessionid"]);
        if (utilisateur == null)
            return Erreur(StatusCodes.Status401Unauthorized, "Jeton uploader invalide ou expiré.");
        var body = await request.ReadFromJsonAsync<UploadSessionInitRequest>();
        var dossier = body?.Dossier;
        if (dossier == null || string.IsNullOrEmpty(dossier.Code))
            return Erreur(StatusCodes.Status417ExpectationFailed, "Dossier absent de la demande.");
        if (!dossier.DossierMobile && !donnees.DossierExiste(utilisateur.CodeGarage, dossier.Code))
            return Erreur(StatusCodes.Status404NotFound, $"Dossier {dossier.Code} inconnu pour le garage {utilisateur.CodeGarage}.");

        var session = donnees.NouvelleSession(utilisateur, request.Headers["x-mobile-origin"], dossier);
        return Reponse($"Session {session.Token} ouverte pour le dossier {dossier.Code}.", donnees.Decrire(session));
    }

    // Finds the session of a request, or the error to answer.
    private static IResult TrouverSession(HttpRequest request, string token, Donnees donnees, out SessionUpload session)
    {
        session = null;
        var utilisateur = donnees.UtilisateurUploader(request.Headers["jsessionid"]);
        if (utilisateur == null)
            return Erreur(StatusCodes.Status401Unauthorized, "Jeton uploader invalide ou expiré.");
        session = Guid.TryParse(token, out Guid guid) ? donnees.LireSession(guid) : null;
        if (session == null)
            return Erreur(StatusCodes.Status404NotFound, $"Session {token} inconnue.");
        if (session.CodeGarage != utilisateur.CodeGarage)
            return Erreur(StatusCodes.Status409Conflict, $"La session {token} appartient à un autre garage.");
        return null;
    }

    // E7: the session's state (expired ones included: the app then opens a new one).
    private static IResult GetSession(HttpRequest request, string token, Donnees donnees) =>
        TrouverSession(request, token, donnees, out SessionUpload session)
        ?? Reponse($"Session {session.Token}.", donnees.Decrire(session));

    // E9 (whole file, x-file-size = its size) and E10 (resume: the part from the bytes already held on,
    // x-file-size = the part's size, x-file-globalsize = the file's size). Multipart part "file".
    // A body shorter than announced is kept: the rest comes by resume.
    private static async Task<IResult> ReceiveFile(HttpContext context, Donnees donnees, bool resume)
    {
        var request = context.Request;
        var erreur = TrouverSession(request, request.Query["token"], donnees, out SessionUpload session);
        if (erreur != null)
            return erreur;
        var state = donnees.Decrire(session);
        if (state.Expired)
            return Erreur(StatusCodes.Status409Conflict, $"Session {session.Token} expirée.", state);

        IFormFile part = request.HasFormContentType ? (await request.ReadFormAsync()).Files["file"] : null;
        string name = request.Headers["x-file"].FirstOrDefault() ?? part?.FileName;
        if (part == null || name == null)
            return Erreur(StatusCodes.Status417ExpectationFailed, "Partie \"file\" ou en-tête x-file absent.", state);
        var fichier = session.Fichiers.FirstOrDefault(f => f.Name == name);
        if (fichier == null)
            return Erreur(StatusCodes.Status409Conflict, $"Le fichier {name} n'est pas attendu dans la session.", state);
        if (state.Files.First(f => f.Name == name).Complete)
            return Erreur(StatusCodes.Status409Conflict, $"Le fichier {name} est déjà reçu.", state);

        if (!long.TryParse(request.Headers["x-file-size"], out long partSize)
            || (resume && !long.TryParse(request.Headers["x-file-globalsize"], out _)))
            return Erreur(StatusCodes.Status417ExpectationFailed, "En-tête de taille absent.", state);
        long fileSize = resume ? long.Parse(request.Headers["x-file-globalsize"]) : partSize;
        long already = resume ? donnees.TailleRecue(session, name) : 0;
        byte[] data;
        using (var stream = new MemoryStream())
        {
            await part.CopyToAsync(stream);
            data = stream.ToArray();
        }
        if ((fichier.ExpectedSize ?? fileSize) != fileSize || data.Length > partSize || already + data.Length > fileSize)
            return Erreur(StatusCodes.Status417ExpectationFailed,
                $"Tailles incohérentes pour {name}: attendu {fichier.ExpectedSize ?? fileSize}, annoncé {fileSize}, reçu {already} + {data.Length}.", state);

        donnees.Recevoir(session, fichier, fileSize, data, resume);
        state = donnees.Decrire(session);
        return Reponse($"{name}: {donnees.TailleRecue(session, name)} octets sur {fileSize} reçus.", state);
    }
}
