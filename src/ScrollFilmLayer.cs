/*
 * Makes a ScrollRect step between items laid out in fixed slots, PageSize per viewport length.
 * DrawItems lines up Content's direct children one slot apart, pads both ends when MainIndex is
 * set, sizes Content to fit, and snaps. Touch handlers turn the drag distance into a slot count,
 * and snapNext and snapPrev clamp or, with IsInfinite, wrap the index. snap() then sets a
 * normalized target that Update lerps toward, and with IsAutoSelect Update also reports which item
 * lies at the scroll position.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

//スクロールビューを
//ページ形式の傘状(カルーセル型)っぽい動き方にする
//タッチしながら動かせる

public class ScrollFilmLayer : MonoBehaviour
{

    public bool DrawImmediately = true; //シーン開始時点で起動するかどうか

    public int PageSize = 3; //並ぶ数

    public bool IsHorizontal = true;  //true横かfalse縦か

    /// <summary>
    /// Minimum drag along the axis before a touch end counts as a swipe and before item buttons are
    /// disabled.
    /// </summary>
    public float Threshold = 10;

    public float SnapSpeed = 100;

    private int _currentIndex; //今見ている画像index スナップ目的

    private int _autoIndex; //今見ている画像index

    private int _itemSize; //登録されたItemの数


    private GameObject _viewPort;

    private GameObject _contentLayer;

    private RectTransform _viewTransform;

    private RectTransform _contentTransform;

    private Vector2 _contentStartPos;

    private Vector2 _contentEndPos;

    private ScrollRect _scrollRect;      //スクロールビューのポジ変更をする

    private Vector2 _snapTarget; //最終的なスナップポジション

    private List<GameObject> _items; //アイテムのgameobjectリスト

    private bool _isScrolling;

    private bool _snapH;
    private bool _snapV;
    /// <summary>
    /// Set when the index wraps; Update lerps ten times faster until that snap ends.
    /// </summary>
    private bool _snapInf;

    /// <summary>
    /// −1 means no padding, with lastIndex() at item count − PageSize; any other value is the slot
    /// where the chosen item rests.
    /// </summary>
    public int MainIndex; //メインscrollを操作。静止する位置。

    public bool IsAutoSelect;
    public bool IsInfinite;

    public Button PrevButton;
    public Button NextButton;

    public List<GameObject> GetItems() {
        return _items;
    }


    public GameObject GetCurrentItem()
    {
        return _items[_currentIndex];
    }
    public GameObject GetAutoItem()
    {
        // _autoIndex defaults to 0, so before any auto-select this returns the first item.
        return _items[_autoIndex];
    }


    void Awake()
    {

        _currentIndex = 0; //自動的に見ているやつ   
        _snapInf = false;

        _items = new List<GameObject>();

    }

    // Use this for initialization
    void Start()
    {

        _viewPort = gameObject.transform.Find("Viewport").gameObject;
        _viewTransform = _viewPort.GetComponent<RectTransform>();
        _contentLayer = _viewPort.transform.Find("Content").gameObject;
        _contentTransform = _contentLayer.GetComponent<RectTransform>();

        _scrollRect = gameObject.GetComponent<ScrollRect>();

        if (DrawImmediately) DrawItems();

    }

    // Update is called once per frame

    void Update()
    {
        // Example: SnapSpeed 100, elasticity 0.1 at 60 fps gives about 0.167; a wrap multiplies it
        // by 10, and Lerp's clamp to 1 makes it jump straight to the target.
        float _lerps = SnapSpeed * _scrollRect.elasticity * Time.deltaTime; //エラスティック効果つける

        if( _snapInf ) _lerps *= 10.0f;

        bool _isSnapEnd = false;

        if (_snapH)
        {
            _scrollRect.horizontalNormalizedPosition = Mathf.Lerp(_scrollRect.horizontalNormalizedPosition, _snapTarget.x, _lerps);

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

        if (_isSnapEnd)
        {
            // Nothing was disabled by snap(), so snap end only clears the wrap speed-up and
            // _isScrolling.
            _snapInf = false;

            onSnapEnd();
        }

        if (IsAutoSelect)
            onAutoSelect();

    }

    /// <summary>
    /// Horizontal only: item i's normalized position is i × slot / scroll range, and a match within
    /// 0.05 sends OnAutoSelect once per change. Example: 300-wide viewport, PageSize 3, six items,
    /// MainIndex −1 gives a range of 300 and positions 0, 0.33, 0.67, 1.0, 1.33 and 1.67.
    /// </summary>
    private void onAutoSelect()
    {
        for (int i = 0; i < _itemSize; i++)
        {
            float _width = _viewTransform.rect.width / PageSize;
            float _idxPos = i * _width;

            _idxPos /= (_contentTransform.rect.width - _viewTransform.rect.width);

            if (Mathf.Abs(_scrollRect.horizontalNormalizedPosition - _idxPos) < 0.05f)
            {

                if (i != _autoIndex)
                {
                    _autoIndex = i;
                    gameObject.SendMessage("OnAutoSelect", this, SendMessageOptions.DontRequireReceiver); //反応していたスクロールの位置をここで教える
                }

            }
        }
    }


    private void onSnapEnd()
    {
        _isScrolling = false;
    }

    private void addItems() {

    }

    public void DrawItems() //アイテムの描画
    {
        //コンテンツの親
        //viepportのサイズで決まる。なんで決まっているかは。。



        Vector2 _viewSize = new Vector2(_viewTransform.rect.width, _viewTransform.rect.height);
        Vector2 _contSize = new Vector2(_viewSize.x / PageSize, _viewSize.y / PageSize);

        // Example: a 300 viewport with PageSize 3 gives 100-unit slots, so the first centre is at
        // 50.
        float _procPos = IsHorizontal ? _contSize.x * 0.5f : _contSize.y * 0.5f; //配置するポジション 矩形なので、どっちでもいい

        // Leading padding of MainIndex empty slots lets the first item rest in slot MainIndex.
        if (MainIndex > -1) _procPos += IsHorizontal ? _contSize.x * MainIndex : _contSize.y * MainIndex;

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

                _x = _procPos;
                _y = 0;

            }
            else
            {

                _x = 0;
                _y = -_procPos;
            }

            _procPos += IsHorizontal ? _contSize.x : _contSize.y;

            _child.anchoredPosition = new Vector2(_x, _y); //親のサイズに合わせた右のレクトサイズを取る

            // Items stretched across horizontal anchors are inset 10 units from each side.
            if( _child.anchorMin.x != _child.anchorMax.x ) {

                _child.offsetMax = new Vector2(-10, _child.offsetMax.y);
                _child.offsetMin = new Vector2(10, _child.offsetMin.y);

            }

            _items.Add(_child.gameObject); //記録して

        }

        // Steps back from the next unused slot centre to the end of the last item.
        _procPos -= IsHorizontal ? _contSize.x * 0.5f : _contSize.y * 0.5f;

        // Trailing padding lets the last item reach slot MainIndex. Example: PageSize 3, MainIndex
        // 1, five items and slot 100 give a start of 150, 650 after the loop, 600 after the
        // half-slot step, and 700 in total.
        if ( MainIndex > -1 ) _procPos += IsHorizontal ? _contSize.x * ( PageSize - MainIndex - 1 ) : _contSize.y * ( PageSize - MainIndex - 1 );

        //最後のスケールをちゃんと入手

        RectTransform _contentRect = _contentLayer.GetComponent<RectTransform>();

        if (IsHorizontal)
        {

            // When Content stretches on the cross axis, a zero cross sizeDelta keeps it at its
            // parent's size; otherwise it is one slot thick and offset by half its height.
            if (_contentRect.anchorMin.y != _contentRect.anchorMax.y)
            {
                _contentRect.sizeDelta = new Vector2(_procPos, 0);
                _contentRect.anchoredPosition = new Vector2(0, 0);
            }
            else
            {

                _contentRect.sizeDelta = new Vector2(_procPos, _contSize.y); //全体の大きさの決定。

                _contentRect.anchoredPosition = new Vector2(0, _contentRect.rect.height * 0.5f);

            }

        }
        else
        {

            if (_contentRect.anchorMin.x != _contentRect.anchorMax.x)
            {

                _contentRect.sizeDelta = new Vector2(0, _procPos);
                _contentRect.anchoredPosition = new Vector2(0, 0);

            }
            else
            {
                _contentRect.sizeDelta = new Vector2(_contSize.x, _procPos); //全体の大きさの決定。

                _contentRect.anchoredPosition = new Vector2(-_contentRect.rect.width*0.5f, 0);


            }

        }

       

        // Snaps to the kept _currentIndex using the new size.
        snap();

        if (gameObject.GetComponent<ScrollRect>() != null)
        {
            if (gameObject.GetComponent<ScrollRect>().verticalScrollbar != null)
            {
                gameObject.GetComponent<ScrollRect>().verticalScrollbar.size = 0;
            }
        }

    }

    private bool isFirstItem()
    {
        return _currentIndex == 0;
    }

    /// <summary>
    /// Without padding, this is the index that brings the final page into view (six items, PageSize
    /// 3 gives 3); with padding every item can rest in place, so it is count − 1. It goes negative
    /// when there are fewer items than PageSize, which callers clamp with Mathf.Max.
    /// </summary>
    private int lastIndex()
    {
        if (MainIndex == -1)
        {
            return _itemSize - PageSize;
        }
        else
        {            
            return _itemSize - 1;
        }
    }

    private bool isLastItem()
    {
        return _currentIndex == Mathf.Max(0, lastIndex());
    }

    /// <summary>
    /// Advances i items, clamped to lastIndex(); on the last item it wraps to 0 only with
    /// IsInfinite. snap() runs in every case, so a blocked move springs back.
    /// </summary>
    public void snapNext(int i)
    {


        if (!isLastItem())
        {
            
            int nxtIdx = Mathf.Min(lastIndex(), _currentIndex + i);
            _currentIndex = nxtIdx;

        }
        else if (isLastItem() && IsInfinite )
        {

            _currentIndex = 0;

            _snapInf = true;

        }

        snap();

        //最後だったら最初、最初だったら最後とか
    }

    /// <summary>
    /// Goes back i items, clamped to 0; on item 0 it wraps to Max(0, lastIndex()) only with
    /// IsInfinite.
    /// </summary>
    public void snapPrev(int i)
    {

        if (!isFirstItem())
        {

            
            int pvsIdx = Mathf.Max(0, _currentIndex - i);

            if (pvsIdx >= 0) {
                
                _currentIndex = pvsIdx;

            }

        }
        else if (isFirstItem() && IsInfinite)
        {

                
                _currentIndex = Mathf.Max(0, lastIndex());
                _snapInf = true;
            
        }

        snap();
    }

    /// <summary>
    /// No range check is made; clearing _isScrolling makes a pending touch end do nothing.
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

        

        // Input stays enabled here, and OnTouchBegan cancels a running snap.
        Vector2 _procPos = _contentTransform.anchoredPosition;

        
        
        
        if (IsHorizontal)
        {
            _snapH = true;
            //1ページのサイズを入手
            float _width = _viewTransform.rect.width / PageSize;
            _procPos.x = _currentIndex * _width;

            // Example: 700-wide content over a 300 viewport with 100-unit slots gives index 4 →
            // 400/400 = 1.0 and index 2 → 0.5.
            _snapTarget.x = _procPos.x / ( _contentTransform.rect.width - _viewTransform.rect.width );
        }
        else
        {
            _snapV = true;

            //縦は違う・・・（

            float _width = _viewTransform.rect.height / PageSize;
            _procPos.y = _currentIndex * _width;

            _snapTarget.y = _procPos.y / (_contentTransform.rect.height - _viewTransform.rect.height);

            // Vertical normalized 1 is the top, so the ratio is flipped. Example: index 1 with
            // slot 100 over a 300 range gives about 0.667.
            _snapTarget.y = 1 - _snapTarget.y;
        }

        _contentStartPos = _procPos;
        _contentEndPos = _procPos;

        // OnScrollSnap carries this component and fires when the snap starts.
        gameObject.SendMessage("OnScrollSnap", this, SendMessageOptions.DontRequireReceiver); //最後にアニメーションをつける

    }

    private void setButtonsEnabled(bool e) {
		
		foreach( var _child in _contentLayer.GetComponentsInChildren<RectTransform>() ) {
			
			Button[] btns = _child.GetComponentsInChildren<Button>();
			
			for( int i = 0; i < btns.Length; i++ ) {
				
				Button btn = btns[i];
				
				if( e ) {
					// Re-enabling is delayed 0.08 s through LeanTween, while disabling is
					// immediate.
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
        // Clearing the snap flags stops a running lerp, so the finger takes over mid-animation.
        _snapH = false;
        _snapV = false;
        _isScrolling = true;
    }

    public void OnTouchMoved()
    {

        // Without padding and with no more items than PageSize, the end position stays at the
        // start and the drag reads zero.
        if (_itemSize > PageSize || MainIndex != -1)
        {
            _contentEndPos = _contentTransform.anchoredPosition;
        }

        float _dis = 0;

        if (IsHorizontal)
        {
            _dis = _contentStartPos.x - _contentEndPos.x;
        }
        else
        {
            _dis = _contentEndPos.y - _contentStartPos.y;
        }

        // Only drags toward the next item of at least Threshold disable item buttons.
        if (_dis >= Threshold ) setButtonsEnabled(false);

    }

    public void OnTouchEnded()
    {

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
            _width = _viewTransform.rect.height / PageSize;
        }

        float _num = _dis / _width; //1アイテムの大きさで割ったらいくつ分指が移動したか

        //条件揃えて起動させる

        setButtonsEnabled(true);
        

        // Partial slots round away from zero, so any swipe beyond Threshold moves at least one
        // item. With 100-unit slots: 130 gives ceil(1.3) = 2 forward, 15 gives 1 forward, −130
        // gives −floor(−1.3) = 2 back, and −15 gives 1 back.
        if (_dis > Threshold )
        {

            snapNext((int)Mathf.Ceil(_num)); //もし1px分でも動いていたら左に移動する
            return;

        }
        else if (_dis < -Threshold)
        {

            snapPrev((int)-Mathf.Floor(_num)); //右に移動するとするとifになる
            return;
        }


        // Within ±Threshold it settles back on the current index.
        snap();

        
    }
}
