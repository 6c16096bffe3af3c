/*
 * Encrypts and decrypts with Triple DES, using the 16 byte MD5 hash of a key string as the cipher
 * key. The string methods turn UTF-8 text into Base64 and back, and EncryptBytes works on raw
 * bytes. Every method catches its own failures and returns an empty string or null instead.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace FennoRix.Security
{
    public class SecurityMethods
    {
        byte[] _key = Encoding.UTF8.GetBytes("ENCRYPTION_KEY_PLACEHOLDER");        
        public string EncryptString(string PlainText, string Key)
        {
            try
            {
                byte[] results;
                UTF8Encoding UTF8 = new UTF8Encoding();
                MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
                // MD5 gives 16 bytes for any key string, a length the Triple DES key setter
                // accepts, so key strings of any length work.
                byte[] Key3DES = HashProvider.ComputeHash(UTF8.GetBytes(Key));
                TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();
                TDESAlgorithm.Key = Key3DES;
                // ECB uses no IV, so DecryptString needs only the same key string to reverse
                // EncryptString.
                TDESAlgorithm.Mode = CipherMode.ECB;
                // PKCS7 pads to 8 byte blocks: 5 bytes of text become 8 bytes of cipher, and 8
                // bytes become 16.
                TDESAlgorithm.Padding = PaddingMode.PKCS7;

                byte[] DataToEncrypt = UTF8.GetBytes(PlainText);
                try
                {
                    ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                    results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);                    
                }
                finally
                {
                    // Runs even when the transform throws, before the outer catch returns the
                    // empty string.
                    TDESAlgorithm.Clear();
                    HashProvider.Clear();
                }
                // Base64 turns every 3 bytes into 4 characters, so 16 cipher bytes give 24
                // characters.
                return Convert.ToBase64String(results);
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Same steps as EncryptString, but on raw bytes; a null input throws on Length and comes
        /// back as null.
        /// </summary>
        public byte[] EncryptBytes(byte[] DataToEncrypt, string Key)
        {
            try
            {
                byte[] results;
                UTF8Encoding UTF8 = new UTF8Encoding();
                MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
                byte[] Key3DES = HashProvider.ComputeHash(UTF8.GetBytes(Key));
                TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();
                TDESAlgorithm.Key = Key3DES;
                TDESAlgorithm.Mode = CipherMode.ECB;
                TDESAlgorithm.Padding = PaddingMode.PKCS7;

                try
                {
                    ICryptoTransform Encryptor = TDESAlgorithm.CreateEncryptor();
                    results = Encryptor.TransformFinalBlock(DataToEncrypt, 0, DataToEncrypt.Length);
                }
                finally
                {
                    TDESAlgorithm.Clear();
                    HashProvider.Clear();
                }
                return results;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// An invalid Base64 string, or a wrong key that fails the padding check, prints the
        /// message to the console and returns an empty string.
        /// </summary>
        public string DecryptString(string CipherText, string Key)
        {
            try
            {
                byte[] results;
                UTF8Encoding UTF8 = new UTF8Encoding();
                MD5CryptoServiceProvider HashProvider = new MD5CryptoServiceProvider();
                byte[] Key3DES = HashProvider.ComputeHash(UTF8.GetBytes(Key));
                TripleDESCryptoServiceProvider TDESAlgorithm = new TripleDESCryptoServiceProvider();
                TDESAlgorithm.Key = Key3DES;
                TDESAlgorithm.Mode = CipherMode.ECB;
                TDESAlgorithm.Padding = PaddingMode.PKCS7;

                byte[] DataToDecrypt = Convert.FromBase64String(CipherText);
                try
                {
                    ICryptoTransform Decryptor = TDESAlgorithm.CreateDecryptor();
                    results = Decryptor.TransformFinalBlock(DataToDecrypt, 0, DataToDecrypt.Length);
                }
                finally
                {
                    TDESAlgorithm.Clear();
                    HashProvider.Clear();
                }
                return UTF8.GetString(results);
            }
            catch (Exception exceptionObject)
            {
                Console.WriteLine(exceptionObject.Message);
                return "";
            }
        }
    }
}
