/*
 * Internal REST contract for uploading: RefreshUploadToken returns an UploadTokenDto,
 * InitUploadSession opens a session from a DossierDto, and GetUploadSession, UploadFile and
 * ResumeFile each take that session's Guid and return an UploadSessionDto. File calls send the
 * named file's bytes, and ResumeFile also passes a file size. Every call takes a
 * CancellationToken.
 */
using DorbeNix.Models.Dto;
using DorbeNix.Models;
using System.Net.Http;

namespace DorbeNix.Interfaces
{
    internal interface IUploaderRestClient
    {
        System.Threading.Tasks.Task<UploadTokenDto> RefreshUploadToken(System.Threading.CancellationToken cancellationToken);
        System.Threading.Tasks.Task<UploadSessionDto> InitUploadSession(DossierDto dossier, System.Threading.CancellationToken cancellationToken);
        System.Threading.Tasks.Task<UploadSessionDto> GetUploadSession(System.Guid sessionToken, System.Threading.CancellationToken cancellationToken);
        System.Threading.Tasks.Task<UploadSessionDto> UploadFile(string fileName, byte[] data, System.Guid sessionToken, System.Threading.CancellationToken cancellationToken);
        System.Threading.Tasks.Task<UploadSessionDto> ResumeFile(string fileName, long fileSize, byte[] data, System.Guid sessionToken, System.Threading.CancellationToken cancellationToken);
    }
}
