// Stands in for Xamarin.Essentials.SecureStorage: on the device each value is encrypted with a key that the Android
// keystore holds; here the key is a file of its own, and the encrypted values another, both directly in the app's
// data folder (files, not folders, since the app deletes every folder there when it wipes its dossiers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object Lock = new object();

        public static Task<string> GetAsync(string key)
        {
            lock (Lock)
            {
                return Task.FromResult(Load().TryGetValue(key, out var value) ? Decrypt(Convert.FromBase64String(value)) : null);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (value == null) throw new ArgumentNullException(nameof(value));
            lock (Lock)
            {
                var values = Load();
                values[key] = Convert.ToBase64String(Encrypt(value));
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (Lock)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }

        private static byte[] Encrypt(string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(value);
                    return aes.IV.Concat(encryptor.TransformFinalBlock(plain, 0, plain.Length)).ToArray();
                }
            }
        }

        private static string Decrypt(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Key();
                aes.IV = data.Take(16).ToArray();
                using (var decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 16, data.Length - 16));
            }
        }

        /// <summary>The device's key: made once, on the first use.</summary>
        private static byte[] Key()
        {
            var path = FilePath("key");
            if (!File.Exists(path))
            {
                using (var random = RandomNumberGenerator.Create())
                {
                    var key = new byte[32];
                    random.GetBytes(key);
                    File.WriteAllBytes(path, key);
                }
            }
            return File.ReadAllBytes(path);
        }

        /// <summary>One line a value: its key, a tab, then the encrypted value in base 64.</summary>
        private static Dictionary<string, string> Load()
        {
            var path = FilePath("values");
            return File.Exists(path)
                ? File.ReadAllLines(path).Select(line => line.Split('\t')).ToDictionary(parts => parts[0], parts => parts[1])
                : new Dictionary<string, string>();
        }

        private static void Save(Dictionary<string, string> values)
        {
            File.WriteAllLines(FilePath("values"), values.Select(pair => pair.Key + "\t" + pair.Value));
        }

        private static string FilePath(string name)
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return Path.Combine(folder, "SecureStorage." + name);
        }
    }
}
