// Stand-in for the gallery capture plug-in (SampleClasses): photos go to a Gallery folder in the persistent folder.
using System;
using System.IO;
using UnityEngine;

namespace SampleClasses
{
    public class CaptureAndSave : MonoBehaviour
    {
        public GameObject refreshGalleryPrefab;

        public void SaveTextureToGallery(Texture2D texture)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Gallery")).FullName;
            string path = Path.Combine(folder, "Photo_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff") + ".png");
            File.WriteAllBytes(path, texture.EncodeToPNG());
            Debug.Log("Saved to gallery: " + path);
        }
    }

    /// <summary>The device's media scan: prints the path.</summary>
    public class RefreshGalleryWrapper : MonoBehaviour
    {
        public void RefreshGallery(string path) { Debug.Log("Gallery refresh: " + path); }
    }
}
