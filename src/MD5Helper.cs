/*
 * Returns the MD5 hash of a string's UTF-8 bytes as a hex string.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

public class MD5Helper
{
    public static string EncryptString(string str)
    {
        MD5 md5 = MD5.Create();
        byte[] sor = Encoding.UTF8.GetBytes(str);
        byte[] result = md5.ComputeHash(sor);
        StringBuilder build = new StringBuilder();
        // MD5 always yields 16 bytes, so the loop emits 16 two-digit lowercase hex pairs, 32
        // characters in all.
        for (int i = 0; i < result.Length; i++)
        {
            build.Append(result[i].ToString("x2"));   //加密结果"x2"结果为32位,"x3"结果为48位,"x4"结果为64位
        }
        return build.ToString();
    }
}
