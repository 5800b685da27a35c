/*
 * Wraps a stream's contents into an AES blob and unwraps it again, and reads whole files into byte
 * arrays. EncodeByAES writes a fresh random 32-byte key and 16-byte IV ahead of the ciphertext.
 * Both DecodeByAES overloads read that same 48-byte header back and pass the rest to
 * AES.DecryptBytesToBytes.
 */
using System.IO;
using TelnoVio;
using TelnoVio.Cryptography;

namespace TelnoVio
{
    public class AESTools
    {
        public const string EXT_XSD_FILES = "*.xsd";
        public const string EXT_XML_FILES = "*.xml";
        public const string EXT_XLS_FILES = "*.xls";
        public const string EXT_XLSX_FILES = "*.xlsx";
        public const string EXT_BYTES = ".bytes";
        public const string EXT_C_SHARP = ".cs";
        public const string EXT_XML = ".xml";

	    public AESTools()
	    {
	    }

        #region memory
        /// <summary>
        /// 加密数据
        /// </summary>
        /// <param name="iOutput">输出流</param>
        /// <param name="iSource">掂源流</param>
        public static void EncodeByAES(Stream iOutput, Stream iSource)
        {
            // A 32-byte key selects AES-256, and the 16-byte IV matches the AES block size; both
            // are filled with random bytes.
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            byte[] sourceBytes = new byte[iSource.Length];
            AES.GenerateKey(key);
            AES.GenerateKey(iv);
            // The source is read from its current position in a single call, sized by its full
            // Length.
            iSource.Read(sourceBytes, 0, (int)iSource.Length);
            sourceBytes = AES.EncryptBytesToBytes(sourceBytes, key, iv);
            // Disposing the BinaryWriter also closes iOutput, so callers cannot write to that
            // stream afterwards.
            using (BinaryWriter binWriter = new BinaryWriter(iOutput))
            {
                binWriter.Write(key);
                binWriter.Write(iv);
                binWriter.Write(sourceBytes);
            }
        }
        /// <summary>
        /// 对文件流解密
        /// </summary>
        public static byte[] DecodeByAES(Stream iSource)
        {
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            // The layout is key, then IV, then ciphertext: an 80-byte stream yields 32 bytes of
            // ciphertext. Anything under 48 bytes makes the array size negative and throws.
            byte[] data = new byte[iSource.Length - 48];
            iSource.Read(key, 0, key.Length);
            iSource.Read(iv, 0, iv.Length);
            iSource.Read(data, 0, data.Length);
            return AES.DecryptBytesToBytes(data, key, iv);
        }

        /// <summary>
        /// 对数据解密
        /// </summary>
        public static byte[] DecodeByAES(byte[] iSource)
        {
            byte[] key = new byte[32];
            byte[] iv = new byte[16];
            byte[] data = new byte[iSource.Length - 48];
            int offset = 0;

            // Uses the same layout as the stream overload, copied byte by byte: indices 0 to 31
            // are the key, 32 to 47 the IV, and 48 onward the ciphertext.
            for (int i=0; i < key.Length; ++i)
            {
                key[i] = iSource[i];
            }
            offset += key.Length;

            for(int i = 0; i < iv.Length; ++i)
            {
                iv[i] = iSource[i + offset];
            }
            offset += iv.Length;

            for (int i = 0; i < data.Length; ++i)
            {
                data[i] = iSource[i + offset];
            }
            return AES.DecryptBytesToBytes(data, key, iv);
        }
        #endregion

        #region file
	    public static byte[] LoadFileIntoBytes(string iFile)
        {
            byte[] result = null;
            // FileMode.Open throws if the file does not exist; the file is closed before its bytes
            // are returned.
            using (FileStream rd = new FileStream(iFile, FileMode.Open))
            {
                result = new byte[rd.Length];
                rd.Read(result, 0, (int)rd.Length);
            }
            return result;
        }

	    public static byte[][] LoadFilesIntoBytes(string[] iFiles)
        {
            // Results keep the order of iFiles. An exception on any file ends the loop, and no
            // partial result is returned.
            byte[][] results = new byte[iFiles.Length][];
            for (int i = 0; i < iFiles.Length; ++i)
            {
                using (FileStream rd = new FileStream(iFiles[i], FileMode.Open))
                {
                    byte[] buff = new byte[rd.Length];
                    rd.Read(buff, 0, (int)rd.Length);
                    results[i] = buff;
                }
            }
            return results;
        }
        #endregion
    }
}
