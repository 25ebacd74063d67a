using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Pass-phrase encryption of save files: AES-256-CBC with keys drawn from the pass phrase by
/// PBKDF2-SHA256 over a random salt, and an HMAC-SHA256 tag. The result is Base64 of
/// salt | IV | cipher text | tag. Decrypt throws on anything it did not produce with the same
/// pass phrase (not Base64, too short, or a tag that does not match), which is how callers tell
/// plain JSON from an encrypted file.
/// </summary>
public static class StringCipher
{
    private const int SaltSize = 16;
    private const int IvSize = 16;
    private const int KeySize = 32;
    private const int TagSize = 32;
    private const int Iterations = 20000;

    public static string Encrypt(string plainText, string passPhrase)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
        byte[] iv = RandomNumberGenerator.GetBytes(IvSize);
        byte[] aesKey, macKey;
        DeriveKeys(passPhrase, salt, out aesKey, out macKey);

        byte[] cipherText;
        using (Aes aes = Aes.Create())
        {
            aes.Key = aesKey;
            cipherText = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), iv, PaddingMode.PKCS7);
        }

        byte[] result = new byte[SaltSize + IvSize + cipherText.Length + TagSize];
        Buffer.BlockCopy(salt, 0, result, 0, SaltSize);
        Buffer.BlockCopy(iv, 0, result, SaltSize, IvSize);
        Buffer.BlockCopy(cipherText, 0, result, SaltSize + IvSize, cipherText.Length);
        byte[] tag = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(result, 0, result.Length - TagSize));
        Buffer.BlockCopy(tag, 0, result, result.Length - TagSize, TagSize);
        return Convert.ToBase64String(result);
    }

    public static string Decrypt(string cipherText, string passPhrase)
    {
        // Throws FormatException for text that is not Base64, such as plain JSON.
        byte[] data = Convert.FromBase64String(cipherText);
        if (data.Length < SaltSize + IvSize + IvSize + TagSize)
        {
            throw new CryptographicException("The text is too short to be encrypted data.");
        }

        byte[] salt = new byte[SaltSize];
        byte[] iv = new byte[IvSize];
        Buffer.BlockCopy(data, 0, salt, 0, SaltSize);
        Buffer.BlockCopy(data, SaltSize, iv, 0, IvSize);
        byte[] aesKey, macKey;
        DeriveKeys(passPhrase, salt, out aesKey, out macKey);

        int bodyLength = data.Length - TagSize;
        byte[] expectedTag = HMACSHA256.HashData(macKey, new ReadOnlySpan<byte>(data, 0, bodyLength));
        if (!CryptographicOperations.FixedTimeEquals(expectedTag, new ReadOnlySpan<byte>(data, bodyLength, TagSize)))
        {
            throw new CryptographicException("The text was not encrypted with this pass phrase.");
        }

        using (Aes aes = Aes.Create())
        {
            aes.Key = aesKey;
            byte[] plain = aes.DecryptCbc(new ReadOnlySpan<byte>(data, SaltSize + IvSize, bodyLength - SaltSize - IvSize), iv, PaddingMode.PKCS7);
            return Encoding.UTF8.GetString(plain);
        }
    }

    // One PBKDF2 run gives both keys: the first half for AES, the second for the HMAC.
    private static void DeriveKeys(string passPhrase, byte[] salt, out byte[] aesKey, out byte[] macKey)
    {
        byte[] keys = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase), salt, Iterations, HashAlgorithmName.SHA256, KeySize * 2);
        aesKey = new byte[KeySize];
        macKey = new byte[KeySize];
        Buffer.BlockCopy(keys, 0, aesKey, 0, KeySize);
        Buffer.BlockCopy(keys, KeySize, macKey, 0, KeySize);
    }
}
