/*
 * Copies SaveData.asset from a platform-specific source path to an output path the first time it
 * is needed. The Instance getter creates one shared object on first access and runs Init, which
 * picks both paths from XmlOperation according to Application.platform. StartLoad then makes sure
 * the persistent Data folder exists and performs the copy, returning whether the file is
 * available.
 */
using System.IO;
using UnityEngine;

public class AssetDataOperation
{

	private static AssetDataOperation _instance;
	public string streamPath;
	public string dataOutPath;

	public static AssetDataOperation Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AssetDataOperation();
				_instance.Init();
			}

			return _instance;
		}

	}

	void Init()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			streamPath = XmlOperation.streamXmlPath;
			dataOutPath = XmlOperation.dataOutXmlPath;
		} else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXEditor)
				   {
					   streamPath = "file://" + XmlOperation.streamXmlPath;
					   dataOutPath = XmlOperation.dataOutXmlPath;
				   }
	}

	public bool StartLoad()
	{
		CheckDataFolder();

		return ReadXmlWithNameOnYield("SaveData.asset", streamPath,dataOutPath);
	}

	//检测目标文件夹是否存在，如果没有就新建一个
	private void CheckDataFolder()
	{
		string path = Application.persistentDataPath + Path.AltDirectorySeparatorChar + "Data";
		if (!Directory.Exists(path))
		{
			Directory.CreateDirectory(path);
		}
	}

	/// <summary>
	/// 根据文件名读文件，但是有等待，以供更多的操作
	/// </summary>
	/// <param name="fileName"></param>
	/// <returns></returns>
	bool ReadXmlWithNameOnYield(string fileName, string streamPath, string dataOutPath)
	{
		string path = dataOutPath + fileName;
		string sPath = streamPath + fileName;
		// An existing output file is never overwritten, and the method returns true for it
		// straight away.
		if (!File.Exists(path))
		{
			using (WWW www = new WWW(sPath))
			{
				float waitTimer = 0;
				waitTimer = Time.realtimeSinceStartup;
				float overTime = 5;
				// The loop polls the request without yielding, so the call blocks the frame until
				// the download finishes or 5 seconds of real time pass.
				while (!www.isDone)
				{
					if (Time.realtimeSinceStartup - waitTimer > overTime)
					{
						Debug.Log("下载本地数据失败");
						return false;
					}
				}

				// Only a finished request with no error writes the downloaded bytes; any error is
				// logged and reported as false.
				if (www.isDone && string.IsNullOrEmpty(www.error))
				{

					File.WriteAllBytes(path, www.bytes);
					
					return true;

				}
				else
				{
					Debug.Log(string.Format("Done: {0},Errer: {1}", www.isDone, www.error));
					return false;
				}
			}
		}

		return true;

	}



}
