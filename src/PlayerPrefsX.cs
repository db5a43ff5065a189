/*
 * Stores a float array under one PlayerPrefs key and reads it back, copying the raw float bytes in
 * the machine's byte order.
 */
using System;
using UnityEngine;

// Keeps a float array in one PlayerPrefs string: the floats' bytes, base64-encoded.
public class PlayerPrefsX
{
    public static bool SetFloatArray(string key, float[] floatArray)
    {
        // Each float takes four bytes, so 3 floats make 12 bytes, which base64 writes as 16
        // characters.
        byte[] bytes = new byte[floatArray.Length * 4];
        Buffer.BlockCopy(floatArray, 0, bytes, 0, bytes.Length);
        PlayerPrefs.SetString(key, Convert.ToBase64String(bytes));
        return true;
    }

    public static float[] GetFloatArray(string key)
    {
        byte[] bytes = Convert.FromBase64String(PlayerPrefs.GetString(key));
        float[] floatArray = new float[bytes.Length / 4];
        Buffer.BlockCopy(bytes, 0, floatArray, 0, bytes.Length);
        return floatArray;
    }
}
