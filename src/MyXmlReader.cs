/*
 * Copies the game's XML data files from the platform's streaming location into a persistent Data
 * folder on first run, then announces that they are ready. Init starts one coroutine per file, and
 * each coroutine reports to CheckReadOver. CheckReadOver counts down from five and, once all
 * copies finish without error, sends SaveDataFileReadOver and sets XmlOperation.isLoaded, so any
 * later instance destroys itself in Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MyXmlReader : MonoBehaviour, IMsgSender {

    public static MyXmlReader instance = null;

    bool errer = false;
    /// <summary>
    /// Must equal the number of coroutines Init starts.
    /// </summary>
    int count = 5;

    void Awake()
    {
        if (XmlOperation.isLoaded)
        {
            Destroy(gameObject);
            return;
        }
        else {
            instance = this;
        }
        
    }

    public void Init()
    {
        string streamPath = null;
        string dataOutPath = null;

        if (Application.platform == RuntimePlatform.Android)
        {
            streamPath = XmlOperation.streamXmlPath; //Android下不能加上"file://"，不知道为什么？相对路径
            dataOutPath = XmlOperation.dataOutXmlPath;

        }
        else if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.IPhonePlayer
            ||Application.platform == RuntimePlatform.OSXEditor) 
        {
            streamPath = "file://" + XmlOperation.streamXmlPath;
            dataOutPath = XmlOperation.dataOutXmlPath;
        }
 

        CheckDataFolder();
        // A coroutine runs synchronously until its first yield, so a file that already exists
        // reports back during this call.
        StartCoroutine(ReadXmlWithNameOnYield("LevelData.xml", streamPath, dataOutPath, CheckReadOver));
        StartCoroutine(ReadXmlWithNameOnYield("MonitorData.xml", streamPath, dataOutPath, CheckReadOver));
        StartCoroutine(ReadXmlWithNameOnYield("MonitorData2.xml", streamPath, dataOutPath, CheckReadOver));
        StartCoroutine(ReadXmlWithNameOnYield("SaveData.xml", streamPath, dataOutPath, CheckReadOver));
        StartCoroutine(ReadXmlWithNameOnYield("SettingData.xml", streamPath, dataOutPath, CheckReadOver));

    }

    static void CheckDataFolder()
    {
        // AltDirectorySeparatorChar is '/', which gives persistentDataPath + "/Data".
        string path = Application.persistentDataPath + System.IO.Path.AltDirectorySeparatorChar + "Data";
        if (!System.IO.Directory.Exists(path))
        {
            System.IO.Directory.CreateDirectory(path);
            System.Console.WriteLine(path + " Data文件夹 创建成功!");
        }
    }

    void CheckReadOver(string fileNmae)
    {
        count -= 1;
        // Once any file has failed, the remaining copies are stopped and the ready message is
        // never sent.
        if (count <= 0 && !errer)
        {
            XmlOperation.isLoaded = true;
            QMsgDispatcher.SendGlobalMsg(this, MsgName.SaveDataFileReadOver);
        }
        else if(errer)
        {
            StopAllCoroutines();
            Debug.Log("StopAllCoroutines");
            
        }
    }

    IEnumerator ReadXmlWithNameOnYield(string fileName,string streamPath ,string dataOutPath ,System.Action<string> ac)
    {

        string dataOut = dataOutPath + fileName;
        string xml = streamPath + fileName;


        // Only a missing copy is fetched; an existing file is never overwritten.
        if (!System.IO.File.Exists(dataOut))
        {
            using (WWW www = new WWW(xml))
            {
                yield return www;

                if (www.isDone && string.IsNullOrEmpty(www.error))
                {
                    System.IO.File.WriteAllBytes(dataOut, www.bytes);
                }else
                {
                    errer = true;
                    Debug.Log(string.Format("Done: {0},Errer: {1}",www.isDone,www.error));
                }
            }

        }

        if (ac != null)
        {
            // Runs on both success and failure, after errer has been set, so CheckReadOver sees an
            // error from this same file.
            ac.Invoke(fileName);
        }
    }
}
