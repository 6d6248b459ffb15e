/*
 * Keeps a cursor image on whatever the EventSystem has selected, for UI driven through Rewired
 * player 0. Each frame, Update reads the selection, remembers the last non-null one and calls
 * reParent. reParent creates the cursor once and moves it under the selected object, using that
 * object's UISelectorProp offsets if it has one. It then calls checkScrolling, which scrolls a
 * masked list when the selection falls outside the mask. The cursor becomes visible only after a
 * joystick is found at start or any button is pressed. A static Instance exposes helpers that save
 * and restore the selection around popups and that wire explicit navigation links.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;
using Rewired.Integration.UnityUI;

public class UISelector : MonoBehaviour {

    public GameObject CurrentSelected;
    private GameObject _lastValidSelection;
    private GameObject _selectImage;
    /// <summary>
    /// Maps each popup to the selection to restore when it closes. A later save for the same popup
    /// overwrites the entry, and entries are never removed here.
    /// </summary>
    private Dictionary<GameObject, GameObject> _lastSelectPerObject;

    private Player _rePlayer;
    public static  UISelector Instance;
    /// <summary>
    /// Controls cursor visibility. Nothing here sets it back to false once a button press has set
    /// it to true.
    /// </summary>
    private bool _cursorActive;

    // Use this for initialization
    void Start () {
        Instance = this;
        _rePlayer = ReInput.players.GetPlayer(0);
        _lastSelectPerObject = new Dictionary<GameObject, GameObject>();
        // Applies the configured first selection and mirrors it, so the first reParent has a
        // target.
        EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
        CurrentSelected = EventSystem.current.currentSelectedGameObject;

        // Caps repeated navigation steps while an input is held to three per second.
        gameObject.GetComponent<RewiredStandaloneInputModule>().inputActionsPerSecond = 3;

        // This runs before _cursorActive is set, so the cursor created here starts hidden. A later
        // reParent shows it once cursor mode is on.
        reParent();
        _cursorActive = ReInput.controllers.joystickCount > 0;
    }

    void Update() {
        if (_rePlayer.GetAnyButtonDown()) {
            _cursorActive = true;
        }

        // _lastValidSelection keeps the previous target whenever the selection becomes null, for
        // use in scrolling and popups.
        CurrentSelected = EventSystem.current.currentSelectedGameObject;
        if (CurrentSelected != null) {
        _lastValidSelection = CurrentSelected;
        }

        if (CurrentSelected != null) {
            reParent();
        }
    }

    void reParent() {
        if (_selectImage == null) {    
            _selectImage =  (GameObject) Instantiate(AssetManager.Instance.Load("UI/UISelectorCurrent"));
            _selectImage.name = "UISelectorCurrent";
        }
        if (CurrentSelected == null && _selectImage == null) {
            return;
        }

        // With nothing selected, only visibility is updated, and the cursor stays under its old
        // parent.
        if (CurrentSelected == null  && _cursorActive) {
            _selectImage.SetActive(_cursorActive);
            return;
        }

        if (_selectImage?.activeSelf == false && _cursorActive ) {
            _selectImage.SetActive(_cursorActive);
        }
        // The cursor is reparented, repositioned and checked for scrolling only when the selection
        // changes, not every frame.
        if (_selectImage?.transform?.parent != CurrentSelected?.transform) {
            _selectImage.transform.SetParent(CurrentSelected.transform, false);

            UISelectorProp prop = CurrentSelected.GetComponent<UISelectorProp>();
            if (prop != null) {
                _selectImage.transform.localPosition = prop.Position;
                _selectImage.transform.localScale = prop.Scale;
            } else {
                // Default placement when the target has no UISelectorProp: 30 units below its
                // pivot, at half scale.
                _selectImage.transform.localPosition = new Vector3(0, -30, 0);
                _selectImage.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
            }

            checkScrolling();
            _selectImage.SetActive(_cursorActive);
        }

        // Hides a cursor that was never given a parent, for example one created while nothing was
        // selected.
        if (_selectImage.transform.parent == null && _selectImage.activeSelf) {
            Debug.Log("DESELECT");
            _selectImage.SetActive(false);
        }
    }

    void checkScrolling() {

        Mask mask = _selectImage.GetComponentInParent<Mask>();
        if (mask == null) {
            return;
        }
        Vector2 posMask = RectTransformUtility.WorldToScreenPoint(Camera.main, mask.GetComponent<RectTransform>().position);
        Vector2 posSelect = RectTransformUtility.WorldToScreenPoint(Camera.main, CurrentSelected.GetComponent<RectTransform>().position);

        // The selected object's position is projected to screen space through Camera.main. If that
        // point lies outside the mask's rectangle, the list is scrolled.
        if (!RectTransformUtility.RectangleContainsScreenPoint(mask.GetComponent<RectTransform>(), posSelect, Camera.main)) {
            scrollParent(mask.gameObject);
        }
    }

    void scrollParent(GameObject mask) {
        ListPositionCtrl listCtrl = mask.GetComponentInChildren<ListPositionCtrl>();
        if (listCtrl) {
            // An axis value above 0.2 (up or right) moves content by -1; one below -0.2 (down or
            // left) moves it by 1. Inside that dead zone nothing scrolls.
            if (_rePlayer.GetAxis("UIVertical") > 0.2f || _rePlayer.GetAxis("UIHorizontal") > 0.2f) {
            
                listCtrl.moveContentBy(-1);
                // After 0.33 s, the last valid item is selected again.
                LeanTween.delayedCall(0.33f, () => {
                    Select(_lastValidSelection);
                });
            } else if (_rePlayer.GetAxis("UIVertical") < -0.2f || _rePlayer.GetAxis("UIHorizontal") < -0.2f) {
            
                listCtrl.moveContentBy(1);
                LeanTween.delayedCall(0.33f, () => {
                    Select(_lastValidSelection);
                });
            }
        }

        // A list and a film layer under the same mask can both move on one input.
        ScrollFilmLayer layer = mask.GetComponentInParent<ScrollFilmLayer>();
        if (layer) {
            if (_rePlayer.GetAxis("UIVertical") > 0.2f || _rePlayer.GetAxis("UIHorizontal") > 0.2f) {            
                layer.snapPrev(1);       
            } else if (_rePlayer.GetAxis("UIVertical") < -0.2f || _rePlayer.GetAxis("UIHorizontal") < -0.2f) {          
                layer.snapNext(1);
            }
        }
    }

    public void Select(GameObject obj) {
        Debug.Log("UI SELECTOR SELECT: " + obj);
        EventSystem.current.SetSelectedGameObject(obj);
    }

    public void SelectOnPopup(GameObject popup, GameObject newSelect) {
        // A null newSelect changes nothing, and a null previous selection is not recorded.
        if (newSelect != null) {
            if (_lastValidSelection != null) {
                _lastSelectPerObject[popup] = _lastValidSelection;
                Debug.Log("LAST SELECTED: " + _lastSelectPerObject[popup]);
            }
            EventSystem.current.SetSelectedGameObject(newSelect);
        }
    }

    public void ReselectOnClose(GameObject popup) {
        GameObject go = null;
        // If the popup has no saved entry, the current selection is left as it is.
        if (_lastSelectPerObject.TryGetValue(popup, out go)) {
            Debug.Log("RESELECT LAST: " + go);
            EventSystem.current.SetSelectedGameObject(go);
        }
    }

    /// <summary>
    /// Navigation is a struct, so it is copied, changed and assigned back. With mirror set, dest
    /// also gets the reverse link. The other three SetNav methods follow this pattern, and both
    /// objects need a Selectable.
    /// </summary>
    public void SetNavUp(GameObject src, GameObject dest, bool mirror = true) {
        Navigation nav = src.GetComponent<Selectable>().navigation;
        nav.selectOnUp = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = nav;

        if (mirror) {
            Navigation nav2 = dest.GetComponent<Selectable>().navigation;
            nav2.selectOnDown = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = nav2;
        }
    }

    public void SetNavDown(GameObject src, GameObject dest, bool mirror = true) {
        Navigation nav = src.GetComponent<Selectable>().navigation;
        nav.selectOnDown = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = nav;

        if (mirror) {
            Navigation nav2 = dest.GetComponent<Selectable>().navigation;
            nav2.selectOnUp = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = nav2;
        }
    }

    public void SetNavLeft(GameObject src, GameObject dest, bool mirror = true) {
        Navigation nav = src.GetComponent<Selectable>().navigation;
        nav.selectOnLeft = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = nav;

        if (mirror) {
            Navigation nav2 = dest.GetComponent<Selectable>().navigation;
            nav2.selectOnRight = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = nav2;
        }
    }

    public void SetNavRight(GameObject src, GameObject dest, bool mirror = true) {
        Navigation nav = src.GetComponent<Selectable>().navigation;
        nav.selectOnRight = dest.GetComponent<Selectable>();
        src.GetComponent<Selectable>().navigation = nav;

        if (mirror) {
            Navigation nav2 = dest.GetComponent<Selectable>().navigation;
            nav2.selectOnLeft = src.GetComponent<Selectable>();
            dest.GetComponent<Selectable>().navigation = nav2;
        }
    }

    
}
