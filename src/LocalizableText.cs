/*
 * Loads a JSON table of translations from Resources once, into a static map from key to language
 * to text. Whenever the object is enabled, it fills the Text or TextMesh on that object with the
 * entry for LocationKey. The chosen language is read and written through DataMaskManager under
 * CURRENT_LANGUAGE. For any language other than English, the text switches to the roboto-medium
 * font with best fit. Static helpers let other scripts translate a key, map translated text back
 * to English, or restyle a font the same way.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizableText : MonoBehaviour {

	static string CURRENT_LANGUAGE = "CURRENT_LANGUAGE";
	static string _jsonPath = "UI/Localization/translations";
	static string _languageKey = "English";
    static Dictionary<string, Dictionary<string, string>> _translationData = null;

    public static List<string> Languages;

    public string LocationKey = "";
	private Text _localText;
	private TextMesh _localTextMesh;

	/// <summary>
	/// Languages must already be filled by initJSON. The device language is used only when
	/// Languages lists it: a German device gives English, a Russian one gives Russian. That value
	/// goes to DataMaskManager along with the CURRENT_LANGUAGE key.
	/// </summary>
	public static string getCurrentLanguage()
	{
		string currentLanguage = SystemLanguage.English.ToString();

		if(Languages.IndexOf(Application.systemLanguage.ToString()) < 0)
		{
			currentLanguage = SystemLanguage.English.ToString();
		}else{
            currentLanguage = Application.systemLanguage.ToString();
		}

		return DataMaskManager.GetDecryptedString(CURRENT_LANGUAGE, currentLanguage);
	}
	
	/// <summary>
	/// Stores the choice, flushes PlayerPrefs, then re-runs init on the save, saga map and
	/// achievement managers. _languageKey is not updated here; it catches up on the next
	/// getLocalTextAt call.
	/// </summary>
	public static void setCurrentLanguage(string lang)
	{
		DataMaskManager.SetEncryptedString(CURRENT_LANGUAGE, lang);
		PlayerPrefs.Save();
		SaveManager.Instance.init();
		SagaMapManager.Instance.initLevelDialogs();
		AchievementManager.Instance.init();
	}

    /// <summary>
    /// initJSON runs here so that the table and Languages exist before OnEnable, which Unity calls
    /// right after Awake.
    /// </summary>
    void Awake()
    {
        initJSON();
        _localText = gameObject.GetComponent<Text>();
        _localTextMesh = gameObject.GetComponent<TextMesh>();
    }

	// Use this for initialization
	void Start () 
	{

	}

	/// <summary>
	/// The text is refilled on every enable. The font check uses _languageKey as last set, before
	/// getLocalTextAt refreshes it.
	/// </summary>
	void OnEnable () 
	{
		if(_localText != null && LocationKey != null && LocationKey.Length > 0)
		{
			if(_languageKey != SystemLanguage.English.ToString())
			{
				_localText.resizeTextForBestFit = true;
				_localText.horizontalOverflow = HorizontalWrapMode.Wrap;
				// Capping the best-fit maximum at the designed size means best fit can only shrink
				// the text, never enlarge it.
				_localText.resizeTextMaxSize = _localText.fontSize;
				_localText.font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
			}
			_localText.text = getLocalTextAt(LocationKey);
		}

		if(_localTextMesh != null && LocationKey != null && LocationKey.Length > 0)
		{
			if(_languageKey != SystemLanguage.English.ToString())
			{
				Font font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
				_localTextMesh.font = font;
				_localTextMesh.gameObject.GetComponent<Renderer>().sharedMaterial = font.material;
			} 
			_localTextMesh.text = getLocalTextAt(LocationKey);
		}
	}

	/// <summary>
	/// Loads the string JSON containing all the translatable values
	/// </summary>
	public static void initJSON()
	{
		// Only the first call does any work; after that, the static map is non-null and later
		// calls return at once.
		if(_translationData == null)
		{
			_translationData = new Dictionary<string, Dictionary<string, string>>();
            TextAsset txtAsset = Resources.Load(_jsonPath) as TextAsset;
			string jsonString = txtAsset.ToString();
            // The JSON is an array of rows, each with a "key" field and one field per language
            // name. The row {"key":"PLAY","English":"Play"} becomes
            // _translationData["PLAY"]["English"] = "Play". A repeated key replaces the earlier
            // row.
            var rows = Json.Deserialize(jsonString) as List<object>;
            

            foreach (object d in rows)
            {
                Dictionary<string, object> data = d as Dictionary<string, object>;
                string key = data["key"] as string;
                _translationData[key] = new Dictionary<string, string>();
                foreach (string lang in data.Keys)
                {
                    if(lang != "key")
                    {
                        _translationData[key][lang] = data[lang] as string;
                    }
                }
            }

            // Languages is fixed here rather than read from the JSON columns. The dropdown handler
            // selects from it by position, so the order matters.
            Languages = new List<string>();
            Languages.Add(SystemLanguage.English.ToString());
            Languages.Add(SystemLanguage.Russian.ToString());
            Languages.Add(SystemLanguage.ChineseSimplified.ToString());
            Languages.Add(SystemLanguage.Portuguese.ToString());

            _languageKey = getCurrentLanguage();
		}
	}

	public static string getLocalTextAt(string key)
	{
        if(_translationData == null)
        {
            initJSON();
        }

		// The stored language is re-read on every call, so a change from setCurrentLanguage shows
		// here without reloading the table.
		_languageKey = getCurrentLanguage();

		if(_translationData.ContainsKey(key))
		{
			// Literal backslash-n sequences from the JSON become real line breaks. An unknown key
			// comes back as itself.
			return _translationData[key][_languageKey].Replace("\\n", "\n");
		}else
		{
			return key; //not translatabled string, returns the key instead of the null result
		}
	}

	/// <summary>
	/// Reverse lookup by a linear scan of every row, comparing the text for _languageKey as last
	/// set. The first match returns its English text. English input, or no match, returns the
	/// string unchanged.
	/// </summary>
	public static string getEnglishTextOf(string translated)
	{
        if(_translationData == null)
        {
            initJSON();
        }

        if (_languageKey != SystemLanguage.English.ToString())
		{
			foreach (var value in _translationData.Values)
			{
				if(value[_languageKey] == translated)
				{
					return value[SystemLanguage.English.ToString()].Replace("\\n", "\n");
				}
			}
		}
		
		return translated;
	}


	/// <summary>
	/// Applies the same non-English font and best-fit changes as OnEnable to any object, without
	/// touching its text. It relies on _languageKey from an earlier load or lookup; until then it
	/// still holds English, and nothing changes.
	/// </summary>
	public static void localizeFont(GameObject other)
	{
		Text local = other.GetComponent<Text>();
		TextMesh localMesh = other.GetComponent<TextMesh>();

		if(local != null)
		{
			if(_languageKey != SystemLanguage.English.ToString())
			{
				local.resizeTextForBestFit = true;
				local.horizontalOverflow = HorizontalWrapMode.Wrap;
				local.resizeTextMaxSize = local.fontSize;
				local.font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
			}
		}

		if(localMesh != null)
		{
			if(_languageKey != SystemLanguage.English.ToString())
			{
				Font font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
				localMesh.font = font;
				localMesh.gameObject.GetComponent<Renderer>().sharedMaterial = font.material;
			} 
		}
	}

	// Update is called once per frame
	void Update () 
	{

	}
}
