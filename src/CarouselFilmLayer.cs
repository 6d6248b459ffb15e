/*
 * Turns a ScrollRect into a looping carousel that shows one current item with its neighbours.
 * After every settled snap, the content is resized to three viewport lengths and scrolled to its
 * middle. Only the current, next and previous items (wrapping at both ends) are then active,
 * placed in the middle, after and before slots. A swipe or call picks a new index, snap() computes
 * the normalized position of that item's slot, and Update lerps toward it with input blocked. On
 * arrival, onSnapEnd rebuilds the three slots around the new item, so the same item stays in view
 * and the loop looks endless.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

//スクロールビューを
//ページ形式の傘状(カルーセル型)っぽい動き方にする
//タッチしながら動かせる

public class CarouselFilmLayer : MonoBehaviour
{

    public bool DrawImmediately = true; //シーン開始時点で起動するかどうか

    public int PageSize = 1; //並ぶ数

    public bool IsHorizontal = true;  //true横かfalse縦か

    /// <summary>
    /// snap() and onSnapEnd index _items with this value, so it must stay within 0 to item count -
    /// 1.
    /// </summary>
    private int _currentIndex; //今見ている画像index スナップ目的

    /// <summary>
    /// Starts at -1, so the first Update sends OnAutoSelect once for item 0.
    /// </summary>
    private int _autoIndex; //今見ている画像index

    /// <summary>
    /// Count of direct children of Content found by DrawItems; lastIndex() is this minus one.
    /// </summary>
    private int _itemSize; //登録されたItemの数


    private GameObject _viewPort;

    private GameObject _contentLayer;

    private RectTransform _viewTransform;

    private RectTransform _contentTransform;
    
    /// <summary>
    /// The start and end positions differ along the scroll axis by the swipe distance read by
    /// OnTouchMoved and OnTouchEnded.
    /// </summary>
    private Vector2 _contentStartPos;

    private Vector2 _contentEndPos;

    private ScrollRect _scrollRect;      //スクロールビューのポジ変更をする

    private Vector2 _snapTarget; //最終的なスナップポジション

    private List<GameObject> _items; //アイテムのgameobjectリスト

    /// <summary>
    /// A snap lerp is running on that axis; Update clears the flag once the position is within
    /// 0.001 of the target.
    /// </summary>
    private bool _snapH;
    private bool _snapV;
    /// <summary>
    /// Set by OnTouchBegan; OnTouchEnded acts only while it is true, and onSnapEnd and SnapToIndex
    /// clear it.
    /// </summary>
    private bool _isScrolling;

    public int MainIndex; //メインscrollを操作。静止する位置。

    public Button PrevButton;
    public Button NextButton;

    public List<GameObject> GetItems()
    {
        return _items;
    }

    public GameObject GetCurrentItem()
    {
        return _items[_currentIndex];
    }
    public GameObject GetAutoItem()
    {
        return _items[_autoIndex];
    }


    void Awake()
    {

        _currentIndex = 0; //自動的に見ているやつ   
        _autoIndex = -1;

        _items = new List<GameObject>();

    }

    // Use this for initialization
    void Start()
    {

        // Start requires a child Viewport holding a child Content, and a ScrollRect on this
        // object.
        _viewPort = gameObject.transform.Find("Viewport").gameObject;
        _viewTransform = _viewPort.GetComponent<RectTransform>();
        _contentLayer = _viewPort.transform.Find("Content").gameObject;
        _contentTransform = _contentLayer.GetComponent<RectTransform>();

        _scrollRect = gameObject.GetComponent<ScrollRect>();

        // With DrawImmediately false, DrawItems must be called before any snap, since _items stays
        // empty until then.
        if (DrawImmediately) DrawItems();

    }

    // Update is called once per frame

    void Update()
    {

        // Mathf.Lerp clamps this factor to 1. Example: elasticity 0.1 at 60 fps gives 150 × 0.1 /
        // 60 = 0.25, so each frame closes a quarter of the remaining gap.
        float _lerps = 150 * _scrollRect.elasticity * Time.deltaTime; //エラスティック効果つける

        bool _isSnapEnd = false;

        if (_snapH)
        {
            _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _snapTarget.x, _lerps);

            // The lerp only approaches the target geometrically, so it counts as arrived within
            // 0.001.
            if (Mathf.Abs(_scrollRect.horizontalNormalizedPosition - _snapTarget.x) < 0.001f)
            {
                _snapH = false;
                _isSnapEnd = true;
            }
        }

        if (_snapV)
        {
            _scrollRect.verticalNormalizedPosition = Mathf.Lerp(_scrollRect.verticalNormalizedPosition, _snapTarget.y, _lerps);

            if (Mathf.Abs(_scrollRect.verticalNormalizedPosition - _snapTarget.y) < 0.001f)
            {
                _snapV = false;
                _isSnapEnd = true;
            }
        }

        // On arrival the three slots are rebuilt and the ScrollRect, EventTrigger and arrow
        // buttons that snap() disabled are turned back on; an EventTrigger must exist on this
        // object.
        if (_isSnapEnd)
        {

            onSnapEnd();

            _scrollRect.enabled = true;

            gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;

            if (PrevButton != null) PrevButton.enabled = true;
            if (NextButton != null) NextButton.enabled = true;
        }

        // Runs every frame, so OnAutoSelect fires as soon as _currentIndex changes, before the
        // snap finishes.
        onAutoSelect();

    }

    private void onAutoSelect()
    {
        if (_autoIndex != _currentIndex)
        {
            _autoIndex = _currentIndex;

            // DontRequireReceiver keeps the message silent when no component on this object
            // handles it.
            gameObject.SendMessage("OnAutoSelect", SendMessageOptions.DontRequireReceiver); //反応していたスクロールの位置をここで教える
        }
    }


    /// <summary>
    /// Sizes the content to three viewport lengths along the scroll axis and scrolls to normalized
    /// 0.5, so the middle third is visible. Example: a 300-wide viewport with PageSize 1 gives
    /// 900-wide content scrolled 300 in. Setting _snapTarget to 0.5 as well keeps a running lerp
    /// from pulling it away.
    /// </summary>
    private void resetContentPos()
    {

        Vector2 _viewSize = new Vector2(_viewTransform.rect.width, _viewTransform.rect.height);
        Vector2 _contSize = new Vector2(_viewSize.x / PageSize, _viewSize.y / PageSize);

        if (IsHorizontal)
        {
            _contentLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(_viewSize.x * PageSize * 3, _contSize.y);
            _contentLayer.GetComponent<RectTransform>().anchoredPosition = new Vector2(_viewSize.x * -PageSize, _contSize.y);
            _snapTarget.x = 0.5f;
            _scrollRect.horizontalNormalizedPosition = 0.5f;
        }
        else
        {
            _contentLayer.GetComponent<RectTransform>().sizeDelta = new Vector2(_contSize.x, _viewSize.y * PageSize * 3);
            _contentLayer.GetComponent<RectTransform>().anchoredPosition = new Vector2(-_contSize.x, _viewSize.y * PageSize);
            _snapTarget.y = 0.5f;
            _scrollRect.verticalNormalizedPosition = 0.5f;
        }

    }

    public void DrawItems() //アイテムの描画
    {
        //コンテンツの親
        //viepportのサイズで決まる。なんで決まっているかは。。
        resetContentPos();

        // GetComponentsInChildren includes Content itself and all its descendants; the parent test
        // below keeps only direct children as items.
        RectTransform[] _childRects = _contentLayer.GetComponentsInChildren<RectTransform>(); //子供のRectTrans

        _itemSize = 0;
        _items.Clear();

        foreach (var _child in _childRects)
        {

            if (_child == _contentLayer) continue; //コンテンツは子に入れない
            if (_child.parent != _contentLayer.transform) continue;

            _itemSize++;

            float _x = 0;
            float _y = 0;

            if (IsHorizontal)
            {

                _x = _contentLayer.GetComponent<RectTransform>().rect.width / 2;
                _y = 0;

            }
            else
            {

                _x = 0;
                _y = -_contentLayer.GetComponent<RectTransform>().rect.height / 2;
            }

            // Every item is first stacked at the content centre and hidden; onSnapEnd then
            // positions and shows the three in use.
            _child.anchoredPosition = new Vector2(_x, _y); //親のサイズに合わせた右のレクトサイズを取る

            _items.Add(_child.gameObject); //記録して

            _child.gameObject.SetActive(false);

        }

        // Needs at least one child, since onSnapEnd indexes _items[_currentIndex].
        onSnapEnd(); //調整入れる

    }




    private void onSnapEnd()
    {
        _isScrolling = false;

        resetContentPos();

        GameObject _curItem = _items[_currentIndex];

        // Neighbours wrap, so past the end the next item is item 0 and before the start the
        // previous item is the last one. With one item all three are the same object, and with two
        // items next and previous are the same.
        GameObject _nxtItem = (_currentIndex + 1) < _items.Count ? _items[_currentIndex + 1] : _items[0];
        GameObject _pvsItem = (_currentIndex - 1) >= 0 ? _items[_currentIndex - 1] : _items[_items.Count - 1];

        Vector2 _viewSize = new Vector2(_viewTransform.rect.width, _viewTransform.rect.height);
        Vector2 _contSize = new Vector2(_viewSize.x / PageSize, _viewSize.y / PageSize);

        foreach (var _itr in _items)
        {
            _itr.SetActive(false);
        }


        _curItem.SetActive(true);
        _nxtItem.SetActive(true);
        _pvsItem.SetActive(true);

        if (IsHorizontal)
        {

            // Example with 900-wide content and PageSize 1: current at 450, next at 750, previous
            // at 150, one page apart.
            float _x = _contentLayer.GetComponent<RectTransform>().rect.width / 2;

            _curItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(_x, 0);
            _nxtItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(_x + _contSize.x, 0);
            _pvsItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(_x - _contSize.x, 0);

        }
        else
        {

            // Vertical positions grow downward as negative values, so next sits one page below and
            // previous one page above.
            float _y = -_contentLayer.GetComponent<RectTransform>().rect.height / 2;

            _curItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _y);
            _nxtItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _y - _contSize.y);
            _pvsItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, _y + _contSize.y);

        }

    }


    private bool isFirstItem()
    {
        return _currentIndex == 0;
    }

    private int lastIndex()
    {
        return _itemSize - 1;
    }

    private bool isLastItem()
    {

        return _currentIndex == lastIndex();
    }

    /// <summary>
    /// Moves forward i items, clamped to the last; already on the last item it wraps to 0.
    /// OnTouchEnded always passes 1.
    /// </summary>
    public void snapNext(int i)
    {

        if (!isLastItem())
        {
            int nxtIdx = Mathf.Min(lastIndex(), _currentIndex + i);

                _currentIndex = nxtIdx;

                snap();

        }
        else if (isLastItem())
        {

            _currentIndex = 0;

            snap();

        }

        //最後だったら最初、最初だったら最後とか
    }

    /// <summary>
    /// Moves back i items, clamped to 0; on item 0 it wraps to the last item.
    /// </summary>
    public void snapPrev(int i)
    {
        if (!isFirstItem())
        {
            int pvsIdx = Mathf.Max(0, _currentIndex - i);

            if (pvsIdx >= 0)
            {
                _currentIndex = pvsIdx;
                snap();
            }

        }
        else if (isFirstItem())
        {

                _currentIndex = lastIndex();
                snap();
        }
    }

    /// <summary>
    /// No range check is made, so i must be a valid item index. Clearing _isScrolling makes a
    /// pending touch end do nothing.
    /// </summary>
    public void SnapToIndex(int i)
    {
        _isScrolling = false; //反応させない

            _currentIndex = i;
            snap();

    }

    //ポジションを左寄せ

    private void snap()
    {



        // Computes the scroll offset that centres the current item, turns it into a normalized
        // target, and starts the lerp.
        Vector2 _procPos = _contentTransform.anchoredPosition;

        Vector2 _viewSize = new Vector2(_viewTransform.rect.width, _viewTransform.rect.height);
        Vector2 _contSize = new Vector2(_viewSize.x / PageSize, _viewSize.y / PageSize);

        //一時的に取れないようにしとく　



        _scrollRect.enabled = false;
        // Input stays blocked during the snap so the index cannot change mid-animation; Update
        // re-enables it.
        gameObject.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;

        if (PrevButton != null) PrevButton.enabled = false;
        if (NextButton != null) NextButton.enabled = false;




        if (IsHorizontal)
        {
            _snapH = true;
            //1ページのサイズを入手

            _procPos.x = _items[_currentIndex].GetComponent<RectTransform>().anchoredPosition.x - (_viewSize.x / 2);


            // Offset divided by the scroll range. With the 900/300 layout: current 450 − 150 = 300
            // gives 0.5, next 600/600 gives 1.0, and previous 0 gives 0.0.
            _snapTarget.x = _procPos.x / (_contentTransform.rect.width - _viewSize.x);
        }
        else
        {
            _snapV = true;

            _procPos.y = _items[_currentIndex].GetComponent<RectTransform>().anchoredPosition.y + (_viewSize.y / 2);

            _snapTarget.y = _procPos.y / (_contentTransform.rect.height - _viewSize.y);

            // Normalized 1 is the top and positions are negative downward, hence 1 plus the ratio.
            // Example: current −450 gives 1 − 300/600 = 0.5, next −750 gives 0, and previous −150
            // gives 1.
            _snapTarget.y = 1 + _snapTarget.y;
        }

        // Resets the stored drag so the distance reads zero until the next touch.
        _contentStartPos = _procPos;
        _contentEndPos = _procPos;

        // OnScrollSnap goes out when the snap starts, not when it ends.
        gameObject.SendMessage("OnScrollSnap", SendMessageOptions.DontRequireReceiver); //最後にアニメーションをつける

    }
    
    /// <summary>
    /// Visits every RectTransform under Content and the buttons beneath each, so a nested button is
    /// handled once per ancestor, while inactive items are skipped by GetComponentsInChildren.
    /// Disabling is immediate; re-enabling waits 0.08 s through LeanTween.
    /// </summary>
    private void setButtonsEnabled(bool e) {
		
		foreach( var _child in _contentLayer.GetComponentsInChildren<RectTransform>() ) {
			
			Button[] btns = _child.GetComponentsInChildren<Button>();
			
			for( int i = 0; i < btns.Length; i++ ) {
				
				Button btn = btns[i];
				
				if( e ) {
					LeanTween.delayedCall( gameObject, 0.08f, () => {
						btn.enabled = true;
					});
				} else {
					btn.enabled = false;
				}
				
			}
		}
		
	}


    public void OnTouchBegan()
    {
        _contentStartPos = _contentTransform.anchoredPosition;
        _contentEndPos = _contentStartPos;

        _isScrolling = true;
    }

    public void OnTouchMoved()
    {

        // With no more items than PageSize and MainIndex −1, the end position is not updated, so
        // it stays at the touch start position.
        if (_itemSize > PageSize || MainIndex != -1)
        {
            _contentEndPos = _contentTransform.anchoredPosition;
        }

        float _dis = 0;

        if (IsHorizontal)
        {
            // A positive distance means the content moved left (toward the next item), or up when
            // vertical.
            _dis = _contentStartPos.x - _contentEndPos.x;
        }
        else
        {
            _dis = _contentEndPos.y - _contentStartPos.y;
        }

        // Only drags of 10 or more toward the next item disable the item buttons.
        if (_dis >= 10) setButtonsEnabled(false);

    }

    public void OnTouchEnded()
    {

        // Ignored unless OnTouchBegan armed it and nothing has cleared it since.
        if (!_isScrolling) return;

        _isScrolling = false;

        float _dis = 0;
        float _width = 0;

        if (IsHorizontal)
        {
            _dis = _contentStartPos.x - _contentEndPos.x;
            _width = _viewTransform.rect.width / PageSize;
        }
        else
        {
            _dis = _contentEndPos.y - _contentStartPos.y;
            _width = _viewTransform.rect.width / PageSize;
        }

        float _num = _dis / _width; //1アイテムの大きさで割ったらいくつ分指が移動したか

        //条件揃えて起動させる

        setButtonsEnabled(true);

        // Beyond 10 units either way the carousel moves exactly one item, whatever the drag
        // length; within ±10 snap() returns to the current item. Example: a 40-unit drag left
        // gives 40 > 10, so snapNext(1) runs.
        if (_dis > 10)
        {

            snapNext(1); //もし1px分でも動いていたら左に移動する
            return;

        }
        else if (_dis < -10)
        {

            snapPrev(1); //右に移動するとするとifになる
            return;
        }


        snap();

    }
}
