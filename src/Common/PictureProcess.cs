/*
 * Converts images between GDI+ bitmaps, byte arrays, Base64 text and files, and re-encodes them
 * with a chosen quality. The Base64 helpers log failures through LocalLog and return null or an
 * empty string, while the byte, file and compression helpers let exceptions propagate. Ownership
 * differs per method: some dispose or close what the caller passed in, and some return objects
 * that still depend on an open stream.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Media.Imaging;
using System.Windows;
using Core.IO;

namespace AiVideoSystem.Common
{
    class PictureProcess
    {
        /// <summary>
        /// 将Base64编码转换为图片
        /// </summary>
        /// <param name="dataString">Base64编码</param>
        /// <returns>图片</returns>
        public static Bitmap decodeBase64ToImage(string dataString)
        {
            // Null or empty input returns null without logging; any other failure is logged and
            // also gives null.
            if (dataString == null || dataString.Length == 0)
            {
                return null;
            }
            // Drops everything up to the first comma, which strips a data-URI prefix such as
            // "data:image/png;base64,". With no comma, IndexOf is -1 and Substring(0) keeps the
            // whole string.
            string dataThumb = dataString.Substring(dataString.IndexOf(",") + 1);
            Bitmap img = null;
            try
            {
                byte[] arr1 = System.Convert.FromBase64String(dataThumb);
                // The stream is not disposed, because a GDI+ Bitmap built from a stream needs that
                // stream for its whole lifetime.
                MemoryStream ms1 = new MemoryStream(arr1);
                img = new Bitmap(ms1);
            }
            catch (System.Exception e)
            {
                LocalLog.LogError("图像处理", "Base64转图片出错", e.Message);
            }
            return img;
        }

        /// <summary>
        /// 将图片转换为Base64编码8
        /// </summary>
        /// <param name="bmp">图片</param>
        /// <returns>Base64编码</returns>
        public static string encodeImageToBase64(Bitmap bmp)
        {
            string base64Str = "";
            if (bmp == null)
            {
                // Null gives null, while a failed save gives the empty string set above.
                return null;
            }
            try
            {
                MemoryStream ms = new MemoryStream();
                // Always saves as BMP, so the Base64 carries a BMP file whatever format the bitmap
                // was loaded from.
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                byte[] arr = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                // The caller's bitmap is disposed here on success, so the caller must not use it
                // after this call.
                bmp.Dispose();
                base64Str = System.Convert.ToBase64String(arr);
            }
            catch (System.Exception e)
            {
                LocalLog.LogError("图像处理", "图片转Base64出错", e.Message);
            }
            return base64Str;
        }
        /// <summary>
        /// 将图片转换为Base64编码8
        /// </summary>
        /// <param name="bmp">图片</param>
        /// <returns>Base64编码</returns>
        public static string encodeBytesToBase64(byte[] bmp)
        {
            string base64Str = "";
            try
            {
                // A null array makes ToBase64String throw; the error is logged and the empty
                // string is returned.
                base64Str = System.Convert.ToBase64String(bmp);
            }
            catch (System.Exception e)
            {
                LocalLog.LogError("图像处理", "Byte[]转Base64出错", e.Message);
            }
            return base64Str;
        }
        /// <summary>
        /// 图片转换Base64编码
        /// </summary>
        /// <param name="fileName">文件名（图片）</param>
        /// <returns>Base64编码</returns>
        public static string ReadPictureToBase64(string fileName)
        {
            // 将文件读入到流中

            using FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read);

            // 创建Reader

            using BinaryReader br = new BinaryReader(fs);

            // A missing or locked file has already thrown from the FileStream constructor above,
            // and nothing here catches it.
            FileInfo f = new FileInfo(fileName);

            // 从0开始读取，读取全部内容，并存储到字符数组buffer中
            byte[] buffer = br.ReadBytes((int)f.Length);
            string base64Str = encodeBytesToBase64(buffer);
            return base64Str;
        }
        /// <summary>
        /// Byte[]转换为Image
        /// </summary>
        /// <param name="buffer">传入的byte[]数组</param>
        /// <returns>转换后的Image</returns>
        public static Image BytesToImage(byte[] buffer)
        {
            // The stream stays open because the returned Image reads from it for as long as the
            // image lives.
            MemoryStream ms = new MemoryStream(buffer);
            Image image = System.Drawing.Image.FromStream(ms);
            return image;
        }
        public static Bitmap BytesToBitmap(byte[] buffer)
        {
            Bitmap res;
            using (MemoryStream ms = new MemoryStream(buffer))
            {
                Image tImg = System.Drawing.Image.FromStream(ms);
                // Copying into a new Bitmap frees the result from the stream, so the using block
                // may close it.
                res = new Bitmap(tImg);
                ms.Close();
            }            
            return res;
        }
        /// <summary>
        /// Loads srcName through GDI+, round-trips it as PNG into a WPF BitmapImage, and writes it
        /// to dstName as JPEG at quality 40.
        /// </summary>
        public static FileStream EncodeJpeg(string srcName,string dstName)
        {
            using var bmp = new Bitmap(srcName);
            BitmapImage png = new BitmapImage();
            FileStream newFile = null;
            using (var ms = new MemoryStream())
            {
                bmp.Save(ms, ImageFormat.Png);

                png.BeginInit();//开始进行参数的设定
                png.StreamSource = ms;//指定ms为BitmapImage对象的数据源
                // OnLoad decodes the whole image during EndInit, which is needed because ms is
                // disposed when the using block ends.
                png.CacheOption = BitmapCacheOption.OnLoad;//指定缓冲的类型
                png.EndInit();//结束进行参数的设定，并进行初始化操作
                newFile = new FileStream(dstName, FileMode.Create);
                JpegBitmapEncoder jpg = new JpegBitmapEncoder();//新建一个Jpg编码对象
                jpg.FlipHorizontal = false;       //不水平翻转图象
                jpg.FlipVertical = false;         //不垂直翻转图像
                jpg.QualityLevel = 40;           //将图片质量设定
                jpg.Frames.Add(BitmapFrame.Create(png));

                jpg.Save(newFile);//保存Jpeg图片
                png.Freeze();
            }
            // The returned FileStream is still open and positioned after the JPEG data; the caller
            // must close it to release dstName.
            return newFile;
        }
        /// <summary>
        /// Returns the first codec in the GDI+ decoder list whose FormatID matches the format's
        /// Guid, or null when none matches.
        /// </summary>
        private static ImageCodecInfo getImageEncoder(ImageFormat format)
        {
            ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageDecoders(); ;
            foreach (ImageCodecInfo e in imageEncoders)
            {
                if (e.FormatID == format.Guid)
                {
                    return e;
                }
            }
            return null;
        }

        /// <summary>
        /// 图片压缩
        /// </summary>
        /// <param name="fileStream">上传的文件流</param>
        /// <param name="quality">压缩质量(0-100)</param>
        /// <returns></returns>
        public static byte[] CompressionImage(Stream fileStream, long quality)
        {
            // Re-saves the image in its own raw format with the given Quality parameter and
            // returns the encoded bytes.
            using (Image img1 = Image.FromStream(fileStream))
            {
                //源图片
                using (Bitmap bmp = new Bitmap(img1))
                {
                    ImageCodecInfo iciinfo = getImageEncoder(img1.RawFormat);
                    System.Drawing.Imaging.Encoder ecder = System.Drawing.Imaging.Encoder.Quality;
                    EncoderParameters eParam = new EncoderParameters(1);
                    //压缩比生成EncoderParameter对象
                    EncoderParameter EParameter = new EncoderParameter(ecder, quality);
                    eParam.Param[0] = EParameter;
                    using (MemoryStream msOld = new MemoryStream())
                    {
                        //使用以上设置保存图片
                        bmp.Save(msOld, iciinfo, eParam);
                        eParam.Dispose();
                        EParameter.Dispose();
                        // The caller's stream is closed on success, so it cannot be reused; if an
                        // exception occurs, it stays open.
                        fileStream.Close();
                        return msOld.ToArray();
                    }
                }
            }
        }
        /// <summary>
        /// 图片压缩
        /// </summary>
        /// <param name="img">源图片</param>
        /// <param name="quality">压缩质量(0-100)</param>
        /// <returns></returns>
        public static Image CompressionImage(System.Drawing.Bitmap img, long quality)
        {

            {
                //源图片
                using (Bitmap bmp = new Bitmap(img))
                {
                    // The caller's bitmap is only copied, never disposed, so it stays owned by the
                    // caller.
                    ImageCodecInfo iciinfo = getImageEncoder(img.RawFormat);
                    System.Drawing.Imaging.Encoder ecder = System.Drawing.Imaging.Encoder.Quality;
                    EncoderParameters eParam = new EncoderParameters(1);
                    //压缩比生成EncoderParameter对象
                    EncoderParameter EParameter = new EncoderParameter(ecder, quality);
                    eParam.Param[0] = EParameter;
                    using (MemoryStream msOld = new MemoryStream())
                    {
                        //使用以上设置保存图片
                        bmp.Save(msOld, iciinfo, eParam);

                        eParam.Dispose();
                        EParameter.Dispose();
                        // 复制一份，返回的图片不依赖随后释放的流
                        using (Image ig = Image.FromStream(msOld))
                        {
                            return new Bitmap(ig);
                        }
                    }
                }
            }
        }
        public static Bitmap CompressionBitmap(System.Drawing.Bitmap img, long quality)
        {

            {
                //源图片
                using (Bitmap bmp = new Bitmap(img))
                {
                    // Always looks up the PNG codec, unlike CompressionImage, which keeps the
                    // source format.
                    ImageCodecInfo iciinfo = getImageEncoder(ImageFormat.Png);
                    System.Drawing.Imaging.Encoder ecder = System.Drawing.Imaging.Encoder.Quality;
                    EncoderParameters eParam = new EncoderParameters(1);
                    //压缩比生成EncoderParameter对象
                    EncoderParameter EParameter = new EncoderParameter(ecder, quality);
                    eParam.Param[0] = EParameter;
                    using (MemoryStream msOld = new MemoryStream())
                    {
                        //使用以上设置保存图片
                        bmp.Save(msOld, iciinfo, eParam);

                        eParam.Dispose();
                        EParameter.Dispose();
                        Image ig = Image.FromStream(msOld);
                        // Copying into a new Bitmap lets the result outlive msOld, which the using
                        // block disposes.
                        return new Bitmap(ig);
                    }
                }
            }
        }
    }
}
