using UnityEngine;
using System;
using System.IO;

namespace Skeletomb
{
	public static class PlatformShareImage
	{
		const string ShareText = "#Skeletomb";

		public static void ShareImage(Texture2D image)
		{
			byte[] data = image.EncodeToPNG();
			ShareImage(data, FilePrefix + DateTime.Now.ToString("-yyyy-MM-dd-HHmmss") + ".png", "image/png");
		}

		public static void ShareGif(byte[] data)
		{
			ShareImage(data, FilePrefix + DateTime.Now.ToString("-yyyy-MM-dd-HHmmss") + ".gif", "image/gif");
		}

		const string FilePrefix = "SkeletombScreenshot";

		public static void ShareImage(byte[] data, string path, string imageType)
		{
			string dataPath = Application.persistentDataPath; // /var/mobile/Containers/Data/Application/2763292F-8909-44F0-9C52-48272EDEAC77/Documents/
			#if UNITY_EDITOR
			dataPath = "/Users/WelvoVan/Desktop/Screenshots/";
			#endif

            //save screenshot in folder
			if (!Directory.Exists(dataPath))
			{
				Directory.CreateDirectory(dataPath);
			}

			foreach (var f in Directory.GetFiles(dataPath, FilePrefix+"*"))
			{
				var file = System.IO.Path.Combine(dataPath, f);
                Debug.Log("Deleting "+file);
                File.Delete(file);
            }

			var savePath = System.IO.Path.Combine(dataPath, path);
            Debug.Log("ShareImage: " + savePath);
            File.WriteAllBytes(savePath, data);

            //call share dialog on platform
            #if UNITY_ANDROID
			if (!Application.isEditor)
			{
				AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");

				AndroidJavaClass intentClassClass = new AndroidJavaClass("android.content.Intent");
				AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");

				intentObject.Call<AndroidJavaObject>("setAction", intentClassClass.GetStatic<string>("ACTION_SEND"));
				AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
				AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + savePath);
				intentObject.Call<AndroidJavaObject>("putExtra", intentClassClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
				intentObject.Call<AndroidJavaObject>("putExtra", intentClassClass.GetStatic<string>("EXTRA_TEXT"), ShareText);
				intentObject.Call<AndroidJavaObject>("setType", imageType); // image
				AndroidJavaClass clipClassClass = new AndroidJavaClass("android.content.ClipData");
				AndroidJavaObject clipObject = clipClassClass.CallStatic<AndroidJavaObject>("newRawUri", ShareText, uriObject);
				intentObject.Call("setClipData", clipObject);
				intentObject.Call<AndroidJavaObject>("setFlags", intentClassClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION"));

				currentActivity.Call("startActivity", intentObject);
			}
            #endif
		}
	}
}
