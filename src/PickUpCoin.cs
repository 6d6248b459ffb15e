/*
 * Coin that drifts after spawning, then hovers in place and can be collected. For the first half
 * second, FixedUpdate damps its velocity by 8% per step. After that it turns off gravity, damps by
 * 10% per step, marks Ready and runs the base pickup check. Once it settles, it starts an endless
 * up-and-down LeanTween hover around its resting position. A Temporary coin starts flashing after
 * 7 seconds and is destroyed one second later.
 */
using UnityEngine;

public class PickUpCoin : PickUpBase
{
	public int Value = 1;
	public bool Ready;
	public bool Temporary;
	private float _delay;
	private float _timeOut;
	private bool _fade;
	private bool _didGet;

	private Vector3 _startPos = Vector3.zero;

	private CollisionControl2D _cc;



	// Use this for initialization
	void Start ()
	{
		_radius = 1.0f;
		// Scale grows with Value. For example, Value 1 gives 0.55 + 1/6.5 ≈ 0.70, and Value 13
		// gives 2.55.
		GOMacros.SetScale (this.gameObject, 0.55f + (((float)Value) / 6.5f), 0.55f + (((float)Value) / 6.5f), 1.0f);
		_cc = this.gameObject.GetComponent<CollisionControl2D>();
	}

	void Update()
	{
		if (Temporary)
		{
			_timeOut += Time.deltaTime;

			if (_timeOut > 7.0f && !_fade)
			{
				_fade = true;
				this.gameObject.AddComponent<FlashSprite>().SetDuration(1.0f);
				Destroy(this.gameObject, 1.0f);
			}
		}
	}

	void FixedUpdate ()
	{
		if (_delay < .5f)
		{
			_delay += Time.fixedDeltaTime;
			_cc.setVelocityX(_cc.GetVelocity().x * 0.92f);
			_cc.setVelocityY(_cc.GetVelocity().y * 0.92f);
		}
		else
		{
			Ready = true;
			_cc.setUseGravity(false);
			_cc.setVelocityX(_cc.GetVelocity().x * 0.9f);
			_cc.setVelocityY(_cc.GetVelocity().y * 0.9f);
			// A zero start position means the hover has not been scheduled yet. The hover is set
			// up 0.33 seconds later, using the position at that moment.
			if(_startPos == Vector3.zero)
			{
				_startPos = this.gameObject.transform.position;
				LeanTween.delayedCall(this.gameObject, 0.33f, () => 
				{
					if (this.gameObject != null)
					{
						_startPos = this.gameObject.transform.position;
						addHover ();
					}
				}
				);
			}
			base.FixedUpdate();
		}
	}

	private void addHover()
	{
		// These placeholders let each lambda capture the other variable, which sees the later
		// assignment when it runs.
		System.Action up = () => {};
		System.Action down = () => {};

		up = () =>
		{
			// Each leg takes 1.5 seconds and adds a random sideways offset within ±0.15. The up
			// leg rises 0.33.
			LeanTween.move(this.gameObject, _startPos + new Vector3(UnityEngine.Random.Range(-0.15f, 0.15f), 0.33f), 1.5f).setOnComplete(down);
		};

		down = () =>
		{
			LeanTween.move(this.gameObject, _startPos + new Vector3(UnityEngine.Random.Range(-0.15f, 0.15f), 0.0f), 1.5f).setOnComplete(up);
		};

		up ();
	}

    protected override void doPickup(GameObject go)
    {
        // Pickups before the game starts are ignored. _didGet keeps a coin from scoring twice
        // before its destruction takes effect.
        if(GameManager.Instance.GameStarted && !_didGet)
        {
            _didGet = true;
            var coinRingObj = (GameObject)Instantiate(AssetManager.Instance.Load("Particles/CoinGet"));
            coinRingObj.transform.SetParent(GameObject.Find("GameStage").transform);
            coinRingObj.transform.position = this.gameObject.transform.position;
            Destroy(coinRingObj, 1);

            AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/coins"), 0.125f);
            GameManager.Instance.AddScore(Value);
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
}
