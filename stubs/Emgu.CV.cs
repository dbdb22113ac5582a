// 替身：Emgu.CV（OpenCV 的 .NET 封装）。只有程序调用到的成员，不做任何图像计算：
// 视频源不出帧，检测不出目标，图像为空。
using System;
using System.Drawing;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV.CvEnum
{
    public enum DepthType { Default = -1, Cv8U = 0 }

    public enum ColorConversion { Bgr2Gray = 6 }

    public enum CapProp { Fps = 5 }

    public enum FontFace { HersheyScriptComplex = 7 }
}

namespace Emgu.CV.Structure
{
    public struct Bgr
    {
    }

    public struct MCvScalar
    {
        public double V0, V1, V2;

        public MCvScalar(double v0, double v1, double v2)
        {
            V0 = v0; V1 = v1; V2 = v2;
        }
    }

    public struct MCvObjectDetection
    {
        public Rectangle Rect;
        public float Score;
        public int ClassId;
    }
}

namespace Emgu.CV
{
    /// <summary>
    /// 空图像：宽高为 0
    /// </summary>
    public class Mat : IDisposable
    {
        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public bool IsEmpty { get { return Width == 0 || Height == 0; } }
        public Bitmap Bitmap { get { return null; } }

        /// <summary>
        /// CopyTo, ConvertTo and Save do nothing in this stub, and Bitmap is always null. In
        /// Emgu.CV they copy, convert or write the pixels.
        /// </summary>
        public void CopyTo(Matrix<float> dst) { }

        public void ConvertTo(Mat dst, DepthType type, double alpha, double beta) { }

        public void Save(string fileName) { }

        public void Dispose() { }
    }

    public class UMat : IDisposable
    {
        public void Dispose() { }
    }

    public class Matrix<TDepth> where TDepth : struct
    {
        private readonly TDepth[,] data;

        public Matrix(int rows, int cols)
        {
            data = new TDepth[rows, cols];
        }

        public TDepth this[int row, int col]
        {
            get { return data[row, col]; }
            set { data[row, col] = value; }
        }

        private int Rows { get { return data.GetLength(0); } }
        private int Cols { get { return data.GetLength(1); } }

        public static Matrix<TDepth> operator *(double scale, Matrix<TDepth> m)
        {
            Matrix<TDepth> r = new Matrix<TDepth>(m.Rows, m.Cols);
            for (int i = 0; i < m.Rows; i++)
                for (int j = 0; j < m.Cols; j++)
                    r[i, j] = (TDepth)Convert.ChangeType(scale * Convert.ToDouble(m[i, j]), typeof(TDepth));
            return r;
        }

        public static Matrix<TDepth> operator *(Matrix<TDepth> a, Matrix<TDepth> b)
        {
            Matrix<TDepth> r = new Matrix<TDepth>(a.Rows, b.Cols);
            for (int i = 0; i < a.Rows; i++)
                for (int j = 0; j < b.Cols; j++)
                {
                    double sum = 0;
                    for (int k = 0; k < a.Cols; k++)
                        sum += Convert.ToDouble(a[i, k]) * Convert.ToDouble(b[k, j]);
                    r[i, j] = (TDepth)Convert.ChangeType(sum, typeof(TDepth));
                }
            return r;
        }
    }

    public class Image<TColor, TDepth> where TColor : struct where TDepth : struct
    {
        /// <summary>
        /// Ignores the bitmap, so Mat stays empty; Emgu.CV copies the bitmap's pixels.
        /// </summary>
        public Image(Bitmap bitmap) { Mat = new Mat(); }

        public Mat Mat { get; private set; }
    }

    /// <summary>
    /// 视频源：不连接任何流，不触发 ImageGrabbed
    /// </summary>
    public class VideoCapture : IDisposable
    {
        /// <summary>
        /// Opens nothing: ImageGrabbed never fires and Retrieve returns false. Emgu.CV raises
        /// ImageGrabbed for each frame after Start, and Retrieve fills the Mat.
        /// </summary>
        public VideoCapture(string fileName) { }

#pragma warning disable CS0067
        public event EventHandler ImageGrabbed;
#pragma warning restore CS0067

        public bool SetCaptureProperty(CapProp property, double value) { return false; }

        public void Start() { }

        public void Stop() { }

        public bool Retrieve(Mat image, int channel) { return false; }

        public void Dispose() { }
    }

    public static class CvInvoke
    {
        /// <summary>
        /// These leave their outputs unchanged, unlike Emgu.CV, which writes results into them.
        /// </summary>
        public static void Sobel(Mat src, Mat dst, DepthType depth, int xorder, int yorder) { }

        public static void CvtColor(Mat src, UMat dst, ColorConversion code) { }

        public static void EqualizeHist(UMat src, UMat dst) { }

        public static void Resize(Mat src, Mat dst, Size size) { }

        public static void PutText(Mat img, string text, Point org, FontFace fontFace, double fontScale, MCvScalar color, int thickness) { }

        public static void Rectangle(Mat img, Rectangle rect, MCvScalar color, int thickness) { }
    }

    public class HOGDescriptor
    {
        public HOGDescriptor() { }

        public HOGDescriptor(Size winSize, Size blockSize, Size blockStride, Size cellSize, int nbins, int derivAperture, double winSigma, double l2HysThreshold, bool gammaCorrection) { }

        public void SetSVMDetector(float[] detector) { }

        /// <summary>
        /// Never finds anything, here or in CascadeClassifier; Emgu.CV returns the objects it
        /// detects.
        /// </summary>
        public MCvObjectDetection[] DetectMultiScale(Mat image) { return new MCvObjectDetection[0]; }
    }

    public class CascadeClassifier : IDisposable
    {
        public CascadeClassifier(string fileName) { }

        public Rectangle[] DetectMultiScale(UMat image, double scaleFactor, int minNeighbors, Size minSize) { return new Rectangle[0]; }

        public void Dispose() { }
    }

    public class FileNode
    {
    }

    public class FileStorage
    {
        public enum Mode { Read = 0 }

        public FileStorage(string source, Mode flags) { }

        public FileNode GetFirstTopLevelNode() { return new FileNode(); }
    }
}

namespace Emgu.CV.ML
{
    public class SVM
    {
        public void Read(FileNode node) { }

        public Mat GetSupportVectors() { return new Mat(); }
    }
}
