/*
 * Uploads face-recognition reports to an S3 bucket in the Asia Pacific (Tokyo) region.
 * createS3Client replaces the shared static client and prefixes the shared folderPath with
 * "FaceRecognition/". It then writes an empty folder-marker object and, only if that succeeds,
 * uploads the local Report directory under that prefix. Both steps turn exceptions into false, so
 * the caller gets one bool for the whole run. UploadFileAsync separately sends a single fixed file
 * to the bucket root and logs the outcome to the console.
 */
using Amazon;
using Amazon.S3;
using Amazon.S3.Model;
using Amazon.S3.Transfer;
using System;
using System.IO;
using System.Threading.Tasks;

namespace DPSecureApp.Pages.VideoAnalytics
{
    class AmazonUploader
    {
        public const string bucketName = "test.bucket.example";
        /// <summary>
        /// Resolved once, when the type is initialized, from the process working directory; the
        /// backslash separators tie it to Windows paths.
        /// </summary>
        static string directoryPath = Directory.GetCurrentDirectory().ToString() + @"\Report\";
        //Upload C / D file path to S3
        private const string filePath = @"D:\Gitlab\dpb_toolbox_win\DPSecureApp\DPSecureApp\bin\x64\Debug\report.png";
        //Amazon S3 area
        private static readonly RegionEndpoint bucketRegion = RegionEndpoint.APNortheast1;
        /// <summary>
        /// Shared by all instances and set by createS3Client, which the private helpers rely on
        /// having run first.
        /// </summary>
        private static IAmazonS3 s3Client;

        public static string folderPath = "";

        public bool createS3Client()
        {
            s3Client?.Dispose();
            s3Client = new AmazonS3Client(bucketRegion);
            // The prefix is added on every call, so for example "cam1/" becomes
            // "FaceRecognition/cam1/", and a second call would prefix it again.
            folderPath = "FaceRecognition/" + folderPath;

            return CreateReportFolder() && UploadDir();
        }

        private static bool CreateReportFolder()
        {
            try
            {
                var putRequest = new PutObjectRequest
                {
                    BucketName = bucketName,
                    StorageClass = S3StorageClass.Standard,//文件储存类型
                    ServerSideEncryptionMethod = ServerSideEncryptionMethod.None,//文件加密认证
                    Key = folderPath,
                    ContentBody = string.Empty
                };


                PutObjectResponse response = s3Client.PutObject(putRequest);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool UploadDir()
        {
            try
            {
                var FileTransferUtility = new TransferUtility(s3Client);
                // Drops folderPath's last character to form the destination, so
                // "FaceRecognition/cam1/" gives "test.bucket.example/FaceRecognition/cam1".
                FileTransferUtility.UploadDirectory(directoryPath, bucketName + "/" + folderPath.Remove(folderPath.Length - 1, 1));
                return true;
            }
            catch (AmazonS3Exception)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 上傳檔案至雲端
        /// </summary>
        private static async Task UploadFileAsync()
        {
            try
            {
                var fileTransferUtility = new TransferUtility(s3Client);

                await fileTransferUtility.UploadAsync(filePath, bucketName);

                Console.WriteLine("上傳完成");
            }
            catch (AmazonS3Exception e)
            {
                Console.WriteLine("Error encountered on server. Message:'{0}' when writing an object", e.Message);
            }
            catch (Exception e)
            {
                Console.WriteLine("Unknown encountered on server. Message:'{0}' when writing an object", e.Message);
            }
        }
    }
}
