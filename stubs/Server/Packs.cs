// A stand-in for the vendor's offline language packs: a zip of placeholder model files, encrypted in the
// format FileEncryptor.DecryptFile reads (AES-CBC, PKCS7, key = SHA-256 of the key string, IV first).
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace StandIn;

static class Packs
{
    // The files the offline recognizer stand-in checks for.
    static readonly string[] Files = ["silero_vad.onnx", "model.onnx", "encoder.onnx", "decoder.onnx", "joiner.onnx", "tokens.txt"];

    public static byte[] Build(string name, string key)
    {
        var zip = new MemoryStream();
        using (var archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            foreach (string file in Files)
                using (var w = new StreamWriter(archive.CreateEntry(file).Open())) w.Write($"stand-in {file} of {name}");
        using var aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
        return [.. aes.IV, .. aes.EncryptCbc(zip.ToArray(), aes.IV)];
    }
}
