/*
 * Each physics step moves the quad onto the camera target's x and y, then scrolls its material's
 * main texture by how far the quad moved.
 */
using UnityEngine;

public class QuadTextureParallax : MonoBehaviour
{

    private CameraTarget _camTarget;

    private Material _material;

    private Vector2 _offset;

    private Vector3 _prevPos;

    private Vector3 _delta;

    // Use this for initialization
    void Start()
    {
        _camTarget = GameObject.Find("Main Camera").GetComponent<CameraTarget>();
        _material = gameObject.GetComponent<Renderer>().material;
        _prevPos = gameObject.transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void FixedUpdate()
    {
        gameObject.transform.localPosition = new Vector3(_camTarget.gameObject.transform.position.x, _camTarget.gameObject.transform.position.y, 0);

        // Delta is taken before _prevPos is overwritten, so it holds only this step's movement.
        _delta = gameObject.transform.localPosition - _prevPos;
        _prevPos = gameObject.transform.localPosition;
        // Offset grows with movement times step time; y uses factor 6 against x's 3, so delta (1,
        // 1) with step 0.02 shifts the offset by (0.06, 0.12).
        _offset.x += _delta.x * Time.deltaTime*3f;
        _offset.y += _delta.y * Time.deltaTime*6;
        _material.SetTextureOffset("_MainTex", _offset);
    }
}
