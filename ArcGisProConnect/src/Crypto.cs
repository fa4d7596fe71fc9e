using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ArcGis_Pro_Connect
{
    #region ICrypto Members

    /// <summary>
    /// Provides an implementation of <see cref="ICrypto"/> using managed classes.
    /// </summary>
    public class Crypto : ICrypto
    {
        #region Attributes
        /// <summary>
        /// The key and IV are derived from this and Salt, so changing either makes all previously
        /// encrypted strings undecryptable.
        /// </summary>
        internal const string Password = "PASSWORD_PLACEHOLDER";

        internal readonly byte[] Salt = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

        #endregion

        #region Encrypt decrypt

        /// <summary>
        /// Encrypts the specified string.
        /// </summary>
        /// <param name="clearText">The string to encrypt.</param>
        /// <returns>Encrypted string.</returns>
        public string Encrypt(string clearText)
        {
            // Encrypt with clear text and a password-based key, then Base64-encode.
            byte[] clearData = Encoding.Unicode.GetBytes(clearText);
            // The first 32 derived bytes become the key and the next 16 the IV. Decrypt must
            // request the same sizes in the same order. Text is UTF-16 (Encoding.Unicode), and
            // Decrypt must use the same encoding.
            var pdb = new PasswordDeriveBytes(Password, Salt);
            string cipherText = Convert.ToBase64String(
                Encrypt(clearData, pdb.GetBytes(32) /* use 256-bit key */, pdb.GetBytes(16 /* use 128-bit IV */)));
            return cipherText;
        }

        /// <summary>
        /// Encrypts the specified data.
        /// </summary>
        /// <param name="clearData">The bytes to encrypt.</param>
        /// <param name="key">The encryption key.</param>
        /// <param name="iv">The encryption initialization vector.</param>
        /// <returns>Encrypted bytes.</returns>
        public byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv)
        {
            var ms = new MemoryStream();
            // Default Rijndael settings are a 128-bit block, CBC and PKCS7 padding. Output is a
            // multiple of 16 bytes: "abc" is 6 UTF-16 bytes, padded to 16.
            Rijndael alg = Rijndael.Create();
            alg.Key = key;
            alg.IV = iv;
            var cs = new CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(clearData, 0, clearData.Length);
            // Close flushes the final padded block; reading the stream before this would drop it.
            cs.Close();
            byte[] encryptedData = ms.ToArray();
            return encryptedData;
        }

        /// <summary>
        /// Decrypts an encrypted string.
        /// </summary>
        /// <param name="cipherText">The string to decrypt.</param>
        /// <returns>Decrypted string.</returns>
        public string Decrypt(string cipherText)
        {
            // Base64-decode, then decrypt with a password-based key
            byte[] cipherData = Convert.FromBase64String(cipherText);
            var pdb = new PasswordDeriveBytes(Password, Salt);
            // FromBase64String throws FormatException on input that is not Base64.
            return Encoding.Unicode.GetString(
                Decrypt(cipherData, pdb.GetBytes(32) /* use 256-bit key */, pdb.GetBytes(16) /* use 128-bit IV */));
        }

        /// <summary>
        /// Decrypts the specified data.
        /// </summary>
        /// <param name="cipherData">The bytes to decrypt.</param>
        /// <param name="key">The encryption key.</param>
        /// <param name="iv">The encryption initialization vector.</param>
        /// <returns>Decrypted bytes.</returns>
        public byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv)
        {
            var ms = new MemoryStream();
            Rijndael alg = Rijndael.Create();
            alg.Key = key;
            alg.IV = iv;
            var cs = new CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(cipherData, 0, cipherData.Length);
            // Close processes the final block and strips padding. A wrong key or corrupted data
            // throws CryptographicException here.
            cs.Close();
            byte[] clearData = ms.ToArray();
            return clearData;
        }

        #endregion

        #region computeHash

        /// <summary>
        /// Computes a message hash.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="key">The private key.</param>
        /// <returns>The message hash.</returns>
        public byte[] ComputeHash(string message, string key)
        {
            var encoding = new UTF8Encoding();
            // Key and message are UTF-8 encoded; the HMAC-MD5 result is always 16 bytes.
            var md5 = new HMACMD5(encoding.GetBytes(key));
            byte[] hash = md5.ComputeHash(encoding.GetBytes(message));
            return hash;
        }

        #endregion

        #endregion
    }
}
