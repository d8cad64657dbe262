/*
 * Turns a string into base64 AES ciphertext and back. Both the AES key and the IV come from the
 * passphrase through Rfc2898DeriveBytes, using the same fixed salt in both methods, so one
 * passphrase gives the same key and IV each time and Decrypt reverses Encrypt. Both methods treat
 * the text as UTF-16 (Encoding.Unicode).
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class EncryptionHelper {

    public static string Encrypt(string clearText, string key) {

        byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
        using( Aes encryptor = Aes.Create() ) {
            var pdb = new Rfc2898DeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            // Each GetBytes call continues one derived byte stream: the first 32 bytes become a
            // 256-bit key and the next 16 the IV, so Decrypt must ask for them in the same order.
            encryptor.Key = pdb.GetBytes(32);
            encryptor.IV = pdb.GetBytes(16);
            using( MemoryStream ms = new MemoryStream() ) {
                using( CryptoStream cs = new CryptoStream(ms, encryptor.CreateEncryptor(), CryptoStreamMode.Write) ) {
                    cs.Write(clearBytes, 0, clearBytes.Length);
                    // Closing the CryptoStream flushes the final padded block into ms; calling
                    // ToArray before this would miss that block.
                    cs.Close();
                }
                clearText = Convert.ToBase64String(ms.ToArray());
            }
        }

        return clearText;
    }

    public static string Decrypt(string cipherText, string key) {

        // Spaces are turned back into '+', which is a base64 character, before decoding; input
        // that is not valid base64 makes FromBase64String throw.
        cipherText = cipherText.Replace(" ", "+");
        byte[] cipherBytes = Convert.FromBase64String(cipherText);
        using( Aes encryptor = Aes.Create() ) {
            var pdb = new Rfc2898DeriveBytes(key, new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });
            encryptor.Key = pdb.GetBytes(32);
            encryptor.IV = pdb.GetBytes(16);
            using( MemoryStream ms = new MemoryStream() ) {
                using( CryptoStream cs = new CryptoStream(ms, encryptor.CreateDecryptor(), CryptoStreamMode.Write) ) {
                    cs.Write(cipherBytes, 0, cipherBytes.Length);
                    cs.Close();
                }
                cipherText = Encoding.Unicode.GetString(ms.ToArray());
            }
        }

        return cipherText;
    }
}
