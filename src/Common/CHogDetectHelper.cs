/*
 * Finds objects in video frames with HOG descriptors built from linear SVM models saved as XML,
 * and separately with a Haar cascade loaded on each call. An init method must run before
 * detection. InitHogDetect(string) fills the single descriptor hogDes and sets sampleTypes to 1,
 * while InitHogDetect(int) fills the hogs array with one descriptor per numbered file. Both use
 * loadHogXml to read rho and the alpha weights, then combine them with the SVM's support vectors
 * into the weight vector a descriptor needs. HogDetect runs the loaded descriptors over a
 * horizontal Sobel image of the frame and keeps the best-scoring windows; the multi-target
 * overload uses hogDes when sampleTypes is 1 and hogs otherwise, while the single-target overload
 * always uses hogs.
 */
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.ML;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Linq;
using static Core.IO.LocalLog;

namespace AiVideoSystem.Common
{
    /// <summary>
    /// All members are static, so every caller shares one set of descriptors and settings, set up
    /// by the init methods.
    /// </summary>
    class CHogDetect
    {
        #region HogDetect

        /// <summary>
        /// 多目标检测
        /// </summary>
        /// <param name="image">判断基础帧</param>
        /// <param name="count">目标个数</param>
        public static void HogDetect(Mat image, out MCvObjectDetection[] outObject, float threshold, int count = 1)
        {
            // Every slot starts as a placeholder with Score and ClassId -1, so unused slots can be
            // recognised and any kept detection scoring above -1 outranks them; a count of 0 gives
            // an empty array in which nothing is kept.
            outObject = new MCvObjectDetection[count];
            for (int i = 0; i < count; i++)
            {
                outObject[i].Score = -1;
                outObject[i].ClassId = -1;
            }
            using Mat sobel = new Mat();
            // Each descriptor scans this first-order x-gradient image, kept at the input's depth,
            // rather than the raw frame.
            CvInvoke.Sobel(image, sobel, DepthType.Default, 1, 0);

            for (int i = 0; i < sampleTypes; i++)
            {
                // The size test does not depend on i, so a frame narrower or shorter than 128
                // pixels returns on the first pass with every slot still a placeholder.
                if (sobel.Width < 128 || sobel.Height < 128)
                {
                    return;
                }
                try
                {
                    MCvObjectDetection[] detections;
                    // With sampleTypes equal to 1 (as set by InitHogDetect(string)) the single
                    // hogDes is used; otherwise the i-th entry of hogs.
                    if (sampleTypes == 1)
                    {
                        detections = hogDes.DetectMultiScale(sobel);
                    }
                    else
                    {
                        detections = hogs[i].DetectMultiScale(sobel);
                    }

                    if (detections != null)
                    {
                        foreach (MCvObjectDetection detectioned in detections)
                        {
                            // The parameter threshold hides the static field of the same name, and
                            // the test is strict, so a score equal to threshold is dropped.
                            if (detectioned.Score > threshold)
                            {
                                // Insertion into slots kept in descending score order: the first
                                // slot with a lower score is the insert point, lower slots shift
                                // down one and the last is dropped. With count 3 and scores [0.9,
                                // 0.5, -1], a detection of 0.7 stops at j = 1 and 0.5 moves to
                                // slot 2, giving [0.9, 0.7, 0.5]. Results from all descriptors
                                // share one ranking.
                                for (int j = 0; j < count; j++)
                                {
                                    if (detectioned.Score > outObject[j].Score)
                                    {
                                        for (int k = count - 1; k > j; k--)
                                        {
                                            outObject[k] = outObject[k - 1];
                                        }
                                        outObject[j] = detectioned;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one descriptor is logged and the loop goes on with the next,
                    // keeping the slots already filled.
                    LogError("HOG检测", "多目标检测", ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the single best detection over every entry in hogs; it never uses hogDes, so it
        /// depends on InitHogDetect(int).
        /// </summary>
        public static void HogDetect(Mat image, out MCvObjectDetection[] outObject)
        {
            outObject = new MCvObjectDetection[1];
            outObject[0].Score = -1;

            // maxScore starts at 0 and is shared across descriptors, so only positive scores are
            // taken, the result is the highest over all of them, and a tie keeps the earlier
            // detection; with no positive score the slot keeps Score -1.
            double maxScore = 0;

            using Mat sobel = new Mat();
            CvInvoke.Sobel(image, sobel, DepthType.Default, 1, 0);

            for (int i = 0; i < sampleTypes; i++)
            {
                if (sobel.Width < 128 || sobel.Height < 128)
                {
                    return;
                }
                try
                {
                    // The timing around DetectMultiScale only feeds the debug log.
                    DateTime start = DateTime.Now;

                    MCvObjectDetection[] detections = hogs[i].DetectMultiScale(sobel);

                    LogDebug("单目标检测时间", DateTime.Now.Subtract(start).TotalMilliseconds.ToString(), "目标个数:" + detections.Count().ToString());

                    if (detections != null)
                    {
                        foreach (MCvObjectDetection detection in detections)
                        {
                            if (detection.Score > maxScore)
                            {
                                maxScore = detection.Score;
                                outObject[0] = detection;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogError("HOG检测", "单目标检测", ex.Message);
                }
            }
        }

        #endregion

        #region 本地初始化Haar
        /// <summary>
        /// Holds the exception message when building hogDes fails in InitHogDetect(string); nothing
        /// in this class clears it.
        /// </summary>
        public static string errMessage;
        /// <summary>
        /// The cascade file is loaded again on every call. The frame must be 3-channel BGR for the
        /// gray conversion, equalization runs in place on the gray copy, and minx and miny set the
        /// smallest window searched. Matches are appended to outObject without clearing it, so
        /// earlier entries remain.
        /// </summary>
        public static void HaarDetect(Mat image, string cascadeFileName, double scale, int neighbors, int minx, int miny, List<Rectangle> outObject)
        {
            using (CascadeClassifier classifier = new CascadeClassifier(cascadeFileName))
            {
                using (UMat uimage = new UMat())
                {
                    CvInvoke.CvtColor(image, uimage, ColorConversion.Bgr2Gray);
                    CvInvoke.EqualizeHist(uimage, uimage);
                    Rectangle[] objs = classifier.DetectMultiScale(uimage, scale, neighbors, new Size(minx, miny));
                    outObject.AddRange(objs);
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// Returns at once once initialised, so a later call with another file keeps the first
        /// model. Reading the XML and the SVM happens outside the try, so those failures propagate
        /// to the caller; only descriptor failures are caught, stored in errMessage and reported as
        /// false.
        /// </summary>
        public static bool InitHogDetect(string xmlFileName)
        {
            if (isInit)
            {
                return isInit;
            }

            sampleTypes = 1;

            loadHogXml hogXml = new loadHogXml(xmlFileName);
            SVM svm = new SVM();
            FileStorage read = new FileStorage(xmlFileName, FileStorage.Mode.Read);
            svm.Read(read.GetFirstTopLevelNode());
            svm.GetSupportVectors();
            // The support vectors form an r-by-c matrix, c being the descriptor length; each alpha
            // weight pairs with one row, so the XML may hold no more alpha values than r.
            int r = svm.GetSupportVectors().Height;
            int c = svm.GetSupportVectors().Width;
            Matrix<float> svmAlpha = new Matrix<float>(1, r);
            Matrix<float> svmSV = new Matrix<float>(r, c);
            Matrix<float> svmResult = new Matrix<float>(1, c);
            svm.GetSupportVectors().CopyTo(svmSV);
            for (int i = 0; i < hogXml.alpha.Length; i++)
            {
                svmAlpha[0, i] = (float)hogXml.alpha[i];
            }
            // A 1×r row times the r×c matrix gives a 1×c row, the negated alpha-weighted sum of
            // the support vectors; with one support vector and alpha 1 it is simply that vector
            // negated.
            svmResult = (-1) * svmAlpha * svmSV;
            // SetSVMDetector takes the c weights followed by the bias, so the array has c + 1
            // entries with rho last; for c = 3780 it holds 3781 values.
            float[] Myresult = new float[c + 1];
            for (int i = 0; i < c; i++)
            {
                Myresult[i] = svmResult[0, i];
            }
            Myresult[Myresult.Length - 1] = (float)hogXml.rho;
            try
            {
                // Nine orientation bins; window, block, stride and cell sizes come from the static
                // config fields, and errors while building the descriptor or loading the weights
                // land in the catch.
                hogDes = new HOGDescriptor(new Size(winW, winH), new Size(blockW, blockH), new Size(strideW, strideH), new Size(cellW, cellH), 9, 1, -1, 0.2, true);
                hogDes.SetSVMDetector(Myresult);
            }
            catch (Exception ex)
            {
                errMessage = ex.Message;
                return isInit;
            }
            isInit = true;
            return isInit;
        }

        /// <summary>
        /// Builds the same weight vector as InitHogDetect(string), but hands the descriptor back
        /// through the out parameter and touches neither isInit nor hogDes. On a descriptor failure
        /// hog is null and the result false; failures while reading the files propagate to the
        /// caller.
        /// </summary>
        private static bool _initHogDetect(string xmlFileName, out HOGDescriptor hog)
        {
            loadHogXml hogXml = new loadHogXml(xmlFileName);
            SVM svm = new SVM();
            FileStorage read = new FileStorage(xmlFileName, FileStorage.Mode.Read);
            svm.Read(read.GetFirstTopLevelNode());
            svm.GetSupportVectors();
            int r = svm.GetSupportVectors().Height;
            int c = svm.GetSupportVectors().Width;
            Matrix<float> svmAlpha = new Matrix<float>(1, r);
            Matrix<float> svmSV = new Matrix<float>(r, c);
            Matrix<float> svmResult = new Matrix<float>(1, c);
            svm.GetSupportVectors().CopyTo(svmSV);
            for (int i = 0; i < hogXml.alpha.Length; i++)
            {
                svmAlpha[0, i] = (float)hogXml.alpha[i];
            }
            svmResult = (-1) * svmAlpha * svmSV;
            float[] Myresult = new float[c + 1];
            for (int i = 0; i < c; i++)
            {
                Myresult[i] = svmResult[0, i];
            }
            Myresult[Myresult.Length - 1] = (float)hogXml.rho;
            try
            {
                hog = new HOGDescriptor(new Size(winW, winH), new Size(blockW, blockH), new Size(strideW, strideH), new Size(cellW, cellH), 9, 1, -1, 0.2, true);
                hog.SetSVMDetector(Myresult);
            }
            catch (Exception)
            {
                hog = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds one descriptor per sample group from files named s1_HogFeatures.xml up to
        /// sN_HogFeatures.xml, resolved against the working directory; num = 2 reads the s1_ and
        /// s2_ files. sampleTypes is set before loading, so after an early false it still equals
        /// num while later hogs entries stay null. Exceptions from any file are logged and reported
        /// as false.
        /// </summary>
        public static bool InitHogDetect(int num)
        {
            sampleTypes = num;
            // sampleList gets one slot more than there are groups; each group's entry is numbered
            // from 1 and the extra last slot stays null.
            sampleList = new sampleInfo[sampleTypes + 1];
            hogs = new HOGDescriptor[sampleTypes];
            try
            {
                for (int similarType = 0; similarType < sampleTypes; similarType++)
                {
                    string xmlFileName = "s" + (similarType + 1).ToString() + "_" + "HogFeatures.xml";
                    if (sampleList[similarType] == null)
                    {
                        sampleList[similarType] = new sampleInfo("", similarType + 1, "");
                    }
                    // The out argument of _initHogDetect replaces this instance straight away.
                    hogs[similarType] = new HOGDescriptor();
                    // A failed descriptor leaves a null entry, so the whole init reports failure.
                    if (!_initHogDetect(xmlFileName, out hogs[similarType]))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("初始化HOG算子", "样本组=" + num.ToString(), ex.Message);
                return false;
            }

            return true;
        }
        #endregion

        #region 变量
        /// <summary>
        /// Guards InitHogDetect(string) only; InitHogDetect(int) neither reads nor sets it.
        /// </summary>
        private static bool isInit = false;

        /// <summary>
        /// These static initializers read the settings once, before the class is first used; a
        /// missing key gives 0 because Convert maps null to 0.
        /// </summary>
        static int winW = Convert.ToInt32(ConfigurationManager.AppSettings["WinW"]);
        static int winH = Convert.ToInt32(ConfigurationManager.AppSettings["WinH"]);
        static int blockW = Convert.ToInt32(ConfigurationManager.AppSettings["BlockW"]);
        static int blockH = Convert.ToInt32(ConfigurationManager.AppSettings["BlockH"]);
        static int strideW = Convert.ToInt32(ConfigurationManager.AppSettings["StrideW"]);
        static int strideH = Convert.ToInt32(ConfigurationManager.AppSettings["StrideH"]);
        static int cellW = Convert.ToInt32(ConfigurationManager.AppSettings["CellW"]);
        static int cellH = Convert.ToInt32(ConfigurationManager.AppSettings["CellH"]);
        static string xmlFileName = ConfigurationManager.AppSettings["HOGXmlFile"];
        static double threshold = Convert.ToDouble(ConfigurationManager.AppSettings["threshold"]);

        /// <summary>
        /// Number of descriptors HogDetect loops over: 1 after InitHogDetect(string), num after
        /// InitHogDetect(int), and 0 before either, in which case detection returns only
        /// placeholders.
        /// </summary>
        static int sampleTypes;
        private static sampleInfo[] sampleList;
        private static HOGDescriptor[] hogs;
        private static HOGDescriptor hogDes;                     /* 实例化HogDescriptor类 */

        #endregion

    }


    /// <summary>
    /// Reads the bias rho and the alpha weights from a saved SVM model's XML by searching the whole
    /// tree for elements by name.
    /// </summary>
    class loadHogXml
    {
        public double[] alpha;
        public double rho;

        private System.Xml.XmlDocument doc;
        private System.IO.StreamReader sr;

        private int sv_count;
        private string alpha_str;
        public loadHogXml(string xmlFileName)
        {
            doc = new System.Xml.XmlDocument();
            // With no resolver, loading does not fetch external resources the document refers to.
            doc.XmlResolver = null;

            doc.Load(xmlFileName);
            System.Xml.XmlNode root = doc.DocumentElement;
            // Order matters: getAlpha needs alpha_str and sv_count from the two searches before
            // it. A missing rho or sv_count element leaves 0, and a missing alpha element leaves
            // alpha_str null.
            get_rho(root);
            getAlpha_str(root);
            getSv_count(root);
            getAlpha();
        }

        /// <summary>
        /// Depth-first search where the name test is on the node being visited and sits inside the
        /// loop over its children, so it only fires for elements with content such as a text node.
        /// A match returns only from that level and the parent goes on with its next children, so
        /// if several elements are named rho the last in document order wins.
        /// </summary>
        public void get_rho(System.Xml.XmlNode nodes)
        {
            if (nodes.HasChildNodes)
            {
                foreach (System.Xml.XmlNode node in nodes.ChildNodes)
                {
                    if (nodes.Name == "rho")
                    {
                        rho = double.Parse(nodes.InnerText);
                        return;
                    }
                    get_rho(node);
                }
            }
        }

        /// <summary>
        /// Same search as get_rho; InnerText keeps the element's line breaks and spacing, which
        /// getAlpha relies on.
        /// </summary>
        public void getAlpha_str(System.Xml.XmlNode nodes)
        {
            if (nodes.HasChildNodes)
            {
                foreach (System.Xml.XmlNode node in nodes.ChildNodes)
                {
                    if (nodes.Name == "alpha")
                    {
                        alpha_str = nodes.InnerText;
                        return;
                    }
                    getAlpha_str(node);
                }
            }
        }

        /// <summary>
        /// Same search as get_rho; the count found sets how many alpha values getAlpha reads.
        /// </summary>
        public void getSv_count(System.Xml.XmlNode nodes)
        {
            if (nodes.HasChildNodes)
            {
                foreach (System.Xml.XmlNode node in nodes.ChildNodes)
                {
                    if (nodes.Name == "sv_count")
                    {
                        sv_count = int.Parse(nodes.InnerText);
                        return;
                    }
                    getSv_count(node);
                }
            }
        }

        public void getAlpha()
        {
            // The text is wrapped in a stream so it can be read back line by line.
            byte[] array = System.Text.Encoding.ASCII.GetBytes(alpha_str);
            System.IO.MemoryStream ms = new System.IO.MemoryStream(array);
            sr = new System.IO.StreamReader(ms);
            alpha = new double[sv_count];
            // Everything before the first line break is discarded unread.
            sr.ReadLine();
            int i = 0;
            while (true)
            {
                string str = sr.ReadLine();
                // Blank lines are skipped, values are split on single spaces and empty tokens from
                // repeated spaces are ignored. Reading stops once sv_count values are stored,
                // checked after each line; if the text ends first, ReadLine returns null and Split
                // throws.
                if (str == "")
                {
                    continue;
                }

                   
                string[] strArray = str.Split(' ');
                foreach (string itemStr in strArray)
                {
                    if (itemStr != "")
                    {
                             alpha[i] = double.Parse(itemStr);
                        i++;
                    }


                }


                if (i == sv_count)
                {
                    break;
                }
            }

        }

        public void getSupportVectors()
        {

        }

    }
}
