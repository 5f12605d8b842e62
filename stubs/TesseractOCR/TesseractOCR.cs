// Stand-in for TesseractOCR (not served): the OCR engine is not rebuilt; it loads no language
// data and every page it processes has empty text and zero confidence.
using System;
using TesseractOCR.Enums;

namespace TesseractOCR.Enums
{
    public enum Language
    {
        English
    }

    public enum EngineMode
    {
        LstmOnly
    }

    public enum PageSegMode
    {
        SingleLine
    }
}

namespace TesseractOCR.Pix
{
    public class Image : IDisposable
    {
        public static Image LoadFromMemory(byte[] bytes)
        {
            return new Image();
        }

        public void Dispose()
        {
        }
    }
}

namespace TesseractOCR
{
    public class Engine : IDisposable
    {
        public Engine(string dataPath, Language language, EngineMode engineMode)
        {
        }

        public Page Process(Pix.Image image, PageSegMode pageSegMode)
        {
            return new Page();
        }

        public void Dispose()
        {
        }
    }

    public class Page : IDisposable
    {
        public float MeanConfidence => 0;
        public string Text => string.Empty;

        public void Dispose()
        {
        }
    }
}
