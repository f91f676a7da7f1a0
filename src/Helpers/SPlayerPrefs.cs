/*
 * Stores values in PlayerPrefs as encrypted strings. SetInt and SetFloat turn numbers into
 * invariant-culture text, SetString encrypts that text, and the getters go back the other way,
 * first decrypting and then parsing. Each encrypt call draws a fresh IV and puts it in front of
 * the result, so saving the same value twice gives different stored strings. decrypt reads that IV
 * back from the first 16 bytes. encryptThreaded runs the same encrypt on a task-pool thread.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// PlayerPrefs whose values are kept encrypted (AES, base64).
/// The same cipher protects the progress files and what is sent to the server.
/// </summary>
public static class SPlayerPrefs
{
    // 32 bytes: the AES-256 key
    private static readonly byte[] cipherKey = Encoding.UTF8.GetBytes("ClimbOrDie.ToTheTop.SPlayerPrefs");

    private const int ivLength = 16;

    public static void SetInt(string key, int value)
    {
        SetString(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string key, int defaultValue)
    {
        int result;
        // A missing key and stored text that is not an integer both give defaultValue. A stored
        // value that fails to decrypt still throws from GetString.
        if (!PlayerPrefs.HasKey(key) || !int.TryParse(GetString(key, string.Empty), NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
        {
            return defaultValue;
        }
        return result;
    }

    public static void SetFloat(string key, float value)
    {
        // The "R" round-trip format keeps every bit of the float, so GetFloat parses back exactly
        // the value that was stored.
        SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        float result;
        if (!PlayerPrefs.HasKey(key) || !float.TryParse(GetString(key, string.Empty), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
        {
            return defaultValue;
        }
        return result;
    }

    public static void SetString(string key, string value)
    {
        // A null value is stored as empty text, so GetString later returns an empty string rather
        // than null.
        PlayerPrefs.SetString(key, encrypt(value ?? string.Empty));
    }

    public static string GetString(string key, string defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        // A value written straight through PlayerPrefs is not base64 of IV plus cipher text, so
        // decrypt throws on it.
        return decrypt(PlayerPrefs.GetString(key));
    }

    public static void DeleteKey(string key)
    {
        PlayerPrefs.DeleteKey(key);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// base64( IV[16] + AES-256-CBC-PKCS7( UTF-8 text ) )
    /// </summary>
    public static string encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = cipherKey;
            aes.GenerateIV();
            using (MemoryStream output = new MemoryStream())
            {
                // The IV is written unencrypted, ahead of the cipher text, so that decrypt can
                // rebuild it.
                output.Write(aes.IV, 0, aes.IV.Length);
                using (CryptoStream cryptoStream = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    cryptoStream.Write(plain, 0, plain.Length);
                }
                // The CryptoStream must be disposed before ToArray is read, because disposing
                // writes the final padded block; reading output inside that using block would miss
                // it.
                return Convert.ToBase64String(output.ToArray());
            }
        }
    }

    public static string decrypt(string text)
    {
        byte[] data = Convert.FromBase64String(text);
        using (Aes aes = Aes.Create())
        {
            aes.Key = cipherKey;
            byte[] iv = new byte[ivLength];
            // If the data is shorter than 16 bytes, Array.Copy throws here.
            Array.Copy(data, iv, ivLength);
            aes.IV = iv;
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                // The cipher text is everything after the IV, and TransformFinalBlock also removes
                // the PKCS7 padding.
                byte[] plain = decryptor.TransformFinalBlock(data, ivLength, data.Length - ivLength);
                return Encoding.UTF8.GetString(plain);
            }
        }
    }

    /// <summary>
    /// Encrypts off the main thread and hands the result to done (on that worker thread).
    /// </summary>
    public static void encryptThreaded(string text, Action<string> done)
    {
        // done runs on the worker thread, not the caller's. An exception from encrypt or done
        // stays inside the Task and never reaches the caller.
        Task.Run(() => done(encrypt(text)));
    }
}
