/*
 * Obscures ints and strings stored in PlayerPrefs by scrambling both keys and values with one
 * fixed seed. Ints go through a reversible XOR-and-rotate scheme. Strings are XORed per character,
 * which makes the string Mask and Unmask the same operation. The Get methods mask the key and
 * default, read and unmask the value, and write the default back whenever the result equals it.
 */
using UnityEngine;

public class DataMaskManager
{
    static int CHAR_BIT = 8;

    static uint MASK_SEED = 1234;

    /// <summary>
    /// 32-bit rotate, since 4 * CHAR_BIT is the width of uint; called here only with 3 and 7.
    /// </summary>
    private static uint ror(uint x, int moves)
    {
        return (x >> moves) | (x << (4 * CHAR_BIT - moves));
    }

    private static uint rol(uint x, int moves)
    {
        return (x << moves) | (x >> (4 * CHAR_BIT - moves));
    }

    private static uint encrypt(int x, uint mask)
    {
        return rol(ror((uint)x ^ mask, 3) ^ mask, 7);
    }

    private static uint decrypt(int x, uint mask)
    {
        // Undoes encrypt in reverse order: rotate right 7, XOR, rotate left 3, XOR.
        return rol(ror((uint)x, 7) ^ mask, 3) ^ mask;
    }

    public static int Mask(int f)
    {
        return (int)(encrypt(f, MASK_SEED));
    }

    public static int Unmask(int f)
    {
        return (int)(decrypt(f, MASK_SEED));
    }

    public static string Mask(string f)
    {
        string ret = "";

        for (int d = 0; d < f.Length; d++)
        {
            uint b = f[d] ^ MASK_SEED;
            ret += ((char)b).ToString();
        }

        return ret;
    }

    public static string Unmask(string f)
    {
        string ret = "";

        for (int d = 0; d < f.Length; d++)
        {
            uint b = f[d] ^ MASK_SEED;
            ret += ((char)b).ToString();
        }

        return ret;
    }

    public static void SetEncryptedInt(string key, int def)
    {
        PlayerPrefs.SetInt(Mask(key), Mask(def));
    }

    public static int GetDecryptedInt(string key, int def)
    {
        int result = Unmask(PlayerPrefs.GetInt(Mask(key), Mask(def)));
        if (result == def) {
            SetEncryptedInt(key, def);
        }
        return result;
    }

    public static void SetEncryptedString(string key, string def)
    {
        PlayerPrefs.SetString(Mask(key), Mask(def));
    }

    public static string GetDecryptedString(string key, string def)
    {
        string result = Unmask(PlayerPrefs.GetString(Mask(key), Mask(def)));
        if (result == def) {
            SetEncryptedString(key, def);
        }
        return result;
    }
}
