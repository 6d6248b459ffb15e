/*
 * Queues dialog boxes so that only one is visible at a time. CreateDialog instantiates the Dialog
 * prefab under a given parent, fills in its portrait and message, appends it to DialogStack and
 * hides it unless the stack was empty. When a dialog closes, its handler calls Unload, which drops
 * it from the stack and activates the next one in line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;

public class DialogManager
{
    private static DialogManager _instance;

    public List<GameObject> DialogStack;

    private GamePauseHandler _pauseHandler;

	public DialogManager()
    {
        Trace.Log("NEW DIALOG MANAGER");
    }

    /// <summary>
    /// Built on first access, with init allocating the stack. After Destroy clears the static
    /// field, the next access builds a fresh manager with an empty stack.
    /// </summary>
    public static DialogManager Instance { 
        get { 
            if( _instance == null) 
            { 
                _instance = new DialogManager(); 
                _instance.init(); 
            } 
            return _instance; 
        } 
    }

    public void Destroy()
    {
        _instance = null;
    }

    public void init()
    {
        DialogStack = new List<GameObject>();
    }

   	public DialogBoxHandler CreateDialog(GameObject parent, string portrait, string message)
   	{
    	// _pauseHandler is looked up again on every call, and is null when no CanvasUI object is
    	// in the scene.
    	if(GameObject.Find("CanvasUI"))
    	{
    		_pauseHandler = GameObject.Find("CanvasUI").GetComponent<GamePauseHandler>();
    	}
    	else
    	{
    		_pauseHandler = null;
    	}

    	GameObject dialog = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/Dialog/Dialog"));

        GameObject dialog_image = dialog.transform.Find("Box").Find("Avatar").gameObject;
        GameObject dialog_text = dialog.transform.Find("Box").Find("Text").gameObject;

        dialog_image.GetComponent<Image>().sprite     = AssetManager.Instance.LoadSprite(portrait);
        dialog_text.GetComponent<Text>().text         = message;

        dialog.transform.localScale = new Vector3(1, 1, 1);
        // Passing false keeps the prefab's local layout relative to the new parent.
        dialog.transform.SetParent(parent.transform, false);

        // The first dialog shows at once. Later ones stay hidden until the dialogs before them are
        // unloaded. Dialogs destroyed with their scene while still open leave the stack first.
        DialogStack.RemoveAll(d => d == null);
        if(DialogStack.Count == 0)
        {
        	DialogStack.Add(dialog);
        	if(_pauseHandler != null)
            {
            }

        }
        else
        {
        	DialogStack.Add(dialog);
        	dialog.SetActive(false);
        }

        return dialog.GetComponent<DialogBoxHandler>();
    }

	public void Unload(GameObject dialog)
    {
    	// A dialog that is not in the stack is ignored. Otherwise the new head is activated, which
    	// runs its Start and opens it.
    	if(DialogStack.Contains(dialog))
    	{
    		DialogStack.Remove(dialog);
    		if(DialogStack.Count > 0)
    		{
    			if(DialogStack[0] != null)
    			{
    				DialogStack[0].SetActive(true);
    				return;
    			}
    		}
			else
			{
				if(_pauseHandler != null)
				{
				}
			}
    	}
    }
}
