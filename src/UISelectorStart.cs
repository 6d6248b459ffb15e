/*
 * Clicks this object's Button when player 0 presses UIStart, then ignores the button for 60
 * frames.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class UISelectorStart : MonoBehaviour {

    private int _skipInput = 0;

    private Player _rePlayer;



    void Start() {
        _rePlayer = ReInput.players.GetPlayer(0);
    }
    
    // Update is called once per frame
    void Update () {

        if (_rePlayer.GetButtonDown("UIStart") && _skipInput == 0) {
            gameObject.GetComponent<Button>().onClick.Invoke();
            // Update lowers this by one each frame, blocking repeat clicks for 60 frames.
            _skipInput = 60;
        }
        if (_skipInput > 0) {
            _skipInput--;
        }

    }
}
