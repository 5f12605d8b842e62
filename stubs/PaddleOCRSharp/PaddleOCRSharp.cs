// Stand-in for PaddleOCRSharp (not served): the OCR engine is not rebuilt; it loads no model
// and DetectText reads no text (an empty list of text blocks).
using System;
using System.Collections.Generic;

namespace PaddleOCRSharp
{
    public class OCRModelConfig
    {
    }

    public class OCRParameter
    {
        public bool det_db_score_mode { get; set; }
    }

    public class PaddleOCREngine : IDisposable
    {
        public PaddleOCREngine(OCRModelConfig config, OCRParameter parameter)
        {
        }

        public OCRResult DetectText(byte[] imageBytes)
        {
            return new OCRResult();
        }

        public void Dispose()
        {
        }
    }

    public class OCRResult
    {
        public List<TextBlock> TextBlocks { get; } = new List<TextBlock>();
    }

    public class TextBlock
    {
        public string Text { get; }
        public float Score { get; }
    }
}
