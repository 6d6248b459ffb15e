/*
 * Drifts a UI element by Speed every frame, not scaled by time, and wraps it to the opposite edge
 * of its Min/Max box once it leaves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine.UI;

public class DoodadMoveScreen : MonoBehaviour 
{
    public Vector2          Speed;
    public float                   MinX;
    public float                   MaxX;
    public float                   MinY;
    public float                   MaxY;

    private RectTransform _rTrans;
    private Vector2               _pos;
    
	void Start () 
    {
        _rTrans = gameObject.GetComponent<RectTransform>();
    }
	
	// Update is called once per frame
	void Update () 
    {
        _pos = _rTrans.anchoredPosition;
        _pos += Speed;

        // Example: with MaxX 100, x 99 and Speed.x 2, x becomes 101, which is above MaxX, so x
        // jumps to MinX.
        if(_pos.x < MinX)
        {
            _pos.x = MaxX;
        }
        if(_pos.x > MaxX)
        {
            _pos.x = MinX;
        }
        if(_pos.y < MinY)
        {
            _pos.y = MaxY;
        }
        if(_pos.y > MaxY)
        {
            _pos.y = MinY;
        }
        _rTrans.anchoredPosition = _pos;
	}
}
