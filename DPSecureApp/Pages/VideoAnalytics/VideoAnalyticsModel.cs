/*
 * Runs the detection models for video analytics: a TensorFlow saved model for faces, a Darknet
 * YOLO network through OpenCV DNN for license plates, and PaddleOCR with a Tesseract fallback to
 * read plate text. A caller sets videoPath and loads the needed models first. GetRawFrame samples
 * frames at a fixed rate, and PredictFace or PredictPlate run on each sample; Predict rescans
 * every frame and runs face inference only near chosen positions. PredictPlate fills the instance
 * boxes list that GetOCRResult indexes into, so OCR must follow the plate prediction for the same
 * frame. The classes at the end carry frame data, progress and per-detection results with value
 * equality.
 */
using FirstFloor.ModernUI.Windows.Controls;
using LibVLCSharp.Shared;
using LibVLCSharp.WPF;
using Microsoft.WindowsAPICodePack.Dialogs;
using Newtonsoft.Json;
using NumSharp;
using OpenCvSharp;
using OpenCvSharp.Dnn;
using OpenCvSharp.Extensions;
using OpenCvSharp.Flann;
using OpenCvSharp.Internal;
using PaddleOCRSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tensorflow;
using static Tensorflow.Binding;

using System.Text.RegularExpressions;
namespace DPSecureApp.Pages.VideoAnalytics
{
    /// <summary>
    /// One label map entry; the property names match the keys that PbtxtParser turns into JSON
    /// fields.
    /// </summary>
    public class PbtxtItem
    {
        public string name { get; set; }
        public int id { get; set; }
        public string display_name { get; set; }
    }

    /// <summary>
    /// Root of the JSON that PbtxtParser builds, whose single array is named items.
    /// </summary>
    public class PbtxtItems
    {
        public List<PbtxtItem> items { get; set; }
    }

    internal class Model
    {
        #region Properties & field declaration
        /// <summary>
        /// These relative paths resolve against the process working directory, unlike the YOLO path
        /// that LoadPlateModel builds from the assembly location.
        /// </summary>
        public static readonly string modelSrcPath = "Model";
        public static readonly string savedModel = "saved_model/face_detection";
        public static readonly string pbTxtFile = "annotations/face_detection/label_map.pbtxt";
        public static readonly float MIN_SCORE = 0.5f;
        public static readonly float MIN_SCORE_REDACT = 0.2f;
        /// <summary>
        /// Set once by LoadFaceModel and reused by PredictFace and Predict, so that load must come
        /// first.
        /// </summary>
        private Session sess = null;
        private PpOcr ocrModel = null;
        public string videoPath { get; set; }
        public PbtxtItems pbTxtItems;
        private const string Cfg = "yolo-car.cfg";
        private const string Weight = "yolo-car_finalv5.weights";
        /// <summary>
        /// Loaded once by LoadPlateModel; while it stays null, PredictPlate returns null.
        /// </summary>
        private Net dkNet;
        private List<int> classIds;
        private List<float> confidences;
        private List<float> probabilities;
        /// <summary>
        /// Reset by every PredictPlate call. It holds that frame's candidate boxes as center X,
        /// center Y, width and height in frame pixels, so GetOCRResult can look them up by the
        /// indices PredictPlate returned.
        /// </summary>
        private List<Rect2d> boxes;
        /// <summary>
        /// Used both as the YOLO objectness and class-probability cut-off and as the score
        /// threshold passed to NMSBoxes.
        /// </summary>
        private const float threshold = 0.5f;   //default 0.5
        private const float nmsThreshold = 0.3f; //default 0.3
        /// <summary>
        /// Shared cut-off for PaddleOCR block scores and Tesseract mean page confidence.
        /// </summary>
        private const float ocrConfidence = 0.3f;
        #endregion
        public Model()
        {
            // Switches TensorFlow.NET to graph mode before any session is loaded, since the face
            // methods work through graph operation lookups and Session.run.
            tf.compat.v1.disable_eager_execution();
        }

        #region Methods

        /// <summary>
        /// Load face capture model.
        /// </summary>
        public void LoadFaceModel()
        {
            // Repeated calls keep the existing session. A missing model directory throws
            // DirectoryNotFoundException to the caller.
            if (Directory.Exists(Path.Combine(modelSrcPath, savedModel)))
            {
                if (sess == null)
                    sess = Session.LoadFromSavedModel(Path.Combine(modelSrcPath, savedModel));
            }
            else
                throw new DirectoryNotFoundException();
        }

        /// <summary>
        /// Load license plate model.
        /// </summary>
        public void LoadPlateModel()
        {
            // Any failure here, including the FileNotFoundException for missing YOLO files, is
            // only written to the console. A network that failed to load shows up later as
            // PredictPlate returning null.
            try
            {
                #region Model Load
                /// Yolo
                var yoloModelPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\Model\\Yolo\\";
                // Built from the executable's folder, so this model is found regardless of the
                // working directory.
                string cfgPath = Path.Combine(yoloModelPath, Cfg);
                string weightPath = Path.Combine(yoloModelPath, Weight);
                if (File.Exists(cfgPath) && File.Exists(weightPath))
                {
                    if (dkNet == null)
                        dkNet = CvDnn.ReadNetFromDarknet(cfgPath, weightPath);
                    // Backend and target are set on every call, even when the network was already
                    // loaded.
                    dkNet.SetPreferableBackend(Backend.OPENCV);
                    dkNet.SetPreferableTarget(Target.CPU);
                }
                else
                    throw new FileNotFoundException();
                /// Ppocr
                if (ocrModel == null)
                    ocrModel = new PpOcr();
                #endregion

                #region for ColorComplement and license plate catalog, not in current use.
                // The label map is optional; without the file, pbTxtItems stays null.
                if (File.Exists(Path.Combine(modelSrcPath, pbTxtFile)))
                {
                    pbTxtItems = PbtxtParser.ParsePbtxtFile(Path.Combine(modelSrcPath, pbTxtFile));
                }
                #endregion
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// get video frames, sampled about 2.3 times per second
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RawPredictResult> GetRawFrame()
        {
            // Seeks to frame positions fps/2.3 apart, about 2.3 samples per second of video. For
            // example, at 30 fps the interval is about 13.04, so samples land at 0, 13.04, 26.09
            // and so on. These fractional positions are passed to PosFrames and reported as they
            // are.
            double fps = 30;
            double samplingInterval = 0;
            int cnt = 0;
            // The iterator is lazy, so the capture stays open until enumeration ends or the
            // enumerator is disposed.
            using (var capture = new VideoCapture(videoPath))
            {
                fps = capture.Get(VideoCaptureProperties.Fps);
                samplingInterval = fps / 2.3;   /// sampling period
                var frameCount = capture.Get(VideoCaptureProperties.FrameCount);

                while (true)
                {
                    RawPredictResult raw = null;
                    Mat frame = new Mat();
                    // Ends once the next sample position reaches the frame count the container
                    // reports.
                    if (samplingInterval * cnt < frameCount)
                    {
                        capture.Set(VideoCaptureProperties.PosFrames, samplingInterval * cnt);
                    }
                    else
                    {
                        frame.Dispose();
                        break;
                    }
                    // A failed read yields null instead of ending, so consumers must skip nulls.
                    // The counter still advances, so the next seek moves on.
                    if (!capture.Read(frame))
                    {
                        frame.Dispose();
                        cnt++;
                        yield return null;
                        continue;
                    }
                    // The consumer owns the returned clone and must dispose it; the read buffer is
                    // released here.
                    Mat copyFrame = frame.Clone();
                    raw = new RawPredictResult() { Frame = copyFrame, FramePos = samplingInterval * cnt, Fps = fps };
                    frame.Dispose();
                    cnt++;
                    yield return raw;
                }
            }
        }

        /// <summary>
        /// Runs the face model on one sampled frame. It returns a new result carrying the raw model
        /// outputs plus the same frame, position and fps. The input frame is not disposed, so
        /// ownership passes on with the result.
        /// </summary>
        public RawPredictResult PredictFace(RawPredictResult raw_frame)
        {
            Graph graph = null;
            Tensor imgTensor = null;
            Tensor[] outputTensorArr = null;
            Mat frame = raw_frame.Frame;
            double framePos = raw_frame.FramePos;
            double fps = raw_frame.Fps;

            try
            {
                // Lookup errors are logged here and passed on to the caller.
                graph = sess.graph.as_default();
                // Input and output tensors are looked up again on every call.
                imgTensor = graph.OperationByName("serving_default_input_tensor").outputs[0];
                outputTensorArr = GetTensorOutput(graph);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }

            Mat copyFrame = frame.Clone();
            // Reshaping to one channel lets GetArray return the pixel bytes in row order, which
            // are then viewed as a batch of one H×W×3 uint8 image. This expects a continuous 8-bit
            // three-channel frame, with channels left in OpenCV's BGR order.
            copyFrame.Reshape(1, 0).GetArray(out byte[] resizeframe);
            NDArray nd = np.frombuffer(resizeframe, np.uint8).reshape(1, frame.Height, frame.Width, 3);
            // RawResult follows GetTensorOutput's order: detection count, boxes, classes, scores.
            var y = new RawPredictResult() { RawResult = sess.run(outputTensorArr, new FeedItem(imgTensor, nd)), Frame = frame, FramePos = framePos, Fps = fps };

            copyFrame.Dispose();
            return y;
        }


        /// <summary>
        /// Reads every frame in order and runs face inference only when the position lies within
        /// fps frames (one second) after any detect position. For example, at 30 fps a position of
        /// 300 covers 300 to 330. Other frames are yielded with a null RawResult, so the consumer
        /// still sees the whole video in order.
        /// </summary>
        public IEnumerable<RawPredictResult> Predict(List<double> detectPostions)
        {
            double fps = 30;
            using (var capture = new VideoCapture(videoPath))
            {
                fps = capture.Get(VideoCaptureProperties.Fps);
                Graph graph = sess.graph.as_default();
                Tensor imgTensor = graph.OperationByName("serving_default_input_tensor").outputs[0];
                Tensor[] outputTensorArr = GetTensorOutput(graph);

                while (true)
                {
                    Mat frame = new Mat();
                    if (!capture.Read(frame))
                        break;
                    // OpenCV reports PosFrames as the index of the next frame to be decoded.
                    double currentPos = capture.Get(VideoCaptureProperties.PosFrames);
                    Mat copyFrame = frame.Clone();

                    if (detectPostions.FindIndex(pos => { return currentPos <= pos + fps && currentPos >= pos; }) > -1)
                    {
                        // Inference reads the original frame while the clone is what gets yielded.
                        // The original is disposed only after the consumer resumes the iterator.
                        frame.Reshape(1, 0).GetArray(out byte[] resizeframe);
                        NDArray nd = np.frombuffer(resizeframe, np.uint8).reshape(1, copyFrame.Height, copyFrame.Width, 3);
                        var result = sess.run(outputTensorArr, new FeedItem(imgTensor, nd));
                        yield return new RawPredictResult() { RawResult = result, Frame = copyFrame, FramePos = currentPos, Fps = fps };
                    }
                    else
                        yield return new RawPredictResult() { RawResult = null, Frame = copyFrame, FramePos = currentPos, Fps = fps };
                    frame.Dispose();
                }
            }
        }
        /// <summary>
        /// Runs YOLO on one frame and returns the indices, into this instance's boxes list, of the
        /// detections left after non-maximum suppression. It returns null when the network is not
        /// loaded. The frame is read but not disposed.
        /// </summary>
        public int[] PredictPlate(RawPredictResult raw_frame)
        {
            if (dkNet != null)
            {
                Mat frame = raw_frame.Frame;
                double framePos = raw_frame.FramePos;
                double fps = raw_frame.Fps;
                classIds = new List<int>();
                confidences = new List<float>();
                probabilities = new List<float>();
                boxes = new List<Rect2d>();

                var w = frame.Width;
                var h = frame.Height;
                /* Resizing the image to (608,608) */
                var blob = CvDnn.BlobFromImage(frame, 1.0 / 255, new OpenCvSharp.Size(608, 608), new Scalar(), swapRB: true, crop: false);

                /* Running a forward pass to compute the net output */
                dkNet.SetInput(blob);
                var outNames = dkNet.GetUnconnectedOutLayersNames();
                var outs = outNames.Select(_ => new Mat()).ToArray();
                dkNet.Forward(outs, outNames);
                blob.Dispose();

                /* Looping through all the predictions and extracting
                 * names, probabilities and bounding boxes.
                 */
                foreach (var output in outs)
                {
                    for (var i = 0; i < output.Rows; i++)
                    {
                        // Each output row holds center X, center Y, width and height as fractions
                        // of the image. Column 4 is the objectness score, and the class scores
                        // start at column 5.
                        var confidence = output.At<float>(i, 4);
                        if (confidence > Model.threshold)
                        {
                            // MinMaxLoc on the one-row slice returns the column offset as X, so
                            // classId counts from column 5, which the next line adds back.
                            Cv2.MinMaxLoc(output.Row(i).ColRange(5, output.Cols),
                                out _, out OpenCvSharp.Point classIdPoint);

                            var classId = classIdPoint.X;
                            var probability = output.At<float>(i, classId + 5);

                            if (probability > Model.threshold)
                            {
                                // Converts to frame pixels; for example, center 0.5 on a 1280-wide
                                // frame gives 640. The box keeps the center rather than the
                                // top-left corner, and GetOCRResult converts it back.
                                var centerX = output.At<float>(i, 0) * w;
                                var centerY = output.At<float>(i, 1) * h;
                                var width = output.At<float>(i, 2) * w;
                                var height = output.At<float>(i, 3) * h;

                                classIds.Add(classId);
                                confidences.Add(confidence);
                                probabilities.Add(probability);
                                boxes.Add(new Rect2d(centerX, centerY, width, height));
                            }
                        }
                    }
                }

                /* Applying the NMS algorithm to find which boxes 
                to keep and which ones to suppress */
                CvDnn.NMSBoxes(boxes, confidences, threshold, nmsThreshold, out var indices);
                Array.ForEach(outs, output => output.Dispose());
                return indices;
            }
            return null;
        }

        /// <summary>
        /// Simple Ocr for getting a plate license number from its aera
        /// </summary>
        /// <param name="i"> index of prediction List</param>
        /// <param name="org"> Mat getting from raw frame </param>
        /// <returns></returns>
        public Tuple<string, Rect, bool> GetOCRResult(int i, Mat org)
        {
            string OCRresult = "";
            var b = boxes[i];
            Mat dst_mat = null;
            Rect rect_boarder;
            double centerX = b.X;
            double centerY = b.Y;
            double width = b.Width;
            double height = b.Height;
            // Turns the center into a top-left corner clamped at zero. For example, center 640 and
            // width 200 give X 540, while center 50 gives 0. Width and height are not reduced, so
            // a box running past the right or bottom edge makes the crop throw and lands in the
            // catch.
            double Y = (centerY - height / 2) < 0 ? 0 : centerY - height / 2;
            double X = (centerX - width / 2) < 0 ? 0 : centerX - width / 2;
            bool extra = false;

            try
            {
                dst_mat = (new Mat(org, new Rect(new OpenCvSharp.Point(X, Y), new OpenCvSharp.Size(width, height)))).Clone();

                // Uses the clone's actual size, so the rectangle matches the region that was read.
                rect_boarder = new Rect
                {
                    X = (int)X,
                    Y = (int)Y,
                    Width = dst_mat.Width,
                    Height = dst_mat.Height
                };

                OCRresult = GetPPOCRresult(dst_mat);

                //try with a sharpened image
                if (string.IsNullOrEmpty(OCRresult))
                {
                    Mat sharpenDst = new Mat();
                    // A 3×3 sharpening kernel whose weights sum to 1 (5 minus four neighbours), so
                    // flat areas keep their brightness while edges are boosted.
                    float[] sharpen5 = { 0, -1, 0, -1, 5, -1, 0, -1, 0 };
                    var kernel_5 = Mat.FromPixelData(3, 3, MatType.CV_32FC1, sharpen5);
                    Cv2.Filter2D(dst_mat, sharpenDst, dst_mat.Type(), kernel_5, new OpenCvSharp.Point(0, 0));
                    OCRresult = GetPPOCRresult(sharpenDst);
                    sharpenDst.Dispose();
                    kernel_5.Dispose();
                }

                //try with Tesseract, first in colour, then in gray
                if (string.IsNullOrEmpty(OCRresult))
                {
                    // A new engine is created per call from trained data under Libs/, English
                    // only, LSTM mode, and each image is read as a single line.
                    using (var ocrEngine = new TesseractOCR.Engine(@"Libs/", TesseractOCR.Enums.Language.English, TesseractOCR.Enums.EngineMode.LstmOnly))
                    {
                        using (var img = TesseractOCR.Pix.Image.LoadFromMemory(dst_mat.ToBytes()))
                        {
                            using (var page = ocrEngine.Process(img, TesseractOCR.Enums.PageSegMode.SingleLine))
                            {
                                var meanConfidence = page.MeanConfidence;
                                var result = page.Text;
                                var r = string.Empty;
                                if (meanConfidence > ocrConfidence)
                                {
                                    // Text is kept only above ocrConfidence. Otherwise r stays
                                    // empty and the digit check below fails.
                                    r = new Regex("[^A-Z0-9]").Replace(result, ""); // all non-alphabetical and digit characters removed
                                }
                                // At least two digits are required, so ABC1234 is accepted and
                                // ABCD1 is not.
                                if (Regex.Matches(r, "[0-9]").Count > 1)
                                {
                                    extra = true;
                                    OCRresult = r;
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(OCRresult))
                        {
                            Mat grayMat = new Mat();
                            // The grayscale retry runs only when the colour pass produced nothing
                            // usable.
                            Cv2.CvtColor(dst_mat, grayMat, ColorConversionCodes.BGR2GRAY, 0);
                            using (var img = TesseractOCR.Pix.Image.LoadFromMemory(grayMat.ToBytes()))
                            {
                                using (var page = ocrEngine.Process(img, TesseractOCR.Enums.PageSegMode.SingleLine))
                                {
                                    var meanConfidence = page.MeanConfidence;
                                    var result = page.Text;
                                    var r = string.Empty;
                                    if (meanConfidence > ocrConfidence)
                                    {
                                        r = new Regex("[^A-Z0-9]").Replace(result, ""); // all non-alphabetical and digit characters removed
                                    }
                                    if (Regex.Matches(r, "[0-9]").Count > 1)
                                    {
                                        extra = true;
                                        OCRresult = r;
                                    }
                                }
                            }
                            grayMat.Dispose();
                        }
                    }
                }
                dst_mat.Dispose();
                // A full collection is forced after every OCR call, on success and on failure.
                GC.Collect();
                return Tuple.Create(OCRresult, rect_boarder, extra);

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                GC.Collect();
                return Tuple.Create("#TS#", new Rect(), extra);
            }

        }

        /// <summary>
        /// Joins every PaddleOCR text block scoring above ocrConfidence after stripping all but
        /// uppercase letters and digits. The joined string is accepted only with at least two
        /// digits; for example, blocks "AB-12" and "cd3" give AB123. It returns empty otherwise,
        /// including when PaddleOCR returns null.
        /// </summary>
        private string GetPPOCRresult(Mat mat)
        {
            string result = "";
            OCRResult ocrResult = ocrModel.GetRec(mat.ToBytes());
            if (ocrResult != null)
            {
                var r = "";
                foreach (var o in ocrResult.TextBlocks)
                {
                    if (o.Score > ocrConfidence)
                    {
                        string orginalText = o.Text;
                        var rgx = new Regex("[^A-Z0-9]");
                        var replaceText = rgx.Replace(orginalText, ""); // all non-alphabetical and digit characters removed
                        r += replaceText;
                    }
                }
                if (!string.IsNullOrEmpty(r))
                {
                    if (Regex.Matches(r, "[0-9]").Count < 2)
                        result = "";
                    else
                        result = r;
                }
            }
            return result;
        }

        #region for calculating distance with focal length, not in current use.
        #region from program to estimate focal length

        /// <summary>
        /// Distance estimating by fixed width and focal length, not in current use.
        /// </summary>
        private static double DistanceFinder(double focal_length, double real_width, double width_in_frame)
        {
            // Similar triangles: real width × focal length ÷ width in frame, rounded to two
            // decimals; for example, 20 × 600 ÷ 100 = 120.
            return Math.Round((real_width * focal_length) / width_in_frame, 2);
        }


        private static double FocalLength(double measured_distance, double real_width, double width_in_rf_image)
        {
            // Inverse of DistanceFinder from a reference image at a known distance; for example,
            // 100 px at distance 120 for width 20 gives 600.
            return (width_in_rf_image * measured_distance) / real_width;
        }
        #endregion

        #endregion

        /// <summary>
        /// Tensorflow gragh output tensors list
        /// </summary>
        /// <param name="graph">Graph data of TensorFlow. </param>
        /// <returns> tensorflow multiple tensor array [Num_detections, Detection_boxes, Detection_classes, Detection_scores] </returns>
        private Tensor[] GetTensorOutput(Graph graph)
        {
            // Picks four of the StatefulPartitionedCall outputs and reorders them. The positions
            // depend on the exported model's output order, so a re-exported model may need new
            // indices.
            var NNResult = graph.OperationByName("StatefulPartitionedCall").outputs;
            Tensor output_num_detections = NNResult[5]; // Index[5] is detections number
            Tensor output_detection_boxes = NNResult[1]; // Index[1] is detections boxes
            Tensor output_detection_classes = NNResult[4]; // Index[4] is detection classes
            Tensor output_detection_scores = NNResult[2]; // Index[2] is detection scores
            return new Tensor[] { output_num_detections, output_detection_boxes, output_detection_classes, output_detection_scores };
        }
        #endregion


        #region Helper Methods

        /// <summary>
        /// Parses a pbtxt label map into items.
        /// </summary>
        public class PbtxtParser
        {
            /// <summary>
            /// Converts the protobuf text label map to JSON line by line, then deserializes it. A
            /// line with an opening brace drops the word item and keeps the brace. A closing-brace
            /// line first removes the trailing comma of the last field. Any other line is a field
            /// whose key gets quoted, so name: "face" becomes "name": "face",. Each item ends with
            /// a comma, which is removed before the array is closed. One field or brace per line is
            /// expected, and a colon inside a value would also be rewritten.
            /// </summary>
            public static PbtxtItems ParsePbtxtFile(string filePath)
            {
                string readLine;
                string json = "{\"items\":[";
                using (StreamReader reader = new StreamReader(filePath))
                {
                    while ((readLine = reader.ReadLine()) != null)
                    {
                        var replaceStr = string.Empty;
                        if (readLine.Contains("{"))
                        {
                            replaceStr = readLine.Replace("item", "").Trim();
                            json += replaceStr;

                        }
                        else if (readLine.Contains("}"))
                        {
                            json = json.Remove(json.Length - 1);
                            json += readLine;
                            json += ",";
                        }
                        else
                        {
                            replaceStr = readLine.Replace(":", "\":").Trim();
                            replaceStr = "\"" + replaceStr;
                            replaceStr += ",";
                            json += replaceStr;
                        }
                    }
                    json = json.Remove(json.Length - 1);
                    json += "]}";
                }
                return JsonConvert.DeserializeObject<PbtxtItems>(json);
            }
        }
        #endregion

    }

    /// <summary>
    /// Carries one frame through the pipeline: the OpenCV frame, its possibly fractional position,
    /// the video fps and, after face inference, the four output arrays. RawResult is null for
    /// frames that were not inferred.
    /// </summary>
    public class RawPredictResult
    {
        public NDArray[] RawResult { get; set; }
        public Mat Frame { get; set; }
        public double FramePos { get; set; }
        public double Fps { get; set; }
    }

    /// <summary>
    /// Tracks the face and plate passes separately; each counts as finished once its last processed
    /// position reaches EndFramePos.
    /// </summary>
    [Serializable]
    public class Complete
    {
        public double PlateLastFramePos { get; set; }
        public double FaceLastFramePos { get; set; }
        public double EndFramePos { get; set; }

        public bool isFaceFinished
        {
            get
            {
                return FaceLastFramePos >= EndFramePos;
            }
        }
        public bool isPlateFinished
        {
            get
            {
                return PlateLastFramePos >= EndFramePos;
            }
        }
    }

    /// <summary>
    /// Prediction class
    /// </summary>
    [Serializable]
    public class FormattedPredictResult
    {
        public double TimeStamp { get; set; }
        public double FrameIndex { get; set; }
        public Rect Boundary { get; set; }

        /// <summary>
        /// Value equality on time stamp, frame index and boundary, with Boundary compared by Rect's
        /// == operator. GetHashCode mixes the same three fields, so equal results hash alike in
        /// sets and dictionaries.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result = obj as FormattedPredictResult;
            if (result != null)
                if (TimeStamp == result.TimeStamp && FrameIndex == result.FrameIndex && Boundary == result.Boundary)
                    return true;
            return false;
        }
        public override int GetHashCode()
        {
            var hashCode = -1501820556;
            hashCode = hashCode * -1521134295 + TimeStamp.GetHashCode();
            hashCode = hashCode * -1521134295 + FrameIndex.GetHashCode();
            hashCode = hashCode * -1521134295 + Boundary.GetHashCode();
            return hashCode;
        }
    }

    [Serializable]
    public class FacePredictResult : FormattedPredictResult
    {
        public double Score { get; set; }
        public string Label { get; set; }
        public int BoxId { get; set; }

        /// <summary>
        /// Adds BoxId to the base comparison, so two faces match only when time, frame, boundary
        /// and id all agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result = obj as FacePredictResult;
            return result != null && base.Equals(obj) && TimeStamp == result.TimeStamp && BoxId == result.BoxId;
        }

        /// <summary>
        /// This typed overload compares only time stamp and BoxId, so it can match results that the
        /// object overload treats as different.
        /// </summary>
        public bool Equals(FacePredictResult other)
        {
            return TimeStamp == other.TimeStamp && BoxId == other.BoxId;
        }

        /// <summary>
        /// Hashes the base fields plus BoxId, consistent with the object overload.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1915569952;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + TimeStamp.GetHashCode();
            hashCode = hashCode * -1521134295 + BoxId.GetHashCode();
            return hashCode;
        }
    }

    [Serializable]
    public class LPPredictResult : FormattedPredictResult
    {
        public string LicensePlate { get; set; }

        /// <summary>
        /// Adds LicensePlate to the base comparison, using ordinal string equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var result = obj as LPPredictResult;
            return result != null && base.Equals(obj) && TimeStamp == result.TimeStamp && LicensePlate == result.LicensePlate;
        }

        /// <summary>
        /// Compares only time stamp and plate text, ignoring frame index and boundary.
        /// </summary>
        public bool Equals(LPPredictResult other)
        {
            return TimeStamp == other.TimeStamp && LicensePlate == other.LicensePlate;
        }

        public override int GetHashCode()
        {
            var hashCode = -1671275823;
            hashCode = hashCode * -1521134295 + base.GetHashCode();
            hashCode = hashCode * -1521134295 + TimeStamp.GetHashCode();
            // EqualityComparer handles a null plate, which hashes to zero.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(LicensePlate);
            return hashCode;
        }
    }
}
