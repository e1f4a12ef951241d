// Stand-in for the device's native share sheet: logs the text and saves the image to a file.
using System.IO;
using UnityEngine;

namespace net.priririx.lines2k
{
    public class FMNativeUtils
    {
        private static FMNativeUtils instance;

        public static FMNativeUtils Instance
        {
            get { return instance ?? (instance = new FMNativeUtils()); }
        }

        public void OpenShareDialog(string text, string subject, Texture2D image)
        {
            string path = Path.Combine(Application.persistentDataPath, "share.png");
            File.WriteAllBytes(path, image.EncodeToPNG());
            Debug.Log("[Share] " + subject + " " + text + " (image " + path + ")");
        }
    }
}
