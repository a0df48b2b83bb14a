// Stand-in for the AESEncryptor plugin: the invite link's encoding. Encrypt gives AES-256-CBC (fixed
// key and IV of this stand-in) of the UTF-8 text plus an 8-byte HMAC-SHA256 tag, as URL-safe base64
// without padding (only A-Z a-z 0-9 - _), so it can stand in a URL query. Decrypt returns null for
// anything that Encrypt did not make; no exception escapes.
using System;
using System.Buffers.Text;
using System.Security.Cryptography;
using System.Text;

public static class AESEncryptor
{
    const int TagLength = 8;
    static readonly byte[] Key = SHA256.HashData(Encoding.UTF8.GetBytes("knights-invite-stand-in-key"));
    static readonly byte[] IV = MD5.HashData(Encoding.UTF8.GetBytes("knights-invite-stand-in-iv"));
    static readonly byte[] MacKey = SHA256.HashData(Encoding.UTF8.GetBytes("knights-invite-stand-in-mac"));

    public static string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = Key;
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text ?? string.Empty), IV);
            byte[] all = new byte[cipher.Length + TagLength];
            cipher.CopyTo(all, 0);
            Array.Copy(HMACSHA256.HashData(MacKey, cipher), 0, all, cipher.Length, TagLength);
            return Base64Url.EncodeToString(all);
        }
    }

    public static string Decrypt(string text)
    {
        try
        {
            if (string.IsNullOrEmpty(text)) return null;
            byte[] all = Base64Url.DecodeFromChars(text.Trim());
            if (all.Length < 16 + TagLength) return null;
            byte[] cipher = all.AsSpan(0, all.Length - TagLength).ToArray();
            byte[] tag = HMACSHA256.HashData(MacKey, cipher);
            if (!CryptographicOperations.FixedTimeEquals(tag.AsSpan(0, TagLength), all.AsSpan(cipher.Length))) return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                return new UTF8Encoding(false, true).GetString(aes.DecryptCbc(cipher, IV));
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
