/*
 * Verifies RSA signatures made with SHA-256 and PKCS#1 v1.5 padding against one embedded public
 * key. It also converts between bytes and Base64 with the trailing '=' padding removed.
 * SignedLicense relies on it to check the signed part of license data before parsing it.
 */
using System;
using System.Security.Cryptography;
using System.Text;

internal static class LicenseSignature
{
    /// <summary> 公開鍵を取得します。 </summary>
    /// <returns> 公開鍵 </returns>
    private static RSAParameters PublicRsaParameters
        => new()
        {
            Modulus = FromBase64Url(@"t3dLlZJfDBbENacD3T" +
                                     @"/A0GvVkyTmTJ9QNlQtr/WOM7gzZXZOg" +
                                     @"x5hbwToLOp" +
                                     @"/0vhrbP1AHllpcyLOUWI1YXySPYyrkYPsGuKgFfCLMzlUTJeA2" +
                                     @"/7VgI5lI2FOm9IV0VJHUwyR4X46xD1snsUEG0vLgNK" +
                                     @"/OLQWYUl7NhZ6RviPL3VfD2YbuHBzzPOiNCmG2Cs4hnlxCDHckT" +
                                     @"/4ajxvoS7DWxXKy3t2Bdws7s7jeEhHcFxR" +
                                     @"/uV9O5MnE75UPTfetyd1RF5HEDoNQyIZkcb6Ne9KUVswosdFALP3rHKfr" +
                                     @"+CQPqRr6gBvR2p8tghNu1xxxo1kj5uFpG1Kv4C2e6kB0DurSmEw=="),
            Exponent = FromBase64Url("AQAB")
        };

    /// <summary>
    /// 文字列の署名をRSAで検証します
    /// </summary>
    /// <returns></returns>
    public static bool VerifySignature(string text, string sign)
    {
        // The signature is checked over the UTF-8 bytes of text. A signature that is not valid
        // Base64 throws from FromBase64Url instead of returning false.
        using (RSA rsa = RSA.Create())
        {
            rsa.ImportParameters(PublicRsaParameters);
            return rsa.VerifyData(
                Encoding.UTF8.GetBytes(text),
                FromBase64Url(sign),
                HashAlgorithmName.SHA256,
                RSASignaturePadding.Pkcs1);
        }
    }

    public static string ToBase64Url(byte[] bytes)
    {
        // Only the '=' padding is trimmed and '+' and '/' are kept, so the result is standard
        // Base64 without padding, which FromBase64Url reverses.
        return Convert.ToBase64String(bytes).TrimEnd('=');
    }

    public static byte[] FromBase64Url(string str)
    {
        // Null or empty input gives an empty array.
        if (string.IsNullOrEmpty(str))
            return Array.Empty<byte>();
        // パディングに相当する文字を補う
        if (str.Length % 4 != 0)
        {
            // Pads back to a multiple of four; a 6-character input gets "==" to reach 8.
            int c = 4 - str.Length % 4;
            str += new string('=', c);
        }
        return Convert.FromBase64String(str);
    }
}
