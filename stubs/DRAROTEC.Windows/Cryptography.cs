// Stand-in for the shared DRAROTEC.* libraries (not to be had here): the XOR coding that the login
// file keeps the password in.
namespace DRAROTEC.Cryptography
{
    public static class CryptoUtility
    {
        /// <summary>
        /// The text XORed with the key repeated over it; applied twice it gives the text back.
        /// </summary>
        public static string XorEncDec(string text, string key)
        {
            if (key.Length == 0)
                return text;

            char[] result = new char[text.Length];
            for (int i = 0; i < text.Length; i++)
                result[i] = (char)(text[i] ^ key[i % key.Length]);
            return new string(result);
        }
    }
}
