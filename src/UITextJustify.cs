/*
 * Re-flows a Text's initial string, padding the gaps between words so lines come nearer a set
 * width. Start runs justify at widths 27, 28 and 29. Each run wraps every source line greedily,
 * pads the inner gaps and sums a score per line. A run's text replaces the Text only if it scores
 * lower than every earlier run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITextJustify : MonoBehaviour {

    private Text _text;
    private string _originalText;


    public int CharsPerLine = 30;

    /// <summary>
    /// Later widths win only on a strictly lower score, so a tie keeps the narrower width.
    /// </summary>
    private float _prevBadness = 99999f;

    void Awake() {
        _text = gameObject.GetComponent<Text>();
        _originalText = _text.text;

        
    }

    int averageLength(List<string> words) {
        int avg = 0;
        foreach (string w in words) {
            avg += w.Length;
        }

        // Uses integer division. It is only called when a line has at least two words, so Count is
        // nonzero there.
        return avg / words.Count;
    }

    int totalLength(List<string> words) {
        int total = 0;
        foreach (string w in words) {
            total += w.Length;
        }

        return total + words.Count;
    }

    void Start()
    {

        CharsPerLine = 27;
        justify();
        CharsPerLine = 28;
        justify();
        CharsPerLine = 29;
        justify();
    }

    void Update() {

    }

    void justify() {

        float badness = 0;
        string justifiedText = "";
        foreach (string line in new List<string>(_originalText.Split('\n'))) {
            List<string> words = new List<string>(line.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries));
            int lineLength = 0;
            while (words.Count > 0) {
                List<string> currLine = new List<string>();
                int totalChars = 0;
                string builtString = "";
            
                while (words.Count > 0 && (currLine.Count == 0 || totalChars + words[0].Length < CharsPerLine)) {
                    currLine.Add(words[0]);
                    totalChars += words[0].Length + 1;
                    words.RemoveAt(0);
                }

                lineLength += totalChars;
                // Works out to CharsPerLine minus the letters alone. For example, "ab cde" at
                // width 10 gives totalChars 7 and diff 5.
                int diff = CharsPerLine - totalChars + currLine.Count;

                int linebreak = 0; 
                for (int i = currLine.Count - 1; i >= 0; --i) {
                    builtString = i == 0 ? currLine[i] + builtString : " " + currLine[i] + builtString;

                    // Padding applies only while more than a third of the source line remains, so
                    // the last part of a line stays ragged.
                    if (line.Length - lineLength > CharsPerLine * 0.33f && (i != 0)) {
                        int maxChars = diff / currLine.Count;
                        for (int j = 0; j < maxChars && totalLength(currLine) + linebreak < (CharsPerLine - averageLength(currLine)/2); ++linebreak, ++j) {
                            builtString = " " + builtString;
                        }
                    }
                }
                
                // Cubing keeps the sign, so a line longer than CharsPerLine lowers the score.
                badness   += Mathf.Pow(CharsPerLine - builtString.Length, 3);
                justifiedText = justifiedText + builtString + "\n";
            }
            // A blank source line yields no words, so a newline is added to keep the break.
            if (line.Length == 0) justifiedText += "\n";
        }
        if (_prevBadness > badness) {
            _prevBadness = badness;
            _text.text = justifiedText;
        }

    }
}
