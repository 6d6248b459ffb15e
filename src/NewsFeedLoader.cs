/*
 * Builds the news list from the local manifest that NewsFeedDownloadRoutine writes. loadNews hides
 * the scroll content and creates one NewsFeedItem per manifest entry with its message, link, icon
 * and image. It then hands the items to ScrollFilmLayer and shows the content again. Read and
 * build failures are swallowed, which leaves fewer or no items instead of stopping the routine.
 */
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class NewsFeedLoader : MonoBehaviour
{
    void Start()
    {
        Debug.Log("NewsFeedLoader Start");
        StartCoroutine(loadNews());
    }

    IEnumerator loadNews()
    {
        // Get Content
        GameObject content = gameObject.transform.Find("Viewport/Content").gameObject;
        content.SetActive(false);
        yield return new WaitForEndOfFrame();
        GameObject links = content.transform.Find("Links").gameObject;
        // Links is taken out of Content while items are added and re-parented at the end;
        // SetParent appends it as the last child, so it ends up after all feed items.
        links.transform.SetParent(content.transform.parent);

        List<object> json = new List<object>();
        try
        {
            Debug.Log("[NewsFeed] local Manifest: " + File.ReadAllText(NewsFeedDownloadRoutine.localManifestPath));
            // A missing or unreadable file is caught, and a result that is not a list becomes an
            // empty list, so the loop then adds nothing.
            json = (Json.Deserialize(File.ReadAllText(NewsFeedDownloadRoutine.localManifestPath)) as List<object>) ?? new List<object>();
        }
        catch(Exception)
        {
        }
        // LIST ITEMS
        for (int index = 0; index < json.Count; index++)
        {
            var jsonData    = json[index] as Dictionary<string, object>;
            var icon        = jsonData[NewsFeedDownloadRoutine.JSON_ICON];
            var image       = jsonData[NewsFeedDownloadRoutine.JSON_IMG];
            var msg         = jsonData[NewsFeedDownloadRoutine.JSON_MSG];
            var link        = jsonData[NewsFeedDownloadRoutine.JSON_LINK];
            GameObject feedItem = null;
            try
            {
                feedItem = (GameObject)Instantiate(AssetManager.Instance.Load("NewsFeed/NewsFeedItem"), Vector3.zero, new Quaternion(), content.transform);
                GOMacros.SetScale(feedItem, 1f, 1f, 1f);
                feedItem.transform.localPosition = Vector3.zero;
                feedItem.transform.Find("Text").GetComponent<Text>().text = (msg as string);
                feedItem.transform.Find("Button").GetComponent<CustomAdButton>().link = (link as string);
                // Non-empty message text resizes the image mask to 480x360 and moves it to (35,
                // -60); empty text keeps the prefab layout.
                if (feedItem.transform.Find("Text").GetComponent<Text>().text.Length > 0)
                {
                    RectTransform rt = feedItem.transform.Find("Mask").GetComponent<RectTransform>();
                    rt.sizeDelta = new Vector2(480f, 360f);
                    rt.anchoredPosition = new Vector2(35, -60);
                }
            }
            catch(Exception)
            {
            }
            // An exception thrown after Instantiate still leaves feedItem set, so its sprites are
            // loaded even if later setup failed.
            if (feedItem != null)
            {
                yield return StartCoroutine(loadSprite(icon as string, feedItem, "Icon"));
                yield return StartCoroutine(loadSprite(image as string, feedItem, "Mask/Image"));
            }
            feedItem = null;
        }

        // HOT FIX
        yield return new WaitForSeconds(0.032f);
        // HOT FIX END
        links.transform.SetParent(content.transform);
        GOMacros.SetScale(links, 1f, 1f, 1f);
        this.gameObject.GetComponent<ScrollFilmLayer>().DrawItems();
        // Content is shown only after DrawItems has laid out all items.
        content.SetActive(true);
    }

    /// <summary>
    /// Loads a PNG from persistentDataPath into the Image at the child path given by ui; a missing
    /// file logs an error and leaves the prefab's sprite unchanged.
    /// </summary>
    IEnumerator loadSprite(string path, GameObject feedItem, string ui)
    {
        var prefix          = "file:///" + Application.persistentDataPath + "/";
        var filePath        = prefix + path;

        WWW www = new WWW(filePath);
        yield return www;

        if (www.error != null)
        {
            Debug.LogError("[NewsFeed] Error loading sprite image: " +
                filePath + "\n" +
                www.error);
            yield break;
        }

        Texture2D texture = www.texture;
        Sprite sprite = Sprite.Create(texture,
            new Rect(0f, 0f, texture.width, texture.height),
            Vector2.one * 0.5f);
        feedItem.transform.Find(ui).GetComponent<Image>().sprite = sprite;
    }
}
