using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Request signatures: lowercase hex digests of UTF-8 text.
/// </summary>
public static class CreateMD5
{
    public static string GetMD5(string text)
    {
        return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    public static string Sha256(string text)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
    }

    /// <summary>
    /// Sign of a finished rewarded video: MD5 of user_id, trans_id, extra and time joined.
    /// </summary>
    public static string AdToServerData(string user_id, string trans_id, string extra, string time)
    {
        return GetMD5(user_id + trans_id + extra + time);
    }
}
