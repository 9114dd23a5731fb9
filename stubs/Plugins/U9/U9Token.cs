// Plain stand-in for the U9 SDK's login token: the one rule by which the U9 SDK stand-in hands out a token for
// a user and the game-server stand-in (stubs/GameServer, u9Login) accepts it.
using System;
using System.Security.Cryptography;
using System.Text;

public static class U9Token
{
    const string Secret = "u9-standin";

    /// <summary>The token the SDK stand-in gives the game after a login of userId.</summary>
    public static string Issue(string userId)
    {
        return userId + "." + Sign(userId);
    }

    /// <summary>The user a token was issued for, or null when the token was not issued by Issue.</summary>
    public static string Check(string token)
    {
        if (string.IsNullOrEmpty(token)) return null;
        int dot = token.LastIndexOf('.');
        if (dot <= 0) return null;
        string userId = token.Substring(0, dot);
        return Sign(userId) == token.Substring(dot + 1) ? userId : null;
    }

    static string Sign(string userId)
    {
        using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(Secret)))
            return Convert.ToHexString(h.ComputeHash(Encoding.UTF8.GetBytes(userId))).Substring(0, 16).ToLowerInvariant();
    }
}
