/*
 * Computes the MD5 digest of a file or of a byte array and returns it as an uppercase hexadecimal
 * string. Both overloads format the 16 hash bytes the same way, so a file and its bytes held in
 * memory give equal strings.
 */
using System.Security.Cryptography;

namespace DorbeNix.Common
{
    public class Md5Calculator
    {
        public static string CalculateMd5(string filePath)
        {
            byte[] hashBytes;
            var md5 = new MD5CryptoServiceProvider();
            // FileShare.None makes any other open of the same file fail while the hash is being
            // computed.
            using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
            {
                hashBytes = md5.ComputeHash(fileStream);
                fileStream.Close();
            }
            var result = string.Empty;
            for (var i = 0; i < hashBytes.Length; i++)
            {
                var b = hashBytes[i];
                // Bytes below 16 get a leading zero, so each byte takes exactly two characters: 10
                // gives 0A and 171 gives AB, which makes 32 characters for the 16-byte digest.
                if (b < 16) result += "0" + b.ToString("X"); else result += b.ToString("X");
            }
            return result;
        }

        // Compute the hash of the byte array.
        public static string CalculateMd5(byte[] content)
        {
            byte[] hashBytes;
            var md5 = new MD5CryptoServiceProvider();
            hashBytes = md5.ComputeHash(content);

            var result = string.Empty;

            // Loop through each byte of the hashed data and format each one as a hexadecimal string.
            for (var i = 0; i < hashBytes.Length; i++)
            {
                var b = hashBytes[i];
                if (b < 16) result += "0" + b.ToString("X"); else result += b.ToString("X");
            }
            return result;
        }
    }

}
