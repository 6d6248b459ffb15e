/*
 * Plays a looping tutorial demo in which the Ehdi character walks right, left and back and then
 * jumps, while the on-screen controls animate to match. IsGamePad picks the control set that
 * shows: the Pad with left and right buttons, or the Joy stick whose Con knob slides. Start caches
 * the child objects that the coroutine and the animWalk/animJump helpers use, so it must run
 * before them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EhdiTutorialAnimation : MonoBehaviour {

	/// <summary>
	/// Read in Start and in the helpers; set it before Start so that the unused control set is
	/// hidden.
	/// </summary>
	public bool IsGamePad = true;
	
	private GameObject _ehdi;
	private GameObject _jumpButton;
	private GameObject _joyPad;
	private GameObject _joyCon;
	private GameObject _gamePad;
	private GameObject _left;
	private GameObject _right;
	private RectTransform _ehdiTransform;
	private AnimatorAliens _ehdiAnim;
	
	// Use this for initialization
	void Start () {
		_ehdi = transform.gameObject.transform.Find("Ehdi").gameObject;
		_ehdiTransform = _ehdi.GetComponent<RectTransform>();
		_ehdiAnim = _ehdi.GetComponent<AnimatorAliens>();
		_jumpButton = transform.gameObject.transform.Find("Jump").gameObject;
		
		_joyPad = transform.gameObject.transform.Find("Joy").gameObject;
		_joyCon = _joyPad.transform.Find("Con").gameObject;
		_gamePad = transform.gameObject.transform.Find("Pad").gameObject;
		_left = _gamePad.transform.Find("Left").gameObject;
		_right = _gamePad.transform.Find("Right").gameObject;

		if (IsGamePad)
		{
			_joyPad.SetActive(false);
		}
		else
		{
			_gamePad.SetActive(false);
		}

		StartCoroutine(loopAnimation());
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// One cycle moves +150 right in 0.7s, to -150 in 1.4s (300 units at the same speed), back to
	/// start in 0.7s, up 80 in 0.3s and down in 0.25s. Each wait outlasts its tween by at least
	/// 0.1s, and a full cycle takes 4 seconds.
	/// </summary>
	private IEnumerator loopAnimation()
	{
		yield return new WaitForSeconds(0.02f);
		// Every offset in the loop is relative to this position, read once after the first short
		// wait.
		var startPos = _ehdiTransform.anchoredPosition3D;
		while (gameObject != null)
		{
			_ehdiAnim.SprRenderer.flipX = false;
			_ehdiAnim.DBSprite.PlayAnimationLoop("walk");
			animWalk(true);
			LeanTween.move(_ehdiTransform, startPos + new Vector3(+150, 0, 0), 0.7f);
			yield return new WaitForSeconds(0.8f);
			
			_ehdiAnim.SprRenderer.flipX = true;
			_ehdiAnim.DBSprite.PlayAnimationLoop("walk");
			animWalk(false);
			LeanTween.move(_ehdiTransform, startPos + new Vector3(-150, 0, 0), 1.4f);
			yield return new WaitForSeconds(1.5f);
			
			_ehdiAnim.SprRenderer.flipX = false;
			_ehdiAnim.DBSprite.PlayAnimationLoop("walk");
			animWalk(true);
			LeanTween.move(_ehdiTransform, startPos + new Vector3(0, 0, 0), 0.7f);			
			yield return new WaitForSeconds(0.8f);
			
			_ehdiAnim.DBSprite.StopAnimation();
			_ehdiAnim.DBSprite.PlayAnimation("jump");
			animJump();
			LeanTween.move(_ehdiTransform, startPos + new Vector3(0, 80, 0), 0.3f);
			yield return new WaitForSeconds(0.4f);
			
			LeanTween.move(_ehdiTransform, startPos + new Vector3(0, 0, 0), 0.25f);			
			yield return new WaitForSeconds(0.5f);
		}
	}

	/// <summary>
	/// The jump button grows to 1.5 and shrinks back after a 0.2s delay, while the direction
	/// controls return to rest.
	/// </summary>
	private void animJump()
	{
		LeanTween.scale(_jumpButton.GetComponent<RectTransform>(), new Vector3(1.5f, 1.5f, 1.5f), 0.2f);
		LeanTween.scale(_jumpButton.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.2f).setDelay(0.2f);
		if (IsGamePad)
		{
			LeanTween.scale(_right.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.1f);
			LeanTween.scale(_left.GetComponent<RectTransform>(), new Vector3(1f, 1f, 1f), 0.1f);
		}
		else
		{
			LeanTween.move(_joyCon.GetComponent<RectTransform>(), new Vector3(0, 0, 0), 0.1f);
		}
	}

	/// <summary>
	/// Highlights the pressed direction: on the pad, that button scales to 1.5 and the other goes
	/// back to 1; otherwise the joystick knob slides 50 units toward that side.
	/// </summary>
	private void animWalk(bool right)
	{
		if (right)
		{
			if (IsGamePad)
			{
				LeanTween.scale(_right.GetComponent<RectTransform>(), new Vector3(1.5f, 1.5f, 1.5f), 0.2f);
				LeanTween.scale(_left.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.2f);
			}
			else
			{
				LeanTween.move(_joyCon.GetComponent<RectTransform>(), new Vector3(50, 0, 0), 0.2f);
			}
		}
		else
		{
			if (IsGamePad)
			{
				LeanTween.scale(_left.GetComponent<RectTransform>(), new Vector3(1.5f, 1.5f, 1.5f), 0.2f);
				LeanTween.scale(_right.GetComponent<RectTransform>(), new Vector3(1, 1, 1), 0.2f);
			}
			else
			{
				LeanTween.move(_joyCon.GetComponent<RectTransform>(), new Vector3(-50, 0, 0), 0.2f);
			}
		}
	}
}
