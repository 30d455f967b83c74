/*
 * Makes random room identifiers: a six-character code drawn from a fixed character set, and a
 * random 64-bit number.
 */
using System;
using UnityEngine;

public static class Utils
{
    public static string GenerateRoomSeq()
    {
        char[] validChars = { '1','2','3','4','6','7','8','9','A','C','D','E','F','H','M','N','L','K','U','X' };
        string result = string.Empty;

        //生成6位字母數字混合的驗證碼

        for (int i = 0; i < 6; ++i)
        {
            // Random.Range with int bounds excludes the maximum, so indexes run from 0 to 19
            // across the 20 characters.
            result += validChars[UnityEngine.Random.Range(0, validChars.Length)];
        }

        return result;
    }

    public static ulong GenerateRoomId()
    {
        System.Random random = new System.Random();
        byte[] bytes = new byte[8];
        random.NextBytes(bytes); // 生成亂數並填充到 bytes 陣列中
        return BitConverter.ToUInt64(bytes, 0); // 轉換為 ulong 型
    }
}
