/*
 * Decrypts an offline language pack from one file into another, streaming the ciphertext through a
 * CryptoStream so the whole file is never held in memory.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace YiTranslateFileEncryptor
{
    /// <summary>
    /// 离线语言包解密：AES-CBC（PKCS7），密钥为密钥串 UTF-8 的 SHA-256，文件前 16 字节是 IV，其后为密文
    /// </summary>
    public class FileEncryptor
    {
        public void DecryptFile(string key, FileInfo input, FileInfo output)
        {
            using (Aes aes = Aes.Create())
            using (FileStream inStream = input.OpenRead())
            using (FileStream outStream = output.Create())
            {
                byte[] iv = new byte[16];
                // ReadExactly throws if the input is shorter than 16 bytes; afterwards the stream
                // sits at the first ciphertext byte, which is where the CryptoStream starts
                // reading.
                inStream.ReadExactly(iv);
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                aes.IV = iv;
                using (CryptoStream cryptoStream = new CryptoStream(inStream, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    cryptoStream.CopyTo(outStream);
                }
            }
        }
    }
}
