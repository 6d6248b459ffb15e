/*
 * Gives the boss a timed shield buff and shows a force-field sprite while that buff lasts. Start
 * loads the sprite prefab, instantiates it as a hidden child, and leaves it off until
 * Activate(true) applies a fresh buff. Update watches the buff and hides the sprite once the buff
 * is marked for removal, whether its Duration ran out or it was removed early.
 */
using UnityEngine;

public class BossForceField : MonoBehaviour, IPreloadable
{
	/// <summary>
	/// Shield amount handed to AddShield; Duration is the buff length that Apply receives.
	/// </summary>
	public float Regen = 10000;
	public float Duration = 20;
    private BuffBase _buff = null;
	private Object _field = null;
	private GameObject _sprite = null;

	public void PreloadAssets()
	{
		this._field = AssetManager.Instance.Load("Enemies/Bosses/ForcefieldSprite");
	}

	void Awake()
	{
        this._buff = null;
	}

	void Start()
	{
		this.PreloadAssets();

		this._sprite = Object.Instantiate(this._field, Vector3.zero, new Quaternion()) as GameObject;
		this._sprite.transform.SetParent(this.gameObject.transform, false);
		this._sprite.SetActive(false);
	}

	public void Activate(bool activate)
	{
		if (activate)
		{
            // A buff that is still active is removed first, so repeated activations replace the
            // shield instead of stacking a second one.
            if (this._buff != null)
            {
				this._buff.ForceRemove();
                this._buff = null;
            }

			this._buff = new BuffBase();
			this._buff.AddShield(this.Regen, 0, null);
			this._buff.Apply(this.gameObject, this.gameObject, this.Duration);

			this._sprite.SetActive(true);
		}
		else
		{
            // Deactivating with no buff present does nothing, and the sprite is left as it is.
            if (this._buff != null)
            {
				this._buff.ForceRemove();
                this._buff = null;
                this._sprite.SetActive(false);
            }
		}
	}

	void Update()
	{
        // This clears the reference once the buff ends, so a later Activate(false) skips
        // ForceRemove.
        if (this._buff != null && this._buff.WillRemove)
        {
			this._sprite.SetActive(false);
            this._buff = null;
        }
	}
}
