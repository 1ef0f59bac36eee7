// A replacement for the PaddleOCRSharp library: the engine API YiTranslate uses, handing the OCR work to RapidOcrNet.
using System.IO;
using System.Linq;
using RapidOcrNet;
using SkiaSharp;

namespace PaddleOCRSharp
{
    public class OCRModelConfig
    {
        /// <summary>Folders holding one .onnx model each, and the dictionary file.</summary>
        public string det_infer { get; set; }
        public string rec_infer { get; set; }
        public string cls_infer { get; set; }
        public string keys { get; set; }
    }

    /// <summary>No parameter is read: RapidOcrNet's defaults apply.</summary>
    public class OCRParameter { }

    public class OCRResult
    {
        public string Text { get; set; }
    }

    public abstract class EngineBase
    {
        /// <summary>Where the native PaddleOCR DLLs were looked for; unused, the ONNX runtime comes with RapidOcrNet.</summary>
        public static string PaddleOCRdllPath { get; set; }
    }

    public class PaddleOCREngine : EngineBase
    {
        private readonly RapidOcr ocr = new RapidOcr();

        public PaddleOCREngine(OCRModelConfig config, OCRParameter parameter)
        {
            ocr.InitModels(Model(config.det_infer), Model(config.cls_infer), Model(config.rec_infer), config.keys, 0);
        }

        private static string Model(string folder) =>
            Directory.GetFiles(folder, "*.onnx").FirstOrDefault() ?? throw new FileNotFoundException("No .onnx model in " + folder);

        /// <summary>Reads the text of an encoded image (PNG, JPEG, ...).</summary>
        public OCRResult DetectText(byte[] imageBytes)
        {
            using (var bitmap = SKBitmap.Decode(imageBytes))
            {
                return new OCRResult { Text = ocr.Detect(bitmap, RapidOcrOptions.Default).StrRes.TrimEnd() };
            }
        }
    }
}
