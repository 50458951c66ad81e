// Stands in for the Ariane back-office: the JSON shapes its REST endpoints read and write, as the app's
// rest clients (DorbeNix/RestClient) send and parse them. Property names are the app's member names.
using System.Text.Json.Nodes;

namespace ArianeServer;

// E1 reply: the product keys with their base address, and the uploader addresses.
public record ProduitUrlDto(Dictionary<string, string> Urls, string InitSessionUrl, string UploadUrl, string ResumeUrl, string SessionUrl);

// E2 body.
public record User(string Login, string Password, string VersionApplication);

// E2 reply; UploaderToken holds the JSON of an UploadTokenDto.
public record UserStatus(string CodeStatut, string CodeStatutMessage, string CodeGarage, string CodeClient,
    string ArianeToken, string UploaderToken, string Trigramme);

// E6 reply, and inside UserStatus.UploaderToken.
public record UploadTokenDto(Guid Token, DateTimeOffset ExpirationDate);

// E4 reply.
public record CheckConnectionDto(bool ConnectionOk, string Message);

// E5 reply: one element of the bare array.
public record RemoteDossier(string Code, DateTime DateCreation, int NbPhotos, bool Selnetec, List<CategoriePhotoJson> CategoriePhotos,
    JsonNode EtatVehicule, Vehicule Vehicule, Client Client);

public record Vehicule(string Immatriculation, string GroupeModele, string Marque);

public record Client(string Nom, string Prenom, string TelephoneFixe, string TelephonePortable);

public class CategoriePhotoJson
{
    public int Id { get; set; }
    public string Name { get; set; }
    public List<SousCategoriePhotoJson> SousCategories { get; set; } = new();
}

// Expected: photos the back-office expects; NbPhotos: photos it already holds.
public class SousCategoriePhotoJson
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int Expected { get; set; }
    public int NbPhotos { get; set; }
}

// E8 body, and the content of DocCtrl.json (UTF-16LE). Only the members the server uses.
public record UploadSessionInitRequest(DossierDto Dossier);

public record DossierDto(string Code, string CodeGarage, string Immatriculation, bool DossierMobile, bool Selnetec,
    List<PhotoDto> Photos, JsonNode EtatVehicule);

public record PhotoDto(string Nom, int Categorie, int SousCategorie, long Size);

// E7-E10 replies. errors stays null on success: the client treats any list as a failure.
public record UploadSessionResponse(List<string> errors, StatusDto Status, UploadSessionDto Session);

public record StatusDto(string Message);

public record UploadSessionDto(Guid Token, bool Expired, bool Complete, List<UploadFileDto> Files);

public record UploadFileDto(string Name, bool Complete, long ExpectedSize, int ActualSize, long Remaining);
