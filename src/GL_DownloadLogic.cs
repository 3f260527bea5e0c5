/*
 * Downloads the advert video from a URL inside a coroutine hosted by the small-ad manager's
 * MonoBehaviour. On success it writes the bytes to a fixed file under persistentDataPath and tells
 * the window-ad object. Init must run before DownloadVideo, because DownloadVideo builds its
 * FileInfo from _filePath.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;


public class GL_DownloadLogic
{
    public string _filePath;
    private FileInfo _file;

    public void Init(string path)
    {
        _filePath = Application.persistentDataPath + "/" + path;
    }

    public void DownloadVideo(string path)
    {
        // The target file is fixed when the request starts. CreateFile later writes to this
        // object, so changing _filePath mid-download does not redirect the write.
        _file = new FileInfo(_filePath);
        Singleton.Instance.m_SmallAdMgr.StartCoroutine(DownFile(path));
    }

    private IEnumerator DownFile(string url)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.SendWebRequest();

            // On a network or HTTP error it only logs: no file is written and
            // VideoDownloadSuccessful is not called.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.LogError("~~~广告视频下载成功");
                byte[] bytes = www.downloadHandler.data;
                CreateFile(bytes);
                Singleton.Instance.m_SmallAdMgr.m_WindowAD.VideoDownloadSuccessful();
            }
        }
    }

    private void CreateFile(byte[] bytes)
    {
        // FileInfo.Create truncates any existing file, so a new download replaces the previous
        // video at the same path.
        FileStream stream = _file.Create();
        stream.Write(bytes, 0, bytes.Length);
        stream.Close();
        stream.Dispose();
    }

    public bool IsFileExist()
    {
        return File.Exists(_filePath);
    }
}
