/*
 * Runs PaddleOCR text detection on encoded image bytes through one PaddleOCREngine held by each
 * instance. The constructor builds the engine with a null model config and DB score mode on; it
 * logs any failure and leaves the engine null. GetRec returns the detection result, or null when
 * detection throws. In that case it disposes and rebuilds the engine, so the next call uses a
 * fresh one.
 */
using OpenCvSharp;
using PaddleOCRSharp;
using System;
using System.Runtime.InteropServices;

namespace DPSecureApp.Pages.VideoAnalytics
{
    class PpOcr
    {
        private PaddleOCREngine engine;

        [DllImport("paddlex_ocr.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern bool LoadModel(ref IntPtr pdet, ref IntPtr pcls, ref IntPtr prec);

        [DllImport("paddlex_ocr.dll", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void Rec(IntPtr pdet, IntPtr pcls, IntPtr prec, IntPtr input, int height, int width, out string result);

        IntPtr pdet = System.IntPtr.Zero, pcls = System.IntPtr.Zero, prec = System.IntPtr.Zero;

        public PaddleOCRSharp.OCRResult GetRec(Byte[] bytes)
        {

            PaddleOCRSharp.OCRResult result = null;
            try
            {

                // If construction failed, engine is null and this throws, so the catch below
                // builds the engine for the next call.
                result = engine.DetectText(bytes);
            }
            catch
            {
                if (engine != null)
                {
                    engine.Dispose();
                }
                OCRModelConfig OCRModelConfig = null;
                var OCRParameter = new OCRParameter();
                OCRParameter.det_db_score_mode = true;
                engine = new PaddleOCREngine(OCRModelConfig, OCRParameter);
            }
            return result;
        }

        public PpOcr()
        {
            try
            {
                OCRModelConfig OCRModelConfig = null;
                var OCRParameter = new OCRParameter();
                OCRParameter.det_db_score_mode = true;
                engine = new PaddleOCREngine(OCRModelConfig, OCRParameter);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }
    }
}
