using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES (CBC, PKCS7) over UTF-8 text with a base64 result, used to keep an unsent game result in
/// PlayerPrefs. Encrypt starts from a random IV that is not stored; Decrypt therefore cannot
/// recover the first 16-byte block and drops it, so callers put a 16-character prefix in front of
/// the text they encrypt.
/// </summary>
public class SimpleAes : IDisposable
{
    private const int BLOCK_SIZE = 16;
    private static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("Zenletia.GameResultTemporaryStorage"));

    private Aes aes;

    public SimpleAes()
    {
        aes = Aes.Create();
        aes.Key = Key;
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
    }

    public string Encrypt(string text)
    {
        byte[] encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), RandomNumberGenerator.GetBytes(BLOCK_SIZE));
        return Convert.ToBase64String(encrypted);
    }

    public string Decrypt(string encrypted)
    {
        byte[] plain = aes.DecryptCbc(Convert.FromBase64String(encrypted), new byte[BLOCK_SIZE]);
        if (plain.Length <= BLOCK_SIZE)
            return string.Empty;
        return Encoding.UTF8.GetString(plain, BLOCK_SIZE, plain.Length - BLOCK_SIZE);
    }

    public void Dispose()
    {
        if (aes != null)
        {
            aes.Dispose();
            aes = null;
        }
    }
}
