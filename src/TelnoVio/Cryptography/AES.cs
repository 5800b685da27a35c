/*
 * Wraps .NET's Aes in static helpers that fill key or IV buffers with random bytes and encrypt or
 * decrypt whole byte arrays or strings in one call. Each encrypt or decrypt helper builds a fresh
 * Aes instance from the given key and IV. It keeps the default CBC mode and PKCS7 padding and runs
 * the data through a CryptoStream over a MemoryStream. Decryption needs the same key and IV that
 * were used to encrypt.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace TelnoVio.Cryptography
{
    public class AES
    {
	    public AES()
	    {
	    }

	    /// <param name="iKey"></param>
	    public static void GenerateKey(byte[] iKey)
	    {
		    // The length of the caller's buffer decides how many random bytes are produced, so one
		    // routine serves any key or IV size.
		    RandomNumberGenerator random = RandomNumberGenerator.Create();
		    random.GetBytes(iKey);
	    }

	    /// <param name="iIV"></param>
	    public static void GenerateIV(byte[] iIV)
	    {
		    RandomNumberGenerator random = RandomNumberGenerator.Create();
		    random.GetBytes(iIV);
	    }

        public static byte[] EncryptBytesToBytes(byte[] iPlainText, byte[] iKey, byte[] iIV)
        {
            // Empty input is rejected with the same exception as null, so an empty plaintext
            // cannot be encrypted.
            if (iPlainText == null || iPlainText.Length <= 0)
            {
                throw new System.ArgumentNullException("plainText");
            }
            if (iKey == null || iKey.Length <= 0)
            {
                throw new System.ArgumentNullException("Key");
            }
            if (iIV == null || iIV.Length <= 0)
            {
                throw new System.ArgumentNullException("IV");
            }

            byte[] encrypted;
            
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using Aes aesAlg = Aes.Create();
                // The key length picks the AES variant; 16, 24 or 32 bytes are accepted. The IV
                // must be 16 bytes, or the setter throws.
                aesAlg.Key = iKey;
                aesAlg.IV = iIV;

                using ICryptoTransform encryptor = aesAlg.CreateEncryptor();

                // Disposing the CryptoStream flushes the final padded block, so ToArray must run
                // after this block closes. For example, 20 bytes of plaintext come out as 32 bytes
                // of ciphertext.
                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    csEncrypt.Write(iPlainText, 0, iPlainText.Length);
                }
                encrypted = msEncrypt.ToArray();
            }
            
            return encrypted;
        }

	    public static byte[] EncryptStringToBytes(string iPlainText, byte[] iKey, byte[] iIV)
        {
            if (iPlainText == null || iPlainText.Length <= 0)
            {
                throw new System.ArgumentNullException("plainText");
            }
            if (iKey == null || iKey.Length <= 0)
            {
                throw new System.ArgumentNullException("Key");
            }
            if (iIV == null || iIV.Length <= 0)
            {
                throw new System.ArgumentNullException("IV");
            }

            byte[] encrypted;

            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using Aes aesAlg = Aes.Create();
                aesAlg.Key = iKey;
                aesAlg.IV = iIV;

                using ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

                using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                {
                    // The text is written in the StreamWriter's default UTF-8 encoding. Closing
                    // the writer also closes the CryptoStream and flushes its final block before
                    // ToArray reads the result.
                    using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(iPlainText);
                    }
                    encrypted = msEncrypt.ToArray();
                }
            }

            return encrypted;
        }

	    public static byte[] DecryptBytesToBytes(byte[] iCipherText, byte[] iKey, byte[] iIV)
        {
            if (iCipherText == null || iCipherText.Length <= 0)
            {
                throw new System.ArgumentNullException("iCipherText");
            }
            if (iKey == null || iKey.Length <= 0)
            {
                throw new System.ArgumentNullException("iKey");
            }
            if (iIV == null || iIV.Length <= 0)
            {
                throw new System.ArgumentNullException("iIV");
            }

            byte[] buff;

            using (MemoryStream msDecrypt = new MemoryStream(iCipherText))
            {
                using Aes aesAlg = Aes.Create();
                aesAlg.Key = iKey;
                aesAlg.IV = iIV;

                using ICryptoTransform decryptor = aesAlg.CreateDecryptor();
               
                // The ciphertext length is an upper bound on the plaintext length, so the buffer
                // is sized to it and filled by repeated reads until the stream ends. A 32-byte
                // ciphertext holding 20 plaintext bytes stops at read = 20.
                buff = new byte[msDecrypt.Length];
                int read = 0, n;
                // A wrong key or IV usually surfaces here as a CryptographicException from the
                // padding check while reading.
                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    while (read < buff.Length && (n = csDecrypt.Read(buff, read, buff.Length - read)) > 0) read += n;
                }
                // The plaintext is shorter than the ciphertext by its padding: return only what was read.
                System.Array.Resize(ref buff, read);
            }

            return buff;
        }

	    public static string DecryptBytesToString(byte[] iCipherText, byte[] iKey, byte[] iIV)
        {
            if (iCipherText == null || iCipherText.Length <= 0)
            {
                throw new System.ArgumentNullException("iCipherText");
            }
            if (iKey == null || iKey.Length <= 0)
            {
                throw new System.ArgumentNullException("iKey");
            }
            if (iIV == null || iIV.Length <= 0)
            {
                throw new System.ArgumentNullException("iIV");
            }

            string plaintext = null;

            using (MemoryStream msDecrypt = new MemoryStream(iCipherText))
            {
                using Aes aesAlg = Aes.Create();
                aesAlg.Key = iKey;
                aesAlg.IV = iIV;

                using ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                {
                    // StreamReader decodes the plaintext by detecting a byte-order mark and
                    // otherwise assuming UTF-8, which matches what EncryptStringToBytes writes.
                    using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                    {
                        plaintext = srDecrypt.ReadToEnd();
                    }
                }
            }

            return plaintext;
        }
    }
}
