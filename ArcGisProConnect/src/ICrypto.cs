/*
 * Declares string encryption and decryption, byte-array variants that take an explicit key and IV,
 * and a keyed message hash.
 */
namespace ArcGis_Pro_Connect
{
    public interface ICrypto
    {
        string Encrypt(string clearText);

        byte[] Encrypt(byte[] clearData, byte[] key, byte[] iv);

        string Decrypt(string cipherText);

        byte[] Decrypt(byte[] cipherData, byte[] key, byte[] iv);

        byte[] ComputeHash(string message, string key);
    }
}
