using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace Assets.Scripts.Tallerel.Sharing
{
    public static class ScreenshotTool
    {
        /// <summary>
        /// Captures the screen once the frame is drawn and saves it as a PNG under the app's data
        /// folder, then calls done.
        /// </summary>
        public static IEnumerator TakeScreenShot(string fileName, Action done)
        {
            yield return new WaitForEndOfFrame();

            var texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            texture.Apply();
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, fileName), texture.EncodeToPNG());

            if (done != null)
                done();
        }
    }
}
