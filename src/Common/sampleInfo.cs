/*
 * Holds one sample group: its serial, a display name, and the files found in a directory.
 */
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace AiVideoSystem.Common
{
    public class sampleInfo
    {
        public string sampleName { get; set; }
        public int sampleSerial { get; set; }
        public int sampleCount;
        public DirectoryInfo sampleDir;
        public FileInfo[] sampleFiles;
        public sampleInfo(string dir, int serial, string name = "")
        {
            sampleSerial = serial;
            // An empty name becomes "样本组" followed by the serial, so serial 3 gives "样本组3".
            if (name == "")
            {
                sampleName = "样本组" + serial.ToString();
            }
            else
            {
                sampleName = name;
            }
            if (dir != "")
            {
                // GetDirectoryName takes the parent of the given path, so a file path C:\s\a.jpg
                // lists C:\s. Only top-level files are counted, and an empty dir leaves both
                // fields null and the count at 0.
                sampleDir = new DirectoryInfo(Path.GetDirectoryName(dir));
                sampleFiles = sampleDir.GetFiles();
                sampleCount = sampleFiles.Length;
            }
        }
    }
}
