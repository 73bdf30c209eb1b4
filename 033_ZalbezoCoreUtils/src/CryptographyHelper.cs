/*
 * Encrypts a string with AES under a key and IV freshly drawn from a cryptographic random
 * generator on each call, and decrypts it again. Encrypt returns the Base64 ciphertext together
 * with a second string holding the Base64 key and IV joined by a colon. Decrypt needs exactly that
 * pair back and splits the second string to rebuild the key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

public static class CryptographyHelper
{
    public static Tuple<string, string> Encrypt(string data)
    {
        using (Aes aes = Aes.Create())
        {
            // 32 bytes selects AES-256, and the 16-byte IV matches the AES block size.
            var key = GenerateRandomBytes(32);
            var iv =  GenerateRandomBytes(16);

            aes.Key = key;
            aes.IV = iv;

            ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                {
                    swEncrypt.Write(data);
                }

                // ToArray runs only after the inner using blocks have disposed the writer and
                // CryptoStream, which flushes the final padded block; reading any earlier would
                // give truncated ciphertext.
                return new Tuple<string, string>(Convert.ToBase64String(msEncrypt.ToArray()), string.Concat(Convert.ToBase64String(key), ":", Convert.ToBase64String(iv)));
            }
        }
    }

    public static string Decrypt(string encryptedData, string concatenatedKeyIv)
    {
        // Base64 never contains ':', so for any string built by Encrypt the split gives the key in
        // splits[0] and the IV in splits[1].
        var splits = concatenatedKeyIv.Split(':');
        var key = Convert.FromBase64String(splits[0]);
        var iv = Convert.FromBase64String(splits[1]);

        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.IV = iv;

            ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(encryptedData)))
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
            {
                return srDecrypt.ReadToEnd();
            }
        }
    }

    public static byte[] GenerateRandomBytes(int length)
    {
        using (var rng = new RNGCryptoServiceProvider())
        {
            var buffer = new byte[length];
            rng.GetBytes(buffer);
            return buffer;
        }
    }
}
