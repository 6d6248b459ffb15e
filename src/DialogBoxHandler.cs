/*
 * Shows one dialog box. Start breaks the message already in the Text child into pages of up to
 * three lines, shows the first page, scales the box in and sets the arrow bobbing. Each
 * AdvanceText call shows the next page, and after the last one ClosePopup shrinks the box, runs
 * the optional callback and calls DialogManager.Unload to reveal the next queued dialog. A dialog
 * that DialogManager queues inactive runs Start only once it is activated.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;

public class DialogBoxHandler : MonoBehaviour 
{
    private GameObject       _textObject;
    private GameObject       _box;

	private List<string>     _allText;
	private int              _currentText;

    private System.Action    _callback;

	void Awake () 
    {
	}
	
	void Start () 
    {
        _box = gameObject.transform.Find("Box").gameObject;
        _allText = new List<string>();

        _textObject = _box.transform.Find("Text").gameObject;

        // splitText reads the message from the Text child, so _textObject must be found first.
        // Each line holds about 35 characters and each page 3 lines.
        splitText(35, 3);
        if(_allText[0].Length > 3)
        {
            _textObject.GetComponent<Text>().text = _allText[0];
        }

        OpenPopup();

        GameObject arrow = gameObject.transform.Find("Box").Find("Arrow").gameObject;    

        // up and down start empty so that each lambda can capture the other. By the time up()
        // runs, both hold the real tweens, and the arrow moves between y 30 and 35 every half
        // second, forever.
        System.Action up = () => 
        {};
        System.Action down = () => 
        {};
        up = () =>
            {
                LeanTween.move(arrow.GetComponent<RectTransform>(), new Vector3(-35,30,0), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(down);
            };
        down = () =>
            {
                LeanTween.move(arrow.GetComponent<RectTransform>(), new Vector3(-35,35,0), 0.5f).setEase(LeanTweenType.easeOutSine).setOnComplete(up);
            };
        up();
	}
	
	void Update () 
    {
	}

    public void AddCallback(System.Action cb)
    {
        _callback = cb;
    }

    private void splitText(int chars, int lines)
    {        
        string breakOn = " ";
        // Chinese text breaks at the full-width comma instead of at spaces, and that separator is
        // put back between the pieces on a line.
        if(LocalizableText.getCurrentLanguage() == SystemLanguage.ChineseSimplified.ToString())
        {
            breakOn = "，";
        }
        int charsPerLine = chars;
        int maxLines = lines;
        List<string> splitText = new List<string>(_textObject.GetComponent<Text>().text.Split(new string[]{breakOn}, System.StringSplitOptions.RemoveEmptyEntries));
        List<string> newText = new List<string>();

        string currText = "";

        while(splitText.Count > 0)
        {
            string currLine = "";
            // A piece joins the line while the line length plus the piece length stays under
            // charsPerLine, and the first piece always goes in. Example: a 30-character line and a
            // 5-character word give 35, which is not under 35, so the word opens a new line.
            while(splitText.Count > 0 && (currLine.Length == 0 || currLine.Length + (splitText[0].Length) < charsPerLine))
            {
                currLine += (currLine.Length > 0) ? breakOn + splitText[0] : splitText[0];
                splitText.RemoveAt(0);
            }
            newText.Add(currLine);
            // Every third line closes a page, with its lines joined by newlines.
            if(newText.Count == maxLines)
            {
                currText = "";
                for(int i = 0; i < maxLines; i++)
                {
                    currText += newText[i];
                    if(i < maxLines - 1)
                    {
                        currText += "\n";
                    }
                }
                newText.Clear();
                newText.TrimExcess();
                Trace.Log(currText);
                _allText.Add(currText);
            }
        }

        if(newText.Count > 0)
        {
            currText = "";
            for(int i = 0; i < newText.Count; i++)
            {
                currText += newText[i];
                if(i < maxLines - 1)
                {
                    currText += "\n";
                }
            }
            newText.Clear();
            newText.TrimExcess();
           
            _allText.Add(currText);
        }

        _currentText = 0;
    }

    public void OpenPopup()
    {
        UISelector.Instance.Select(_box);
        GOMacros.SetScale(_box,0,0,0);
        LeanTween.scale(_box, new Vector3(1,1,1), 0.15f);
    }

    public void ClosePopup()
    {
        // The callback and Unload run only after the 0.15 s shrink finishes, and Destroy waits a
        // further 0.032 s.
        LeanTween.scale(_box, new Vector3(0,0,0), 0.15f).setOnComplete(
            () =>
             {
                if(_callback != null)
                {
                    _callback();
                }
                DialogManager.Instance.Unload(gameObject);
                Destroy(gameObject, 0.032f);
             });
    }

    public void AdvanceText()
    {
        _currentText++;
        if(_currentText < _allText.Count)
        {
            _textObject.GetComponent<Text>().text = _allText[_currentText];
        }
        else
        {
            ClosePopup();
        }
    }
}
