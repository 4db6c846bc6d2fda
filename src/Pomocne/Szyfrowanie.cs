/*
 * Encrypts and decrypts text with RijndaelManaged. Szyfruj turns UTF-8 text into encrypted bytes
 * and returns them as Base64, and Deszyfruj reverses that. The v2 pair repeats the same steps with
 * key and IV arrays of the same size built the same way, so text from either encrypt method
 * decrypts with either decrypt method. Every failure becomes an empty string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Pomocne
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class Szyfrowanie
    {
        public static string Szyfruj(string tekst)
        {
            try
            {
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                byte[] inputBytes = new UTF8Encoding().GetBytes(tekst);
                // RijndaelManaged defaults to 128-bit blocks, CBC mode and PKCS7 padding. A
                // 32-byte key selects a 256-bit key size. The ciphertext is the UTF-8 length
                // rounded up to the next multiple of 16: 5 bytes become 16 (24 Base64 characters),
                // and 16 bytes become 32 (44 characters).
                RijndaelManaged rijndael = new RijndaelManaged();
                MemoryStream ms = new MemoryStream();
                ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
                CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                cs.Write(inputBytes, 0, inputBytes.Length);
                // FlushFinalBlock writes the padded final block. Without it, the stream would be
                // missing the last block and decryption would fail.
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                // An empty input still encrypts to one block of padding, so an empty string here
                // means failure, such as a null argument.
                return "";
            }
        }
        
        public static string Deszyfruj(string tekst)
        {
            try
            {
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                byte[] inputBytes = Convert.FromBase64String(tekst);
                RijndaelManaged rijndael = new RijndaelManaged();
                ICryptoTransform decrypter = rijndael.CreateDecryptor(key, iv);
                CryptoStream cs = new CryptoStream(new MemoryStream(inputBytes), decrypter, CryptoStreamMode.Read);
                // The plaintext is always shorter than the ciphertext, so a buffer of the
                // ciphertext's length is big enough. Its unused tail stays zero, and the Replace
                // below strips those zeros, along with any NUL characters that were in the
                // original text.
                byte[] temp = new byte[inputBytes.Length];
                cs.Read(temp, 0, temp.Length);
                return new UTF8Encoding().GetString(temp).Replace("\0", "");
            }
            catch
            {
                // Bad Base64 (FormatException) and a wrong key or broken padding
                // (CryptographicException) both end up here as an empty string.
                return "";
            }
        }
        /// <summary>
        /// Repeats Szyfruj step for step, so the same input gives the same Base64 output.
        /// </summary>
        public static string Szyfrujv2(string tekst)
        {
            try
            {
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                byte[] inputBytes = new UTF8Encoding().GetBytes(tekst);
                RijndaelManaged rijndael = new RijndaelManaged();
                MemoryStream ms = new MemoryStream();
                ICryptoTransform encryptor = rijndael.CreateEncryptor(key, iv);
                CryptoStream cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                return Convert.ToBase64String(ms.ToArray());
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Repeats Deszyfruj step for step, with the same buffer sizing, NUL stripping and empty
        /// result on failure.
        /// </summary>
        public static string Deszyfrujv2(string tekst)
        {
            try
            {
                byte[] key = new byte[32];
                byte[] iv = new byte[16];
                byte[] inputBytes = Convert.FromBase64String(tekst);
                RijndaelManaged rijndael = new RijndaelManaged();
                ICryptoTransform decrypter = rijndael.CreateDecryptor(key, iv);
                CryptoStream cs = new CryptoStream(new MemoryStream(inputBytes), decrypter, CryptoStreamMode.Read);
                byte[] temp = new byte[inputBytes.Length];
                cs.Read(temp, 0, temp.Length);
                return new UTF8Encoding().GetString(temp).Replace("\0", "");
            }
            catch
            {
                return "";
            }
        }
    }

}
