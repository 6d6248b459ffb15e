using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This script is attachable to any UI Text component or TextMesh.
/// It forces the correct fonts of this texts to be the ones used to 
/// latin languages. Some other font file are used to chinese, russian and
/// so on
/// </summary>
public class LocalizableFont : MonoBehaviour 
{
	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start()
	{
		// using some central method, just to use the same code for all Texts.
		LocalizableText.localizeFont(gameObject);
	}

	// Update is called once per frame
	void Update () 
	{

	}
}
