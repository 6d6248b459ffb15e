/*
 * Plays a sequence of GAF animations inside a popup, can pause on a looping clip while a dialog
 * box is shown, then closes and runs a close callback. Start builds every movie up front, hidden
 * under the image, and opens the popup after 0.33 s; the end of the grow tween starts the first
 * movie. Progress runs through onMovieEnd, reached from the last-frame trigger of a movie with no
 * dialog, from the end of a movie's dialog, or from Skip. _currentIndex counts the movies shown,
 * and the _didClose and _cancelled flags keep the close sequence from running twice.
 */
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;
using System;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class PopupMovieHandler : MonoBehaviour {

	/// <summary>
	/// MoviePaths and MovieDialog are read by the same index, so MovieDialog needs at least as many
	/// entries as MoviePaths; an empty entry means that movie has no dialog.
	/// </summary>
	public string[] MoviePaths = {"Movies/roughs_small/roughs_small_baked", "Movies/roughs_small/roughs_small_baked", "Movies/roughs_small/roughs_small_baked"};
	public string[] MovieDialog = {"", "This is your secret mission: Rescue your fellow aliens And fight your way out!", ""};
	/// <summary>
	/// When true, the popup stays on the last movie and shows any dialog entry past the last movie,
	/// or else closes after 1 s; when false it closes 0.16 s after the last movie ends.
	/// </summary>
	public bool HoldLast = true;

	private GameObject _image;
	private GameObject _dim;

	private Vector3 _screenScale;

	private List<UnityEngine.Object> _moviePrefabs;
	private List<GameObject> _movieObjects;
	private int _currentIndex;
	private bool _cancelled;
	private bool _didClose;
	private Action _closeCallback;
	private int _dialogIndex = -1;

	void Awake () {
		_image = this.gameObject.transform.Find("Image").gameObject;
		_dim = this.gameObject.transform.Find("Dim").gameObject;

		// Scale follows the screen aspect against about 16:9, e.g. an aspect of 2.0 gives 2.0/1.77
		// ≈ 1.13 and a final scale of about 1.02.
		float aspectScale = Camera.main.aspect / 1.77f;
		_screenScale = new Vector3(0.9f * aspectScale, 0.9f * aspectScale, 1f);
	}
	
	void Start () {
		GOMacros.SetScale(_image, 0f, 0f, 0f);

		// Load All Movies
		_moviePrefabs = new List<UnityEngine.Object>();
		_movieObjects = new List<GameObject>();
		foreach (string moviePath in MoviePaths) {
			UnityEngine.Object movieObj = AssetManager.Instance.Load(moviePath);
			_moviePrefabs.Add(movieObj);

			GameObject movie = (GameObject)MonoBehaviour.Instantiate(movieObj);
			_movieObjects.Add(movie);
			movie.transform.SetParent(_image.transform, false);
			movie.SetActive(false);
		}

		_currentIndex = 0;

		LeanTween.delayedCall(0.33f, OpenPopup);
	}

	void Update () {

	}

	public void OpenPopup() {
		// Add Explicit Navigation
		Navigation selectedNav = new Navigation();
		selectedNav.mode = Navigation.Mode.Explicit;
		_image.transform.Find("Skip").GetComponent<Button>().navigation = selectedNav;
		_image.transform.Find("Skip").gameObject.AddComponent<UISelectorProp>().Position = new Vector3(0f, -350f, 0f);
        UISelector.Instance.SelectOnPopup(this.gameObject, this._image.transform.Find("Skip").gameObject);

        // The first movie starts only after the popup has grown to full size.
        LeanTween.scale( _image, _screenScale, 0.15f ).setOnComplete(addMovie);
        if (this.gameObject.name == "0_Intro") {
            AnalyticsManager.Instance.LogFTUEGeneric("Start Ehdi Animation");
        }
	}

	private void addMovie() {
		_movieObjects[_currentIndex].SetActive(true);
		GAFMovieClip movieCompClip = _movieObjects[_currentIndex].GetComponent<GAFMovieClip>();
		GAFBakedMovieClip movieCompBaked = _movieObjects[_currentIndex].GetComponent<GAFBakedMovieClip>();
		// The first movie waits 0.33 s before playing; later ones start almost at once.
		LeanTween.delayedCall(_currentIndex == 0 ? 0.33f : 0.016f, () => {
			if (movieCompClip != null) {
				Debug.Log("Autoplay 1");
				movieCompClip.play();
			}
			else {
				Debug.Log("Autoplay 2");
				movieCompBaked.play();
			}
		});

		// A movie with a dialog loops until the dialog is dismissed; a movie without one advances
		// when its last frame is reached.
		if (MovieDialog[_currentIndex].Length > 0) {
			makeDialog();
			if (movieCompClip != null) {
				movieCompClip.setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
			}
			else {
				movieCompBaked.setAnimationWrapMode(GAFInternal.Core.GAFWrapMode.Loop);
			}
		}
		else {
			if (movieCompClip != null) {
				uint frames = movieCompClip.getFramesCount();
				movieCompClip.addTrigger(onMovieEnd, frames-1);
			}
			else {
				uint frames = movieCompBaked.getFramesCount();
				movieCompBaked.addTrigger(onMovieEnd, frames-1);
			}
		}
	}

	private void onDialogEnd() {
		// A dialog whose movie was already passed does not advance again.
		if (_dialogIndex != _currentIndex) {
			return;
		}
		onMovieEnd(null);
	}

	private void onMovieEnd(GAFInternal.Core.GAFBaseClip clip) {
		_currentIndex++;
		// The finished movie is destroyed only when another follows, so the last one stays on
		// screen while the popup closes.
		if (_currentIndex < _movieObjects.Count) {
			Destroy(_movieObjects[_currentIndex-1]);
			addMovie();
		}
		else if (!_cancelled) {
			if (!HoldLast) {
				LeanTween.delayedCall(0.16f, ClosePopup);
			}
			else if (_currentIndex < MovieDialog.Length && MovieDialog[_currentIndex].Length > 0) {
				makeDialog();
			}
			else {
				LeanTween.delayedCall(1f, ClosePopup);
			}
		}
	}

	private void makeDialog() {
		// The dialog canvas is created once and found by name after that.
		if (GameObject.Find("CanvasDialog") == null) {
	        GameObject dialogObj = (GameObject)Instantiate(AssetManager.Instance.Load("UI/Dialog/CanvasDialog"));
	        dialogObj.name = "CanvasDialog";
			dialogObj.GetComponent<Canvas>().worldCamera = Camera.main;
		}

		string msg = LocalizableText.getLocalTextAt(MovieDialog[_currentIndex]);
		DialogBoxHandler dialog = DialogManager.Instance.CreateDialog(GameObject.Find("CanvasDialog"), "UI/Dialog/alienguy_ex1", msg);
		// Recording the index lets onDialogEnd ignore a dialog whose movie has already moved on.
		_dialogIndex = _currentIndex;
		dialog.AddCallback(onDialogEnd);

		// The dialog's dim is made transparent and its full-screen click is disabled, so only the
		// box itself can advance the dialog.
		GOMacros.SetColor(dialog.gameObject.transform.Find("Dim").gameObject, 0, 0, 0, 0);
		dialog.gameObject.GetComponent<GenericButton>().enabled = false;
		dialog.gameObject.GetComponent<Button>().interactable = false;
		dialog.gameObject.GetComponent<Image>().raycastTarget = false;
		dialog.gameObject.transform.Find("Box").gameObject.GetComponent<Button>().interactable = true;
		dialog.gameObject.transform.Find("Box").gameObject.AddComponent<GenericButton>();

		dialog.gameObject.SetActive(true);
	}

	public void ClosePopup() {
		Debug.Log("PopupMovie - Close Attempt");
		// Guards against a second close from Skip, Cancel or the delayed calls scheduled by
		// onMovieEnd.
		if (!_didClose) {
			Debug.Log("PopupMovie - Close Start");
			_didClose = true;
			LeanTween.scale( _image, new Vector3( 0f, 0f, 0f ), 0.15f ).setOnComplete(
				() => {
					if (this.gameObject != null && this.gameObject.name == "0_Intro") {
			            AnalyticsManager.Instance.LogFTUEGeneric("End Ehdi Animation");
					}

					_cancelled = true;
					if (_closeCallback != null) {
						_closeCallback();
					}
					// The close callback runs first, then the popup is destroyed 0.064 s later.
					Destroy(this.gameObject, 0.064f);
					Debug.Log("PopupMovie - Close Finished");
					return;
				}
			);
		}
	}

	public void OnCancel() {
		ClosePopup();
	}

	public void SetCancelOut(bool enabled) {
		_dim.GetComponent<Button>().enabled = enabled;
	}

	public void OnSkip() {
		// Skip advances at once; if another movie remains it is set to play automatically,
		// otherwise the popup closes.
		onMovieEnd(null);
		if (_currentIndex < _movieObjects.Count) {
			GAFMovieClip movieCompClip = _movieObjects[_currentIndex].GetComponent<GAFMovieClip>();
			GAFBakedMovieClip movieCompBaked = _movieObjects[_currentIndex].GetComponent<GAFBakedMovieClip>();
			if (movieCompClip != null) {
				Debug.Log("play 1");
				movieCompClip.settings.playAutomatically = true;
			}
			else {
				Debug.Log ("play 2");
				movieCompBaked.settings.playAutomatically = true;
			}
		}
		else {
			OnCancel();
		}
	}

	public void SetCloseCallback(Action callback) {
		_closeCallback = callback;
	}
}
