/*
 * Keeps a local copy of the news feed manifest and its images in persistentDataPath. On Awake,
 * NewsFeedDownloader creates a persistent object carrying NewsFeedDownloadRoutine, whose own Awake
 * starts the download. The download fetches the server manifest and deletes the old icons and
 * images if it changed. It then fetches every icon and image through a temp file, writes the new
 * manifest and destroys itself. DidUpdateNews is raised whenever an image is actually downloaded,
 * and NewsFeedLoader reads the manifest written here.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class NewsFeedDownloader : MonoBehaviour
{
    private GameObject _newsDownloader;

    /// <summary>
    /// Persisted through DataMaskManager as 1 or 0 under "UpdatedNews", and any stored value other
    /// than 1 reads as false. Code here only ever sets it to true.
    /// </summary>
    public static bool DidUpdateNews
    {
        get
        {
            return DataMaskManager.GetDecryptedInt("UpdatedNews", 0) == 1;
        }
        set
        {
            DataMaskManager.SetEncryptedInt("UpdatedNews", value == true ? 1 : 0);
        }
    }

    private void Awake()
    {
        StartDownloader();
    }

    private void StartDownloader()
    {
        // The guard is per instance, so each NewsFeedDownloader that wakes up creates its own
        // downloader object.
        if (_newsDownloader != null)
        { return; }
        _newsDownloader = new GameObject("CustomNewsDownloader");
        DontDestroyOnLoad(_newsDownloader);
        // Adding the component runs its Awake, which starts the download on that object.
        var t = _newsDownloader.AddComponent<NewsFeedDownloadRoutine>();
    }
}

public class NewsFeedDownloadRoutine : MonoBehaviour
{
    public static readonly string JSON_FILENAME = "newsdata.json";
    public static readonly string JSON_ICON     = "icon";
    public static readonly string JSON_IMG      = "image";
    public static readonly string JSON_MSG      = "message";
    public static readonly string JSON_LINK     = "link";
    public static readonly string SERVER_URL    = "https://files.example/agentaliens/news/";

    public static readonly string TEMP_PREFIX   = "temp_";

    public static string localPath
    {
        get { return Application.persistentDataPath + "/"; }
    }

    public static string localManifestPath
    {
        get
        {
            return Application.persistentDataPath + "/" + JSON_FILENAME;
        }
    }

    private void Awake()
    {
        StartCoroutine(DownloadAndUpdateFiles());
    }

    private IEnumerator DownloadAndUpdateFiles()
    {
        yield return new UnityEngine.WaitForEndOfFrame();
        WWW www = new WWW(SERVER_URL + JSON_FILENAME);
        // Wait for www to complete.
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("[NewsFeed] Failed to download manifest: " + www.error);
            yield break;
        }

        // If missing, create an empty local manifest.
        if (!System.IO.File.Exists(localManifestPath))
        {
            // An empty manifest marks a first run: it never equals a downloaded manifest, and the
            // Length check below skips deleting old files for it.
            System.IO.File.WriteAllText(localManifestPath, "");
        }

        string contentString = www.text;
        string oldContentString = System.IO.File.ReadAllText(localManifestPath);

        List<object> jsonText = Json.Deserialize(contentString) as List<object>;
        if (jsonText == null)
        {
            Debug.LogError("[NewsFeed] Invalid manifest: " + contentString);
            yield break;
        }

        Debug.Log("[NewsFeed] Server Manifest: " + contentString);

        if (contentString == oldContentString)
        {
            Debug.Log("[NewsFeed] Manifests are identical");
        }
        else if(oldContentString.Length > 0)
        {
            // Each old entry's icon and image are deleted so they are fetched again; names that
            // fail isLocalFile are left alone.
            List<object> json = Json.Deserialize(oldContentString) as List<object>;

            for (int i = 0; i < json.Count; i++)
            {
                var jsonNode = json[i] as Dictionary<string, object>;
                try
                {
                    string oldIcon = jsonNode[JSON_ICON] as string;
                    if (isLocalFile(oldIcon))
                    {
                        System.IO.File.Delete(localPath + oldIcon);
                    }
                    string oldImage = jsonNode[JSON_IMG] as string;
                    if (isLocalFile(oldImage))
                    {
                        System.IO.File.Delete(localPath + oldImage);
                    }
                }
                catch(FileNotFoundException)
                {
                }
            }
        }

        // For each entry, the icon and then the image are downloaded to a temp name and copied
        // into place before the next request starts.
        for (int i = 0; i < jsonText.Count; i++)
        {
            var jsonNode = jsonText[i] as Dictionary<string, object>;

            object currentIcon = jsonNode[JSON_ICON];
            yield return StartCoroutine(downloadImage(currentIcon as string));
            yield return StartCoroutine(renameTemp(currentIcon as string));

            object currentImage = jsonNode[JSON_IMG];
            yield return StartCoroutine(downloadImage(currentImage as string));
            yield return StartCoroutine(renameTemp(currentImage as string));
        }

        Debug.Log("[NewsFeed] Finished downloading all files.");
        // The manifest is replaced only after all downloads, so an interrupted run leaves the
        // previous manifest as the local copy.
        System.IO.File.WriteAllText(localManifestPath, contentString);
        Debug.Log("[NewsFeed] Finished updating all files.");

        // Destroys the host object created by NewsFeedDownloader, and this component with it.
        Destroy(this.gameObject);
        yield break;
    }

    /// <summary>
    /// The name must resolve to a path strictly below localPath, so null, empty and "../" names
    /// fail.
    /// </summary>
    private static bool isLocalFile(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return false;
        }
        string basePath = Path.GetFullPath(localPath);
        string fullPath = Path.GetFullPath(localPath + fileName);
        return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, System.StringComparison.Ordinal);
    }

    IEnumerator downloadImage(string path)
    {
        if (!isLocalFile(path) || !isLocalFile(TEMP_PREFIX + path))
        {
            Debug.LogError("[NewsFeed] Invalid image file name: " + path);
            yield break;
        }
        // Only missing files are downloaded, so DidUpdateNews stays unchanged when every image is
        // already present.
        if (!System.IO.File.Exists(localPath + path))
        {
            WWW imageWWW = new WWW(SERVER_URL + path);
            yield return imageWWW;
            if (imageWWW.error != null)
            {
                Debug.LogError("[NewsFeed] Failed to download image: " + path);
                yield break;
            }
            Debug.Log("[NewsFeed] Downloaded image: " + path);
            // Stored as a PNG re-encoded from the decoded texture; renameTemp then copies it to
            // the final name.
            System.IO.File.WriteAllBytes(localPath + TEMP_PREFIX + path, imageWWW.texture.EncodeToPNG());
            Debug.Log("[NewsFeed] Finished downloading: " + path);
            NewsFeedDownloader.DidUpdateNews = true;
        }
        else
        {
            Debug.Log("[NewsFeed] Image exists: " + path);
        }
    }

    IEnumerator renameTemp(string path)
    {
        // A missing temp file means the download failed or was skipped, so nothing is copied.
        if (isLocalFile(path) && isLocalFile(TEMP_PREFIX + path) && System.IO.File.Exists(localPath + TEMP_PREFIX + path))
        {
            System.IO.File.WriteAllBytes(localPath + path, System.IO.File.ReadAllBytes(localPath + TEMP_PREFIX + path));
            System.IO.File.Delete(localPath + TEMP_PREFIX + path);
        }
        yield return new WaitForEndOfFrame();
    }
}
