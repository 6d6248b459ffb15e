/*
 * Drives a six-piece prize wheel. The first DoSpin picks a weighted random stop angle, and the
 * spinner then turns clockwise in fixed-tick steps that shrink every frame, highlighting the piece
 * under the pointer as it passes. When the remaining angle runs out, didFinish passes the
 * highlighted piece index and a randomly chosen locked alien to DailyManager and restores the OK
 * button. The next DoSpin closes the parent popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class RoulleteAnimator : MonoBehaviour
{
    GameObject _spinner;
    List<Image> _pieces;
    RectTransform _spinTransform;

    public float StartAngle;
    public float MaxAngle = 359;
    public float MinAngle;
    float _finalAngle;
    public float Duration = 1.5f;
    public int Spins = 4;
    float _totalAngles;
    Vector3 _angles;
    float _increment;
    float _curIncrement;
    public float SpinSelect;
    int _lastSelected;
    /// <summary>
    /// _alienIndex is the alien offered on piece 0, or -1 when none was found and coins are shown
    /// instead.
    /// </summary>
    int _alienIndex;
    GameObject _okButton;
    void Awake () 
    {
        _spinner = gameObject.transform.Find("Spinner").gameObject;
        _spinTransform = _spinner.GetComponent<RectTransform>();

        _pieces = new List<Image>();
        GameObject _wheel = gameObject.transform.Find("Wheel").gameObject;
        // The list order matches the child names, so a piece index computed in FixedUpdate
        // addresses the child with that name.
        _pieces.Add(_wheel.transform.Find("0").gameObject.GetComponent<Image>());
        _pieces.Add(_wheel.transform.Find("1").gameObject.GetComponent<Image>());
        _pieces.Add(_wheel.transform.Find("2").gameObject.GetComponent<Image>());
        _pieces.Add(_wheel.transform.Find("3").gameObject.GetComponent<Image>());
        _pieces.Add(_wheel.transform.Find("4").gameObject.GetComponent<Image>());
        _pieces.Add(_wheel.transform.Find("5").gameObject.GetComponent<Image>());
        _wheel.transform.Find("0").GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("alien_ticket_suffix");
        _wheel.transform.Find("1").GetComponentInChildren<Text>().text = "+700 " + LocalizableText.getLocalTextAt("coins_suffix");
        _wheel.transform.Find("2").GetComponentInChildren<Text>().text = "+1 " + LocalizableText.getLocalTextAt("continue_ticket_suffix");
        _wheel.transform.Find("3").GetComponentInChildren<Text>().text = "+100 " + LocalizableText.getLocalTextAt("coins_suffix");
        _wheel.transform.Find("4").GetComponentInChildren<Text>().text = "+300 " + LocalizableText.getLocalTextAt("coins_suffix");
        _wheel.transform.Find("5").GetComponentInChildren<Text>().text = "+3 " + LocalizableText.getLocalTextAt("continue_tickets_suffix");

        _didSpin = false;
        // SetCancelOut(false) here and SetCancelOut(true) in didFinish bracket the time before and
        // during the spin.
        gameObject.GetComponentInParent<PopupConfirmHandler>().SetCancelOut(false);

        updateAlienIcon();

        _spinSound = AssetManager.Instance.Load("Audio/coins") as AudioClip;
        _endSound = AssetManager.Instance.Load("Audio/powerup") as AudioClip;
    }

    void OnEnable()
    {
        
    }

    bool _didSpin;

    void startSpins()
    {
        pickAngle();
        // For example, with Spins 4, StartAngle 0 and _finalAngle 300, the total is 1440 + 60 =
        // 1500 degrees; turning clockwise by that much from StartAngle leaves z at _finalAngle
        // modulo 360, because StartAngle cancels out.
        _totalAngles = (360 * Spins) + ((360 + StartAngle) - _finalAngle);
        _angles = Vector3.zero;
        // This is the first step per physics tick: with Duration 1.5 and a 0.02 s fixed step, 1500
        // degrees over 75 ticks gives 20 degrees per tick.
        _increment = _totalAngles / (Duration / Time.fixedDeltaTime);

        _spinTransform.eulerAngles = new Vector3(0,0,StartAngle);
        _didSpin = true;
    }

    AudioClip _spinSound;
    AudioClip _endSound;

    void pickAngle()
    {
        // The weights are 60% for one of three 40-degree bands, 25% for one of two narrower bands,
        // and 15% for the band around zero; integer Range excludes its max, so -20 to 20 yields
        // -20 to 19.
        float t = UnityEngine.Random.Range(0f, 1f);
        if(t <= 0.60f)
        {
            float r = UnityEngine.Random.Range(0.0f, 1.0f);
            if(r <= 0.33f)
            {
                _finalAngle = UnityEngine.Random.Range(40, 80);
            }else if(r <= 0.66f)
            {
                _finalAngle = UnityEngine.Random.Range(160, 200);
            }else{
                _finalAngle = UnityEngine.Random.Range(220, 260);
            }
        }else if(t <= 0.85f){
            if(UnityEngine.Random.Range(0.0f, 1.0f) <= 0.5f)
            {
                _finalAngle = UnityEngine.Random.Range(100, 110);
            }else{
                _finalAngle = UnityEngine.Random.Range(280, 320);
            }
        }else{
            _finalAngle = UnityEngine.Random.Range(-20, 20);
        }
        if(_finalAngle < 0)
        {
            _finalAngle += 360;
        }
        // The pick is mirrored because the wheel turns clockwise: a pick of 60 gives final 300,
        // which maps to piece 1; picks of 160-199 land on piece 3, 220-259 on 4, 100-109 on 2,
        // 280-319 on 5, and the zero band on piece 0.
        _finalAngle = 360 - _finalAngle;
    }

    void Start()
    {
        _okButton = gameObject.transform.parent.Find("Ok").gameObject;
        GOMacros.SetScale(_okButton, 1, 1, 1);
        _okButton.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("roulette_spin");
        UISelector.Instance.SelectOnPopup(gameObject, _okButton);
    }
    void Update()
    {
        if(!_didSpin)
            return;
        if(_totalAngles > _increment)
        {
            // SmoothDamp eases the per-tick step toward 0.5 degrees over about Duration seconds,
            // which is what slows the wheel down.
            _increment = Mathf.SmoothDamp(_increment, 0.5f, ref _curIncrement, Duration);
        }
    }

    void FixedUpdate()
    {
        if(!_didSpin)
            return;

        // Each tick subtracts the step from the remaining angle and rotates by it; once the
        // remaining angle is no larger than one step, the spin ends and disabling the component
        // stops further ticks.
        if(_totalAngles > _increment)
        {
            _totalAngles-= _increment;
            _spinTransform.Rotate(0,0,-_increment);
        }else{
            Debug.Log("REAL = " + _spinTransform.eulerAngles.z);
            // didFinish reads SpinSelect from the previous tick, since it is recomputed only after
            // this branch.
            didFinish();
            enabled = false;
        }
        
        
        // The piece highlighted on the last tick is reset to green and normal scale before the new
        // one is chosen.
        _lastSelected = (int)SpinSelect;
        _pieces[_lastSelected].sprite = AssetManager.Instance.LoadSprite("UI/Roullete/pie_green");
        GOMacros.SetScale(_pieces[_lastSelected].gameObject, 1, 1, 1);
        
        // The 30-degree offset and 60-degree sectors map z to an index from 0 to 5; for example, z
        // 300 becomes 270, then floor 4, then index 1.
        SpinSelect = _spinTransform.eulerAngles.z - (30.0f);

        if(SpinSelect < 0)
            SpinSelect += 360;

        if(SpinSelect > 360)
            SpinSelect -= 360;

        SpinSelect = 5 - Mathf.FloorToInt(SpinSelect/60.0f);

        _pieces[(int)SpinSelect].sprite = AssetManager.Instance.LoadSprite("UI/Roullete/pie_yellow");
        GOMacros.SetScale(_pieces[(int)SpinSelect].gameObject, 1.02f, 1.02f, 1.02f);
        // The tick sound plays only when the highlight moves to a different piece.
        if(_lastSelected != (int)SpinSelect)
            AudioManager.Instance.PlayOneShot(_spinSound, 0.50f);
    }

    void didFinish()
    {
        GameObject particleAlien = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/GalakZ/StarPop"), new Vector3(0, 0, -20), Quaternion.identity);
        particleAlien.transform.SetParent (_spinTransform.Find("Glow"), false);
        GOMacros.SetScale(particleAlien, 1, 1, 1);
        Debug.Log("ALIEN INDEX " + _alienIndex);
        // The piece index and the alien index, which may be -1, go to DailyManager.RouletteReward.
        DailyManager.Instance.RouletteReward((int)SpinSelect, _alienIndex);


        LeanTween.scale(_okButton, new Vector3(1, 1, 1), 0.2f);
        _okButton.GetComponentInChildren<Text>().text = LocalizableText.getLocalTextAt("button_ok");
        UISelector.Instance.Select(_okButton);
        gameObject.GetComponentInParent<PopupConfirmHandler>().SetCancelOut(true);

        AudioManager.Instance.PlayOneShot(_endSound, 0.75f);
    }

    void updateAlienIcon()
    {
        GameObject _wheel = gameObject.transform.Find("Wheel").gameObject;

        Image _image = _wheel.transform.Find("0").Find("Image").gameObject.GetComponent<Image>();
        Text _alienText = _wheel.transform.Find("0").Find("Coins").gameObject.GetComponent<Text>();

        // Draws from 0 to 11 until it finds a unit that is neither unlocked nor unavailable, and
        // gives up with -1 after 50 rejected draws.
        _alienIndex = 0;
        int tries = 0;
        do{
            _alienIndex = UnityEngine.Random.Range(0, 12);
            tries ++;
            if(tries > 50)
            {
                _alienIndex = -1;
                break;
            }
        }while(SaveManager.Instance.GetUnitUnlocked(_alienIndex) || !SaveManager.CharacterAvailable(_alienIndex));

        if(_alienIndex != -1)
        {
            _image.sprite = AssetManager.Instance.LoadSprite("UI/Images/select_" + _alienIndex);
        }else{
            _image.sprite = AssetManager.Instance.LoadSprite("Sprites/coins");
            _alienText.text = "+1500\nCoins";
        }
    }

    public void DoSpin()
    {
        // The first call starts the spin and shrinks the OK button away; later calls close the
        // parent popup.
        if(!_didSpin)
        {
            startSpins();
            LeanTween.scale(_okButton, new Vector3(0, 0, 0), 0.2f);
        }else{
            gameObject.GetComponentInParent<PopupConfirmHandler>().OnCancel();
        }
    }
}
