/*
 * Blinks one map dot by swapping its Image sprite between ActiveDot and InactiveDot once a second,
 * without end, after an initial wait of Delay seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapDotHandler : MonoBehaviour {

    public Sprite ActiveDot;
    public Sprite InactiveDot;
	public float Delay = 0f;

	void Start () {
		StartCoroutine (spriteLoop ());
	}
	
	IEnumerator spriteLoop () {
        yield return new WaitForSeconds (Delay);
        while (true) {
            gameObject.GetComponent<Image>().sprite = ActiveDot;
            yield return new WaitForSeconds (1f);
            gameObject.GetComponent<Image>().sprite = InactiveDot;
            yield return new WaitForSeconds (1f);
        }
    }
}
