/*
 * Shows a rotating banner ad whose images and manifest are kept in persistentDataPath and
 * refreshed from serverURL. OnEnable makes sure a local manifest exists and starts the background
 * download. If showInterval minutes have passed since the last display, it picks the manifest
 * entry after the last one shown and starts LoadSprite. The download coroutine runs on a
 * persistent CustomAdDownloader object but reports back through this instance's
 * _downloaderFinished flag, which LoadSprite polls before reading any file. A fresh manifest is
 * written only after its images are fetched, so it takes effect on a later OnEnable.
 */
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CustomAd : MonoBehaviour
{
    /// <summary>
    /// Name of the manifest both on the server, where it is appended to serverURL, and in
    /// persistentDataPath.
    /// </summary>
    public static readonly string JSON_FILENAME = "addata.json";
    /// <summary>
    /// PlayerPrefs keys for the time of the last display and the file name of the last ad shown.
    /// </summary>
    public static readonly string LASTSHOWN_KEY = "lastshown";
    public static readonly string LASTSHOWN_FILE = "lastshownfile";
    /// <summary>
    /// Manifest keys: BTN_KEY names the x icon image file, and BTNOFFSET_KEY holds a two-element
    /// list of number strings for its position.
    /// </summary>
    public static readonly string BTN_KEY       = "xicon";
    public static readonly string BTNOFFSET_KEY = "xiconoffset";

    /// <summary>
    /// Downloads are written under this prefix first and copied to the real name by renameTemp.
    /// </summary>
    public static readonly string TEMP_PREFIX = "temp_";

    /// <summary>
    /// Static, so the check in StartDownloader covers every CustomAd instance; it holds the
    /// persistent host object while a download runs.
    /// </summary>
    public static GameObject _customAdDownloader;

    /// <summary>
    /// Manifest key holding the ad image file name; jsonLinkIndex below holds the URL opened on
    /// click.
    /// </summary>
    private string jsonFilenameIndex
    {
        get { return "afilename"; }
    }
    private string jsonLinkIndex {
        get { return "alink"; }
    }

    private string localPath
    {
        get { return Application.persistentDataPath + "/"; }
    }
    private string localManifestPath
    {
        get
        {
            return Application.persistentDataPath + "/" + JSON_FILENAME;
        }
    }

    /// <summary>
    /// File names are appended directly to this value, so it has to end with a path separator.
    /// </summary>
    public string serverURL;
    /// <summary>
    /// Minimum number of minutes between two displays, compared with the minutes elapsed since the
    /// time stored under LASTSHOWN_KEY.
    /// </summary>
    public float showInterval;

    public GameObject       parentObject;
    public CustomAdButton   button;
    public Image            buttonImage;

    /// <summary>
    /// Set false at the start of OnEnable and true only once a sprite load has been started.
    /// </summary>
    public bool WillDisplayAd;

    /// <summary>
    /// Polled by LoadSprite; the download coroutine sets it true on every exit path.
    /// </summary>
    private bool _downloaderFinished;

    public void StartDownloader()
    {
        // While a host object exists, a second call returns here and leaves _downloaderFinished as
        // OnEnable set it.
        if (_customAdDownloader != null)
        { return; }
        _downloaderFinished = false;
        _customAdDownloader = new GameObject("CustomAdDownloader");
        DontDestroyOnLoad(_customAdDownloader);
        var t = _customAdDownloader.AddComponent<CustomAdDownloader>();
        // The coroutine is started on the host component so it keeps running when this object is
        // disabled or the scene changes, while still using this instance's fields.
        t.StartCoroutine(DownloadAndUpdateFiles());
    }

    private IEnumerator DownloadAndUpdateFiles()
    {
        yield return null;
        WWW www = new WWW(serverURL + JSON_FILENAME);
        // Wait for www to complete.
        yield return www;
        if (www.error != null)
        {
            Debug.LogError("[CustomAd] Failed to download manifest: " + www.error);
            _downloaderFinished = true;
            yield break;
        }

        // If missing, copy to local files.
        if (!System.IO.File.Exists(localManifestPath))
        {
            // A missing local manifest is seeded from the bundled resources so the comparison
            // below has a file to read.
            InitFiles(localManifestPath);
        }

        yield return new UnityEngine.WaitForEndOfFrame();

        var downloader = _customAdDownloader.GetComponent<CustomAdDownloader>();

        string contentString = www.text;
        string oldContentString = System.IO.File.ReadAllText(localManifestPath);

        List<object> jsonImages = Json.Deserialize(contentString) as List<object>;
        if (jsonImages == null)
        {
            Debug.LogError("[CustomAd] Invalid manifest: " + contentString);
            _downloaderFinished = true;
            yield break;
        }

        Debug.Log("[CustomAd] Server Manifest: " + contentString);

        // An identical manifest keeps existing files; the loop below still checks each entry but
        // skips files already on disk.
        if (contentString == oldContentString)
        {
            Debug.Log("[CustomAd] Manifests are identical");
        }
        else
        {
            List<object> oldInfoFile =  Json.Deserialize(oldContentString) as List<object>;

            // When the manifest changed, every file named under afilename in the old manifest is
            // deleted so downloadImage fetches it again. The x icons listed in the old manifest
            // are not deleted.
            for (int index = 0; index < oldInfoFile.Count; index++)
            {
                // Delete file
                var jsonData = oldInfoFile[index] as Dictionary<string, object>;
                var fileName = jsonData[jsonFilenameIndex];
                if (isLocalFile(fileName as string))
                {
                    System.IO.File.Delete(localPath + fileName);
                }
            }
        }
        _downloaderFinished = false;

        // Entries that are not JSON objects are skipped. For each entry, the ad image and then its
        // x icon are downloaded to a temp file and copied into place, one after another.
        for (int i = 0; i < jsonImages.Count; i++)
        {
            var jsonNode = jsonImages[i] as Dictionary<string, object>;
            if (jsonNode == null)
            {
                continue;
            }
            object fileObj, iconObj;
            jsonNode.TryGetValue(jsonFilenameIndex, out fileObj);
            jsonNode.TryGetValue(BTN_KEY, out iconObj);

            yield return downloader.StartCoroutine(downloadImage(fileObj as string));
            yield return downloader.StartCoroutine(renameTemp(fileObj as string));

            yield return downloader.StartCoroutine(downloadImage(iconObj as string));
            yield return downloader.StartCoroutine(renameTemp(iconObj as string));
        }

        Debug.Log("[CustomAd] Finished downloading all files.");
        // Writing the server manifest last means a run cut short leaves the old manifest as the
        // local copy.
        System.IO.File.WriteAllText(localManifestPath, contentString);
        Debug.Log("[CustomAd] Finished updating all files.");

        _downloaderFinished = true;

        Destroy(_customAdDownloader);
        yield break;
    }
    /// <summary>
    /// Accepts a name only if it resolves to a path strictly inside localPath. With localPath
    /// "/data/", "ad1.png" gives "/data/ad1.png" and passes, while "../ad1.png" resolves to
    /// "/ad1.png" and fails. Null, empty and names resolving to the folder itself also fail.
    /// </summary>
    private bool isLocalFile(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
        {
            return false;
        }
        string basePath = Path.GetFullPath(localPath);
        string fullPath = Path.GetFullPath(localPath + fileName);
        return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
    }
    IEnumerator downloadImage(string path)
    {
        // Both the final name and the temp name must pass, since both are written under localPath.
        if (!isLocalFile(path) || !isLocalFile(TEMP_PREFIX + path))
        {
            Debug.LogError("[CustomAd] Invalid image file name: " + path);
            yield break;
        }
        // An existing file is kept as it is, so new image content under an unchanged name is not
        // fetched unless the manifest-change step deleted the file.
        if (!System.IO.File.Exists(localPath + path))
        {
            WWW imageWWW = new WWW(serverURL + path);
            yield return imageWWW;
            if (imageWWW.error != null)
            {
                Debug.LogError("[CustomAd] Failed to download image: " + path);
                yield break;
            }
            Debug.Log("[CustomAd] Downloaded image: " + path);
            // The texture is re-encoded as PNG whatever format the server sent and written under
            // the temp name; renameTemp then copies it into place.
            System.IO.File.WriteAllBytes(localPath + TEMP_PREFIX + path, imageWWW.texture.EncodeToPNG());
        }
        else
        {
            Debug.Log("[CustomAd] Image Exists: " + path);
        }
    }
    IEnumerator renameTemp(string path)
    {
        // Does nothing when the download failed or was skipped, because then no temp file exists.
        if (isLocalFile(path) && isLocalFile(TEMP_PREFIX + path) && System.IO.File.Exists(localPath + TEMP_PREFIX + path))
        {
            System.IO.File.WriteAllBytes(localPath + path, System.IO.File.ReadAllBytes(localPath + TEMP_PREFIX + path));
            System.IO.File.Delete(localPath + TEMP_PREFIX + path);
        }
        yield return new WaitForEndOfFrame();
    }

    void OnEnable()
    {
        WillDisplayAd = false;
        string localManifest = localManifestPath;
        if (!System.IO.File.Exists(localManifest))
        {
            InitFiles(localManifest);
        }

        // Set true before StartDownloader, which resets it to false only when it creates a new
        // download; otherwise LoadSprite does not wait.
        _downloaderFinished = true;

        // Run the downloader first. Downloader runs once per launch.
        // Downloaded files only get displayed after restarting the app.
        StartDownloader();

        // The MinValue default makes the first run pass the interval check. The value is written
        // with DateTime.Now.ToString and read with DateTime.TryParse, both using the current
        // culture; a value that no longer parses counts as MinValue.
        string lastShown    = PlayerPrefs.GetString(LASTSHOWN_KEY, DateTime.MinValue.ToString());
        string lastShownFile= PlayerPrefs.GetString(LASTSHOWN_FILE);

        DateTime lastShownTime;
        if (!DateTime.TryParse(lastShown, out lastShownTime))
        {
            lastShownTime = DateTime.MinValue;
        }
        // Example: with showInterval 60 and the last display 45 minutes ago, 45 < 60, so the
        // object disables itself and no ad is shown.
        if ( (float)((DateTime.Now - lastShownTime).TotalMinutes) < showInterval)
        {
            gameObject.SetActive(false);
            return;
        }

        List<object> imageData =  Json.Deserialize(System.IO.File.ReadAllText(localManifest)) as List<object>;

        if (imageData.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        // Round robin: the chosen entry is the one after the entry whose file name equals the last
        // shown file, wrapping at the end. With three entries and the last one shown at index 2,
        // (2 + 1) % 3 picks index 0. With no match, including a first run where the stored name is
        // empty, index 0 is used.
        var showNext = imageData[0] as Dictionary<string, object>;
        for (int i = 0; i < imageData.Count; i ++)
        {
            var node = imageData[i] as Dictionary<string, object>;
            object lastShownP = null;
            node.TryGetValue(jsonFilenameIndex, out lastShownP);
            if ((lastShownP as string) == lastShownFile)
            {
                showNext = imageData[(i + 1) % imageData.Count] as Dictionary<string, object>;
                break;
            }
        }

        string link = showNext[jsonLinkIndex] as string;
        // The offset values are stored as strings and parsed with the current culture.
        List<object> btnOffset = showNext[BTNOFFSET_KEY] as List<object>;

        float iconXOffset, iconYOffset;
        // A value that does not parse ends OnEnable here without loading a sprite, which leaves
        // WillDisplayAd false.
        if (!float.TryParse(btnOffset[0] as string, out iconXOffset))
        {
            return;
        }
        if (!float.TryParse(btnOffset[1] as string, out iconYOffset))
        {
            return;
        }
        Vector2 iconOffset = new Vector2(iconXOffset, iconYOffset);

        Debug.Log("[CustomAd] Android - Setting link: " + link);
        StartCoroutine(LoadSprite(showNext[jsonFilenameIndex] as string, showNext[BTN_KEY] as string, iconOffset ,link));

        WillDisplayAd = true;
    }

    IEnumerator LoadSprite(string fileToShow, string iconToShow, Vector2 iconOffset, string link)
    {
        // The ad stays hidden until both sprites are set at the end; each error path below
        // disables this object instead.
        parentObject.SetActive(false);
        // Polls once per frame until the download coroutine reports completion, so files are not
        // read while they are being replaced.
        while (!_downloaderFinished)
        {
            yield return new WaitForEndOfFrame();
        }

        var prefix          = "file:///" + Application.persistentDataPath + "/";
        var adImagePath     = prefix + fileToShow;

        var xIconPath       = prefix + iconToShow;


        WWW www = new WWW(adImagePath);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("[CustomAd] Error loading sprite image: " + 
                adImagePath + "\n" + 
                www.error);
            this.gameObject.SetActive(false);
            yield break;
        }

        Texture2D texture = www.texture;
        // The rect covers the whole texture and the pivot is at its centre.
        Sprite adSprite = Sprite.Create(texture, 
            new Rect(0f, 0f, texture.width, texture.height), 
            Vector2.one * 0.5f); 
        
        // Load x image
        www = new WWW(xIconPath);
        yield return www;
        if (www.error != null)
        {
            Debug.LogError("[CustomAd] Error loading x sprite image: " +
                adImagePath + "\n" +
                www.error);
            this.gameObject.SetActive(false);
            yield break;
        }
        texture = www.texture;        
        Sprite xSprite = Sprite.Create(texture,
            new Rect(0f, 0f, texture.width, texture.height),
            Vector2.one * 0.5f);

        button.SetAd(adSprite, xSprite, iconOffset, link);

        // The last shown file and time are stored only after both sprites have loaded, so a failed
        // load neither advances the rotation nor restarts the interval.
        PlayerPrefs.SetString(LASTSHOWN_FILE, fileToShow);
        PlayerPrefs.SetString(LASTSHOWN_KEY, System.DateTime.Now.ToString());
        PlayerPrefs.Save();
        parentObject.SetActive(true);

    }
    /// <summary>
    /// Writes the bundled manifest and exports each listed banner sprite as a PNG under its
    /// manifest file name. xicon files are not exported. The resource name is the file name without
    /// its extension, so "ad1.png" loads "GalsavelAds/ad1". A name without a '.' makes Remove(-1)
    /// throw.
    /// </summary>
    void InitFiles(string path)
    {
        string data     = Resources.Load<TextAsset>("GalsavelAds/addata").text;
        System.IO.File.WriteAllText(path, data);
        List<object> imageData = Json.Deserialize(data) as List<object>;
        for (int i = 0; i < imageData.Count; i++)
        {
            var node = imageData[i] as Dictionary<string, object>;
            var filename = node[jsonFilenameIndex] as string;
            var textureName = filename.Remove(filename.LastIndexOf('.'));
            Texture2D tex    = Resources.Load<Sprite>("GalsavelAds/" + textureName).texture;
            var bytes = tex.EncodeToPNG();
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/" + filename, bytes);
        }
    }
    /// <summary>
    /// Reads the first six characters as RR, GG and BB hex pairs with full alpha, so "FF8000" gives
    /// (255, 128, 0, 255). Fewer than six characters make Substring throw, and extra characters are
    /// ignored.
    /// </summary>
    Color HexToColor(string hex)
    {
        Debug.Log("Hex: " + hex);
        byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }


}
