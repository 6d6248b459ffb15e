/*
 * Drives a 2D platformer character and its chain of follower clones: walking, counted multi-jumps,
 * wall grabs and wall jumps, held-jump thrust, death, and handing control to a clone. The
 * CollisionControl2D component pushes floor and wall contact in through the CC* callbacks that
 * Start subscribes. Those callbacks reset the jump state and show or arm the wall indicator.
 * Update reads jump input for the object that receives player input, and clones instead steer
 * toward CloneParent. FixedUpdate applies walking and LateUpdate hides the indicator when no side
 * wall is touched. The leader repeats its jumps, jump holds, glide detach, flips and wall contact
 * on every clone in CloneList, and CloneInit renumbers that list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CharControl : MonoBehaviour, IPreloadable {

    /// <summary>
    /// Loads the effect and audio assets into fields and builds the wall indicator as a hidden
    /// child at the character's origin. The null check means repeated calls, including the one from
    /// Start, never add a second indicator. In the scene named "PreloaderScene" each effect is
    /// instantiated once and destroyed after 0.016 seconds.
    /// </summary>
    public void PreloadAssets() {
        _jetParticle = AssetManager.Instance.Load("Jetpack");
        _jumpParticle = AssetManager.Instance.Load("Particles/JumpDust/JumpDust");
		// The `as` cast leaves _jumpAudio null if the loaded object is not an AudioClip.
		_jumpAudio = AssetManager.Instance.Load("Audio/jump") as AudioClip;
        _alienDeathEffect = AssetManager.Instance.Load("Particles/GalakZ/AlienDeath");

		if (_wallIndicator == null) {
			_wallIndicator = GameObject.Instantiate(AssetManager.Instance.Load("WallJumpIndicator")) as GameObject;
			_wallIndicator.transform.SetParent(gameObject.transform);
			_wallIndicator.transform.localPosition = Vector3.zero;
			_wallIndicator.SetActive(false);
		}

		if (SceneManager.GetActiveScene().name == "PreloaderScene") {
			Destroy((GameObject.Instantiate(_jetParticle)) as GameObject, 0.016f);
			Destroy((GameObject.Instantiate(_jumpParticle)) as GameObject, 0.016f);
			Destroy((GameObject.Instantiate(_alienDeathEffect)) as GameObject, 0.016f);
		}
	}

    // Use this for initialization
    void Awake () {
        // Awake runs before Start, so the cached components and the gravity setting are in place
        // before Start subscribes to their events.
        _walkSpeed = 0.0f;
        _jumping = false;
        _nextWallJump = false;
        _turnWallJump = false;
        _didWallJump = false;
        _didWallGrab = false;
        CurrentJumps = 0;
        _flipTween = null;
        _prevAnimState = "";
        _entity = gameObject.GetComponent<Entity>();
        _currentTarget = null;
        _glideTrail = null;
        _collider2d = gameObject.GetComponent<CollisionControl2D>();
        _collider2d.setUseGravity(true);
        _fallCounter = 0;
        _knockbackCounter = 0.0f;
        _playerControl = gameObject.GetComponent<PlayerControl>();
    }

    // Use this for initialization
    void Start () {
        // PreloadAssets must come first, because the collision callbacks subscribed below touch
        // _wallIndicator, and CloneInit caches AlienRig.
        PreloadAssets();
        CloneInit();

        _entity.EntityOnHealthDamage += EntityOnHealthDamage;
        _entity.EntityOnDeath += EntityOnDeath;

        _collider2d.CCFloorCheck += CCFloorCheck;
        _collider2d.CCWallJump += CCWallJump;
        _collider2d.CCLeftWallCheck += CCLeftWallCheck;
        _collider2d.CCRightWallCheck += CCRightWallCheck;
    }

    void OnDestroy() {
    }

    /// <summary>
    /// A clone marks itself -1 and asks its parent to rebuild, and CloneInit drops -1 entries, so
    /// the clone leaves the chain. A leader has no CloneParent and passes control on through
    /// cloneInherit. Both then pop upward, grow to 1.3 over 0.4 s, shrink to zero over 0.1 s and
    /// spin once. After 0.5 s the death effect is spawned under GameStage at the sprite's offset
    /// position.
    /// </summary>
    public void OnDeath() {
        if (CloneParent != null)	{
            CloneNumber = -1;
            CloneParent.GetComponent<CharControl>().CloneInit();
        } else {
            cloneInherit();
        }
        _collider2d.setVelocityY(18.0f);
        Sequence scaleSeq = new Sequence();
        scaleSeq.PushBack(LeanTween.scale(gameObject, new Vector3(1.3f, 1.3f, 1.3f), 0.4f));
        scaleSeq.PushBack(LeanTween.scale(gameObject, new Vector3(0.0f, 0.0f, 0.0f), 0.1f));
        scaleSeq.Run();
        // Mathf.Sign returns 1 for zero, so a character standing still spins +360 degrees.
        LeanTween.rotateAround(AlienRig.PivotObject, Vector3.forward, 360.0f * Mathf.Sign(_walkSpeed), 0.4f);
        LeanTween.delayedCall(gameObject, 0.5f, () => {
            GameObject death = GameObject.Instantiate(_alienDeathEffect) as GameObject;
            death.transform.SetParent(GameObject.Find("GameStage").transform);
            death.transform.localPosition = gameObject.transform.localPosition + (Vector3)TargetFunctions.getSpriteOffset(gameObject);
        });
    }

    /// <summary>
    /// Reports zero while stuck to a wall or dead. A missing _entity counts as alive through the ?.
    /// and ?? operators.
    /// </summary>
    public float getWalkSpeed() {
        if (WallStick || (_entity?.IsDead() ?? false)) {
            return 0.0f;
        } else {
            return _walkSpeed;
        }
    }

    /// <summary>
    /// Eases _walkSpeed toward zero with SmoothDamp, using 0.1 s smoothing and keeping the rate in
    /// _walkAccel. Horizontal velocity is written only when no knockback is running. For the leader
    /// (CloneNumber -1) it is also written only while grounded, so airborne momentum survives
    /// letting go of the controls. Clones are written in every case.
    /// </summary>
    void doStopWalkSpeed() {
        float newSpeed = 0.0f;
        _walkSpeed = Mathf.SmoothDamp(_walkSpeed, newSpeed, ref _walkAccel, 0.1f);
        if (_knockbackCounter <= 0.0f) {
            if (!_jumping || CloneNumber != -1) {
                _collider2d.setVelocityX(_walkSpeed);
            }
        }
        if (ReceivePlayerInput) {
            if (!_jumping) {
                AnimateSpriteState("Idle");
            } else if (_wallIndicator.activeSelf && !_turnWallJump) {
                AnimateSpriteState("Wall");
            } else if (_jumping && !_turnWallJump) {
                AnimateSpriteState("Jump");
            }
        }

        // Releasing walk input always ends a wall grab. doButtonWalk and doWalk set WallStick
        // again only while the player pushes into an armed wall.
        WallStick = false;
    }

    /// <summary>
    /// When a shot is already showing, the rig is put back to the state recorded before that shot.
    /// The new Shoot request is deferred to the end of the frame through frameDelayShoot.
    /// </summary>
    public void AnimateSpriteShoot() {
        if (_prevAnimState == "Shoot" || AlienRig.IsCurrentStateName("Shoot")) {
            AlienRig.Play(_preShootState);
			_prevAnimState = _preShootState;
        }
        StartCoroutine(frameDelayShoot());
    }
    
    IEnumerator frameDelayShoot() {
        yield return new WaitForEndOfFrame();
        AnimateSpriteState("Shoot");
    }

    /// <summary>
    /// Requests are dropped when movement is disabled, when the state is already current, and while
    /// Shoot or ShootWall plays, so a shot is not cut short. A Shoot request records the previous
    /// state in _preShootState for AnimateSpriteShoot. A Shoot request while stuck to a wall plays
    /// ShootWall but records "Shoot". Jump is refused directly after Roll.
    /// </summary>
    public void AnimateSpriteState(string name) {
        if (!_canMove)
        {
            return;
        }

        if (!AlienRig.IsCurrentStateName(name) && !AlienRig.IsCurrentStateName("Shoot") && !AlienRig.IsCurrentStateName("ShootWall")) {
            if (name == "Shoot") {
                _preShootState = _prevAnimState;
            }
            if (WallStick && name == "Shoot") {
                _prevAnimState = name;
                AlienRig.Play("ShootWall");
                return;
            }
            if (name == "Roll" && _prevAnimState == "Jump") {
                AlienRig.Play("Roll");
            }
            if (name == "Jump" && _prevAnimState == "Roll") {
                return;
            }
            // _wallFrames is counted in CCWallJump and reset in DoJump. For example, with 3 wall
            // frames and vertical velocity 2, the Wall state is withheld. Once falling, or after 6
            // frames, it plays.
            if (name == "Wall" && _wallFrames < 6 && _collider2d.GetVelocity().y >= 0.0f) {
                return;
            }
            _prevAnimState = name;
            AlienRig.Play(name);
        }
    }

    /// <summary>
    /// A zero speed leaves facing unchanged. Negative speed faces left. While wall-stuck and
    /// shooting, the facing is inverted. The flip lands at end of frame, and clones copy the
    /// leader's flipX 0.1 s later.
    /// </summary>
    void animateSpriteFlip() {
        if (_walkSpeed != 0.0f) {
            bool shouldFlip = Mathf.Sign(_walkSpeed) < 0.0f;
            if (WallStick && AlienRig.IsCurrentStateName("Shoot")) {
                shouldFlip = !shouldFlip;
            }
            StartCoroutine(flipDelayed(shouldFlip));
            StartCoroutine(cloneFlip());
        }
    }

    IEnumerator flipDelayed(bool f) {
        yield return new WaitForEndOfFrame();
        AlienRig.SprRenderer.flipX = f;
    }

    void initSprites() {
        AlienRig = gameObject.GetComponent<AnimatorBase>();
    }

    /// <summary>
    /// Works on a copy of CloneList, drops destroyed entries and entries numbered -1, and then
    /// numbers the survivors 1..n in order. Each survivor gets this object as parent and
    /// sortingOrder -n. For example, [A, destroyed, B(-1), C] becomes [A, C], numbered 1 and 2 with
    /// sorting orders -1 and -2. When this object is the leader it sorts at 0, in front of its
    /// clones.
    /// </summary>
    public void CloneInit() {
        initSprites();
        List <GameObject> tempList = new List<GameObject>(CloneList);
        // The index advances only when nothing was removed, because Remove shifts later items
        // down. `== null` uses Unity's overloaded equality, which is also true for destroyed
        // objects.
        for (int i = 0; i < tempList.Count;) {
            if (tempList[i] == null || tempList[i].GetComponent<CharControl>().CloneNumber == -1) {
                tempList.Remove(tempList[i]);
                tempList.TrimExcess();
            } else {
                i++;
            }
        }

        CloneList = tempList;
        // Numbering starts at 1 because CloneNumber multiplies the follow distance in
        // cloneChainMovement, and -1 is kept for the leader.
        int count = 1;
        foreach (GameObject clone in CloneList) {
            clone.GetComponent<CharControl>().CloneParent = gameObject;
            clone.GetComponent<CharControl>().CloneNumber = count;
            clone.GetComponent<CharControl>().AlienRig.SprRenderer.sortingOrder = -count;
            count++;
        }
        if (CloneNumber == -1) {
            AlienRig.SprRenderer.sortingOrder = 0;
        }
    }

    /// <summary>
    /// Passes leadership to the first clone (up) or to the last. Every clone gets DidSwap, which
    /// pauses chain following for 0.2 s, and has its x velocity zeroed. The new leader takes over
    /// the remaining clones in their order, is given number -1 with no parent, and re-parents them
    /// through CloneInit. It also receives player input, this object's TouchInput, the camera
    /// target and a 1.2 scale pulse, and is registered with PowerListHandler.
    /// </summary>
    void cloneInherit(bool up=true) {
        // With no clones there is nobody to hand over to, so nothing changes.
        if (CloneList.Count == 0) {
            return;
        }

        GameObject newPlayer;
        List <GameObject> tempList = new List<GameObject>();
        if (up) {
            newPlayer = CloneList[0];
            CloneList[0].GetComponent<CharControl>().DidSwap();
            CloneList[0].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
            for (int i = 1; i < CloneList.Count; ++i) {
                CloneList[i].GetComponent<CharControl>().DidSwap();
                CloneList[i].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
                tempList.Add(CloneList[i]);
            }
        } else {
            newPlayer = CloneList[CloneList.Count - 1];
            CloneList[CloneList.Count - 1].GetComponent<CharControl>().DidSwap();
            CloneList[CloneList.Count - 1].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
            for (int i = 0; i < CloneList.Count - 1; ++i) {
                CloneList[i].GetComponent<CharControl>().DidSwap();
                CloneList[i].GetComponent<CollisionControl2D>().setVelocityX(0.0f);
                tempList.Add(CloneList[i]);
            }
        }

        newPlayer.GetComponent<CharControl>().CloneParent = null;
        newPlayer.GetComponent<CharControl>().CloneList = tempList;
        newPlayer.GetComponent<CharControl>().CloneNumber = -1;
        newPlayer.GetComponent<CharControl>().CloneInit();
        newPlayer.GetComponent<CharControl>().ReceivePlayerInput = true;
        newPlayer.GetComponent<PlayerControl>().TouchInput = _playerControl.TouchInput;
        CameraTarget cTarget = GameObject.FindWithTag("MainCamera").GetComponent<CameraTarget>();
        // The camera follows the new leader only if the main camera carries a CameraTarget.
        if (cTarget != null) {
            cTarget.TargetObject = newPlayer;
        }

        Sequence scaleSeq = new Sequence();
        scaleSeq.PushBack(LeanTween.scale(newPlayer.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.2f, 1.2f, 1.0f), 0.2f));
        scaleSeq.PushBack(LeanTween.scale(newPlayer.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
        scaleSeq.Run();
        
        GameObject.Find("CanvasUI").transform.Find("Power List").GetComponent<PowerListHandler>().AddSource(newPlayer);
    }

    /// <summary>
    /// The new clone runs its own CloneInit first, so its AlienRig is cached before this object's
    /// CloneInit sets its sortingOrder through it. Appending it makes it the highest number, so it
    /// trails furthest.
    /// </summary>
    public void CloneAdd(GameObject newClone) {
        newClone.GetComponent<CharControl>().CloneInit();
        CloneList.Add(newClone);
        CloneInit();
    }

    IEnumerator cloneJumpCoroutine(GameObject c, float delay) {
        yield return new WaitForSeconds(delay);
        c.GetComponent<CharControl>().DoJump(true);
    }

    /// <summary>
    /// Clones jump one after another, at 0.05, 0.10, 0.15 s and so on. Each clone receives the
    /// leader's MaxJumps and its CurrentJumps as read now, which is before the leader's deferred
    /// increment. DoJump(true) then skips the jump limit and scales force by those copied counts.
    /// </summary>
    void cloneJump() {
        float cDelay = 0.05f;
        foreach (GameObject c in CloneList) {
            if (c == null) {
                continue;
            }
            c.GetComponent<CharControl>().CloneJumps = MaxJumps;
            c.GetComponent<CharControl>().CurrentJumps = CurrentJumps;
            StartCoroutine(cloneJumpCoroutine(c, cDelay));
            cDelay += 0.05f;
        }
    }

    void cloneJumpHold() {
        foreach (GameObject c in CloneList)
        {
            if (c == null)
            {
                continue;
            }
            c.GetComponent<CharControl>().DoJumpHold();
        }
    }

    void cloneDetachGlide() {
        foreach (GameObject c in CloneList) {
            if (c == null) {
                continue;
            }
            c.GetComponent<CharControl>().DetachGlideParticle();
        }
    }

    IEnumerator cloneFlip() {
        yield return new WaitForSeconds(0.1f);
        foreach (GameObject c in CloneList)
        {
            if (c == null)
            {
                continue;
            }
            c.GetComponent<CharControl>().AlienRig.SprRenderer.flipX = AlienRig.SprRenderer.flipX;
        }
    }

    /// <summary>
    /// The wall argument is not read by CCWallJump. A clone without player input runs only its
    /// arming and flip block.
    /// </summary>
    void cloneWallJump() {
        foreach (GameObject c in CloneList) {
            if (c == null) {
                continue;
            }
            c.GetComponent<CharControl>().CCWallJump(null);
        }
    }

    /// <summary>
    /// Acts only on the change from airborne to grounded, so repeated floor reports while standing
    /// do nothing. On landing it resets the jump count and wall-jump flags, drops the glide trails
    /// of this object and its clones, ends any wall grab, and snaps the head rotation back to 0.
    /// </summary>
    public void CCFloorCheck(GameObject wall) {
        if (_jumping) {
            _jumping = false;
			if (ReceivePlayerInput) {
				if (_walkSpeed == 0.0f) {
					AnimateSpriteState("Idle");
				} else {
					AnimateSpriteState("Walk");
				}
			}
            _nextWallJump = false;
            _didWallJump = false;
            _didWallGrab = false;
            animateSpriteFlip();
            DetachGlideParticle();
            cloneDetachGlide();

            CurrentJumps = 0;
            _wallIndicator.SetActive(false);
			WallStick = false;
			LeanTween.rotateZ(AlienRig.PivotObject, 0.0f, 0.016f);
        }
    }

    /// <summary>
    /// A player-controlled, airborne character pressing into a side wall gets the indicator on that
    /// side and a _wallFrames tick. A left wall puts the indicator at x -0.85 rotated 180 degrees,
    /// and a right wall at x +0.85. Separately, the first contact arms _nextWallJump, flips the
    /// character and forwards to the clones. The flag stays armed until CCFloorCheck clears it on
    /// landing, so later contacts skip that block.
    /// </summary>
    public void CCWallJump(GameObject wall) {
        if (ReceivePlayerInput && !_collider2d.FrameCollisions.below && towardWall() && _jumping) {
            _didWallJump = false;
            _wallIndicator.SetActive(true);
            if (_collider2d.FrameCollisions.left) {
                _wallIndicator.transform.localPosition = new Vector3(-0.85f, 0.75f, 0.0f);
                _wallIndicator.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
            } else if (_collider2d.FrameCollisions.right) {
                _wallIndicator.transform.localPosition = new Vector3(0.85f, 0.75f, 0.0f);
                _wallIndicator.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
            }

            if (_jumping) {
                _wallFrames += 1;
                AnimateSpriteState("Wall");
            }
        }
        if (!_nextWallJump) {
            _nextWallJump = true;
            animateSpriteFlip();
            StartCoroutine(cloneFlip());
            cloneWallJump();
        }
    }

    /// <summary>
    /// Touching a wall ends a knockback at once and starts braking. CCRightWallCheck does the same
    /// for the other side.
    /// </summary>
    void CCLeftWallCheck(GameObject wall) {
        if (_knockbackCounter > 0.0f) {
            _knockbackCounter = 0.0f;
            doStopWalkSpeed();
        }
    }

    void CCRightWallCheck(GameObject wall) {
        if (_knockbackCounter > 0.0f) {
            _knockbackCounter = 0.0f;
            doStopWalkSpeed();
        }
    }

    /// <summary>
    /// The knockback timer keeps counting down even while dead, but a dead character reads no input
    /// and does not follow.
    /// </summary>
    void Update() {
        if (_knockbackCounter > 0.0f) {
            _knockbackCounter -= Time.deltaTime;
        }
        if (_entity.IsDead()) {
            return;
        }

        if (ReceivePlayerInput) {
            // Walking off a ledge counts as a used jump once _fallCounter reaches 5 while falling
            // faster than 3. For example, MaxJumps 2 leaves one air jump. The turn window at 0.16
            // s blocks this, and its expiry sets the counter to 5 so the next such frame triggers.
            if (!_jumping && !WallStick) {
                if (!_collider2d.FrameCollisions.below && _collider2d.GetVelocity().y < -3.0f) {
                    _fallCounter += 1;
                    if (_fallCounter >= 5 && !_turnWallJump) {
                        _jumping = true;
                        CurrentJumps = 1;
                    }
                }
            }

            // Jump plus down on a PassPlatform nudges the character 0.125 downward and skips jump
            // handling for this frame.
            if (_playerControl.KeyJumpDown() && _playerControl.KeyDown() && _collider2d.FrameCollisions.objectY != null) {
                if (_collider2d.FrameCollisions.objectY.tag == "PassPlatform") {
                    gameObject.transform.Translate(0.0f, -0.125f, 0.0f, Space.World);
                    return;
                }
            }
            //  Triggered by Player Input Device
            if (_playerControl.KeyJumpDown()) {
                DoJump();
            } else if (_playerControl.KeyJump()) {
                DoJumpHold();
            } else if (_playerControl.KeyJumpUp()) {
                // Releasing jump stops the jetpack trail on this object and on the clones.
                _didSwap = true;
                DetachGlideParticle();
                cloneDetachGlide();
            }
        } else {
            // Clones follow CloneParent instead of reading input, so CloneParent must be set for
            // them.
            cloneChainMovement();
        }
    }

    /// <summary>
    /// With walk input, a drag past the threshold sets the target speed and doWalk then applies it.
    /// Without walk input the character brakes.
    /// </summary>
    void FixedUpdate() {
        // Update Walking Info
        if (ReceivePlayerInput) {
            if (_playerControl.KeyWalk()) {
                doCheckWalkDir();
                doWalk();
            } else {
                doStopWalkSpeed();
            }
        }
    }

    void LateUpdate() {
		// `&&` binds tighter than `||`, so the indicator hides when neither side wall is touched
		// or when standing on the floor.
		if (!_collider2d.FrameCollisions.left && !_collider2d.FrameCollisions.right || _collider2d.FrameCollisions.below) {
            _wallIndicator.SetActive(false);
		}
    }

    public void DoCloneSwap(bool up) {
    }

    /// <summary>
    /// Suspends chain following for 0.2 s. cloneInherit calls this on every clone during a
    /// handover.
    /// </summary>
    public void DidSwap() {
        _didSwap = true;
        LeanTween.delayedCall(gameObject, 0.2f, () => {
            _didSwap = false;
        });
    }

    /// <summary>
    /// Acts as a spring toward the parent. The angle points from the parent to this clone, and dist
    /// is their straight-line distance. Rest distance is n × 1.0 airborne or n × 1.75 grounded for
    /// clone number n, and 0.2 when the parent touches a side wall. The force is (rest − dist) ×
    /// cos or sin × 15 (airborne or on a wall) or 30. It is negative when the clone is too far
    /// away, so it pulls toward the parent. Only objects tagged "Player" are pulled.
    /// </summary>
    void cloneChainMovement() {
        if (_knockbackCounter > 0.0f || _didSwap) {
            return;
        }

        float angle = Mathf.Atan2(gameObject.transform.position.y - CloneParent.transform.position.y,
                                gameObject.transform.position.x - CloneParent.transform.position.x);
        float dist = Mathf.Sqrt(Mathf.Pow(CloneParent.transform.position.y - gameObject.transform.position.y, 2) +
                                Mathf.Pow(CloneParent.transform.position.x - gameObject.transform.position.x, 2));
        float cos = Mathf.Cos(angle);
        float sin = Mathf.Sin(angle);

        CollisionControl2D cParentColl = CloneParent.GetComponent<CollisionControl2D>();
        bool onWall = CloneParent.GetComponent<CharControl>().WallStick == true && Mathf.Abs(cParentColl.GetVelocity().y) > 1.5f;

        bool onSurface = cParentColl.FrameCollisions.left || cParentColl.FrameCollisions.right;
        // Off a wall, sin is zeroed, so vertical force stays 0 unless the hop below replaces it.
        // On a wall, this clone's vertical velocity is cleared each frame.
        if (!onSurface) {
            sin = 0.0f;
        } else {
            _collider2d.setVelocityY(0.0f);
        }

        float minDistance = _jumping ? 1.0f * CloneNumber : 1.75f*CloneNumber;
        if (onSurface) {
            minDistance = 0.2f;
        }
        float forceMod = _jumping || onSurface ? 15.0f : 30.0f;
        if (dist > minDistance && gameObject.tag == "Player") {
            Debug.DrawLine(CloneParent.transform.position, gameObject.transform.position);
            // Example for clone 2 on the ground, 5 units right of its parent: rest 3.5, angle 0,
            // cos 1, forceX = (3.5 − 5) × 1 × 30 = −45, later capped at −12.
            float forceX = (minDistance - dist) * cos * forceMod;
            float forceY = (minDistance - dist) * sin * forceMod;
            
            // This check uses forceX before the cap. A strong pull while falling, and not on a
            // wall, turns into a hop of jumpVelocity.
            if (Mathf.Abs(forceX) > 16.0f && _collider2d.GetVelocity().y < 0.0f && !onWall) {
                forceY = _collider2d.jumpVelocity;
            }

            // The vertical sign comes from geometry. A clone above its parent (sin > 0) is pushed
            // down, and one below is pushed up, with magnitude capped at 16. Vertical force is
            // added to the current velocity, while horizontal velocity is replaced.
            float signSin = Mathf.Sign(Mathf.Sin(angle));
            forceY = Mathf.Min(Mathf.Abs(forceY), 16.0f);
            forceY *= signSin * -1.0f;
            
            float signCos = Mathf.Sign(forceX);
            forceX = Mathf.Min(Mathf.Abs(forceX), 12.0f);
            forceX *= signCos;
            
            _collider2d.AddVelocity(new Vector3(0.0f, forceY, 0.0f));
            _collider2d.setVelocityX(forceX);

            if (!onWall) {
                if (!_jumping) {
                    if (Mathf.Abs(forceX) <= 0.1f) {
                        AnimateSpriteState("Idle");
                    } else {
                        AnimateSpriteState("Walk");
                    }
                } else {
                    AnimateSpriteState("Jump");
                }
            }
            // Only the sign of this value matters, for facing. A clone right of its parent (cos >
            // 0) gets a negative speed and faces left, toward it.
            _walkSpeed = -1.0f * cos;
            animateSpriteFlip();
        } else {
            if (!onWall) {
                AnimateSpriteState("Idle");
            }
            // Within rest distance the clone eases to a stop over 0.02 s.
            _walkSpeed = Mathf.SmoothDamp(_walkSpeed, 0.0f, ref _walkAccel, 0.02f);
            _collider2d.setVelocityX(_walkSpeed);
        }

        // When the parent is on a wall, moving vertically faster than 1.5, and this clone is
        // within 0.4, the clone snaps to the parent's x. It then copies the parent's facing, shows
        // Wall, and limits its fall speed to 2.
        if (onWall && GOMacros.getDistanceTo(CloneParent, gameObject) < 0.4f) {
            Vector3 cloneSpot = gameObject.transform.position;
            cloneSpot.x = CloneParent.transform.position.x;
            gameObject.transform.position = cloneSpot;
            AlienRig.SprRenderer.flipX = CloneParent.GetComponent<CharControl>().AlienRig.SprRenderer.flipX;
            AnimateSpriteState("Wall");
            _collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
        }
    }

    /// <summary>
    /// Measures the drag from TouchStart to TouchMoving and ignores drags up to TouchThreshold.
    /// doButtonWalk uses only the sign of the cosine, so any rightward drag means full speed right.
    /// A purely vertical drag gives cos 0, which Mathf.Sign reads as right.
    /// </summary>
    void doCheckWalkDir() {
        float dist = Mathf.Sqrt(Mathf.Pow(_playerControl.TouchMoving.y - _playerControl.TouchStart.y, 2) + 
                                Mathf.Pow(_playerControl.TouchMoving.x - _playerControl.TouchStart.x, 2));
        if (dist > _playerControl.TouchThreshold) {
            float cos = Mathf.Cos(Mathf.Atan2(_playerControl.TouchMoving.y - _playerControl.TouchStart.y, 
                                             _playerControl.TouchMoving.x - _playerControl.TouchStart.x));
            doButtonWalk(cos);
        }
    }

    /// <summary>
    /// Base running speed, scaled by the input's MoveForce and reused as the horizontal push of a
    /// wall jump off a wall that was not grabbed.
    /// </summary>
    private float _maxSpeed = 8.0f;
    private bool _canMove = true;

    /// <summary>
    /// Targets ±8 × MoveForce through SmoothDamp with 0.02 s smoothing. For example, MoveForce 1
    /// and a left drag gives a target of −8. Pushing into an armed, indicated wall grabs it. The
    /// grab sets WallStick, resets the fall counter and limits descent to 2.
    /// </summary>
    void doButtonWalk(float x) {
        if (!_canMove)
        {
            return;
        }

        float newSpeed = _maxSpeed * Mathf.Sign(x);
        newSpeed *= _playerControl.MoveForce;
        _walkSpeed = Mathf.SmoothDamp(_walkSpeed, newSpeed, ref _walkAccel, 0.02f);
        if (_wallIndicator.activeSelf && _nextWallJump && towardWall()) {
            WallStick = true;
            _didWallGrab = true;
            _fallCounter = 0;
            _collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
        }

        if (WallStick && _jumping && towardWall()) {
            AnimateSpriteState("Wall");
        } else if (!_jumping) {
            WallStick = false;

            if (_wallIndicator.activeSelf) {
                AnimateSpriteState("Wall");
            } else {
                AnimateSpriteState("Walk");
            }
        } else {
            // Pushing away from a touched wall in the air opens a 0.16 s turn window with one jump
            // counted. Inside that window DoJump treats a jump as a wall jump and keeps the
            // current direction. If the window expires unused, _fallCounter is set to 5.
            if (_wallIndicator.activeSelf || WallStick) {
                Debug.Log("RESET CURRENT JUMPS TO 1");
                _turnWallJump = true;
                CurrentJumps = 1;
                LeanTween.delayedCall(gameObject, 0.16f, () => {
                    if (_turnWallJump) {
                        _turnWallJump = false;
                        _fallCounter = 5;
                    }
                });
            }
            
            WallStick = false;
            AnimateSpriteState("Jump");
        }
        animateSpriteFlip();
    }

    /// <summary>
    /// Zero speed never counts as toward a wall, so standing still cannot grab.
    /// </summary>
    bool towardWall() {
        return (_walkSpeed < 0 && _collider2d.FrameCollisions.left) ||
            (_walkSpeed > 0 && _collider2d.FrameCollisions.right);
    }

    /// <summary>
    /// With movement disabled, a grounded character coasts to a stop over 0.16 s, and an airborne
    /// one keeps its velocity. During the 0.25 s after a wall jump, and during knockback,
    /// horizontal velocity is not overwritten, so those impulses carry through.
    /// </summary>
    void doWalk() {
        if (!_canMove) {
            if (!_jumping) {
                _walkSpeed = Mathf.SmoothDamp(_walkSpeed, 0.0f, ref _walkAccel, 0.16f);
                _collider2d.setVelocityX(_walkSpeed);
            }
            return;
        }

        if (!_didWallJump && _knockbackCounter <= 0.0f) {
            _collider2d.setVelocityX(_walkSpeed);
        }
        if (_wallIndicator.activeSelf && _nextWallJump && towardWall()) {
            WallStick = true;
            _didWallGrab = true;
            _fallCounter = 0;
            _collider2d.setVelocityY(Mathf.Max(_collider2d.GetVelocity().y, -2.0f));
        }

        if (_walkSpeed != 0.0f) {
            if (!_jumping) {
                if (_wallIndicator.activeSelf) {
                    AnimateSpriteState("Wall");
                } else {
                    AnimateSpriteState("Walk");
                }
            }
        }
    }

    /// <summary>
    /// Refuses when all jumps are used, unless a clone triggered it or a side wall is touched. A
    /// wall jump needs wall contact or the turn window, plus an armed wall and being airborne. It
    /// resets the count to 0 and reverses direction unless turning. While stuck it pushes off at
    /// 0.5, otherwise at full speed.
    /// </summary>
    public void DoJump(bool fromClone=false) {
        bool wallJump = gameObject.GetComponent<CollisionControl2D>().FrameCollisions.left || gameObject.GetComponent<CollisionControl2D>().FrameCollisions.right;
        if ((CurrentJumps >= MaxJumps) && !fromClone && !wallJump) {
            return;
        }
        _jumpHoldTime = 0.0f;
        _wallFrames = 0;
        wallJump = wallJump || _turnWallJump;
        wallJump = wallJump && _nextWallJump && _jumping;
        if (wallJump) {
            CurrentJumps = 0;
            if (!_turnWallJump) {
                _walkSpeed *= -1;
            }
            if (WallStick) {
                _collider2d.setVelocityX(Mathf.Sign(_walkSpeed) * 0.5f);
            } else {
                _didWallGrab = false;
                _collider2d.setVelocityX(Mathf.Sign(_walkSpeed) * _maxSpeed);
            }
            _didWallJump = true;
            gameObject.SendMessage("OnWallJump", SendMessageOptions.DontRequireReceiver);
            LeanTween.delayedCall(gameObject, 0.25f, () => {
                _didWallJump = false;
            });
        }

        if (ReceivePlayerInput) {
            if (wallJump) {
                makeWallJumpParticle();
            } else if (CurrentJumps >= 0) {
                makeJumpParticle();
            }
            _turnWallJump = false;
        }

		if ((CurrentJumps < MaxJumps) || wallJump || fromClone) {
			GameObject head = AlienRig.PivotObject;
			int maxJumps = fromClone ? CloneJumps : MaxJumps;
			// Later jumps are weaker. With MaxJumps 2 the first jump uses 1.0 and the second 1 −
			// 0.5 × 0.55 = 0.725, each multiplied by 0.8 × jumpVelocity.
			float forceMod = 1.0f - ((float)CurrentJumps / (float)maxJumps * 0.55f);
            bool didExit = false;
			if (CurrentJumps != 0) {
				_didWallGrab = false;
				gameObject.SendMessage("OnDoubleJump", SendMessageOptions.DontRequireReceiver);
			} else {
                // Only the first jump looks for a PickUpExit on the "Doodads" layer within radius
                // 1. A successful exit cancels the upward velocity and releases input.
                Collider2D[] colliders =  Physics2D.OverlapCircleAll(GOMacros.getGlobalPos(gameObject), 1.0f, 1 << LayerMask.NameToLayer("Doodads"));
                foreach (Collider2D c in colliders) {
                    if (c != null) {
                        PickUpExit exit = c.gameObject.GetComponent<PickUpExit>();
                        if (exit != null) {
                            if (exit.doExit()) {
                                didExit = true;
                            }
                        }
                    }
                }
                gameObject.SendMessage("OnJump", SendMessageOptions.DontRequireReceiver);
            }
			if (!didExit) {
				_collider2d.setVelocityY(_collider2d.jumpVelocity * forceMod * 0.8f);
			}

			if (_didWallJump) {
				LeanTween.delayedCall(gameObject, 0.032f, () => {
					animateSpriteFlip();
				});
				_wallIndicator.SetActive(false);
			}

			// Cancelling the previous head tween keeps spins from stacking on repeated jumps.
			if ((_flipTween != null) && (_flipTween.trans == head.transform)) {
				LeanTween.cancel(_flipTween.id, true);
				_flipTween = null;
			}

			// This callback reads CurrentJumps when the tween completes. After a wall grab it only
			// ends the stick. Otherwise an air jump or wall jump spins the head a full turn,
			// opposite to the walk direction, over 0.5 s.
			_flipTween = LeanTween.rotateZ(head, 0, 0.016f).setOnComplete(() => {
				bool flipping = (CurrentJumps > 0) || wallJump;
				if (_didWallGrab) {
					WallStick = false;
				} else if (!didExit && flipping) {
					_didWallGrab = false;
					LeanTween.rotateAround(head, Vector3.forward, -360.0f * Mathf.Sign(_walkSpeed), 0.5f);
				}
			});
			Sequence scaleSeq = new Sequence();
			scaleSeq.PushBack(new LTDescr[]{LeanTween.scale(head, new Vector3(1.0f, 1.0f, 1.0f), 0.016f), _flipTween});
			// _jumping and the incremented count are set only after the 0.016 s head tweens
			// finish, not at the moment of the jump.
			scaleSeq.PushBack(new System.Action(() => {
				_jumping = true;
				_fallCounter = 0;

				CurrentJumps += 1;
			}));
			scaleSeq.Run();
			AudioManager.Instance.PlayOneShot(_jumpAudio, 0.5f);
			cloneJump();
            if (didExit) {
                ReleaseInput();
            }
		}
    }

    /// <summary>
    /// Ground jumps show the full dust effect. Air jumps (CurrentJumps &gt; 0) hide SpriteBot and
    /// turn off the root emission. The pieces are mirrored by the current walk direction at ±45
    /// degrees. Each effect is parented to GameStage and destroyed after 2 s.
    /// </summary>
    void makeJumpParticle() {
        GameObject jump = Instantiate(_jumpParticle, 
                                      gameObject.transform.position, 
                                      gameObject.transform.rotation) as GameObject;
        var psj = jump.GetComponent<ParticleSystem>();
        if (CurrentJumps > 0) {
            jump.transform.Find("SpriteBot").gameObject.SetActive(false);
            var et = jump.GetComponent<ParticleSystem>().emission;
            et.enabled = false;
        }

        if (_walkSpeed > 0.0f) {
            jump.transform.Find("Direction").eulerAngles = new Vector3(0.0f, 0.0f, -45.0f);
            jump.transform.Find("SpriteBot").gameObject.SetScale(-1.7f, 1.0f, 1.0f);
            jump.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(-0.15f, 1.25f, 0.0f);
            jump.transform.Find("SpriteDirection").gameObject.SetScale(1.0f, 1.0f, 1.0f);
            jump.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, 1.25f, 0.0f);
        } else {
            jump.transform.Find("Direction").eulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
            jump.transform.Find("SpriteBot").gameObject.SetScale(1.7f, 1.0f, 1.0f);
            jump.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0.15f, 1.25f, 0.0f);
            jump.transform.Find("SpriteDirection").gameObject.SetScale(-1.0f, 1.0f, 1.0f);
            jump.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, 1.25f, 0.0f);
        }

        jump.transform.SetParent(GameObject.Find("GameStage").transform);

        psj.Play();
        Destroy(jump, 2.0f);
    }

    void makeWallJumpParticle() {
        GameObject jump;
        Vector3 offset = Vector3.zero;
        Vector3 dir = Vector3.zero;
        bool isWall = _collider2d.FrameCollisions.left;
        // In the turn window the side comes from motion rather than contact, so moving right is
        // treated like leaving a left wall.
        if (_turnWallJump) {
            isWall = _walkSpeed > 0.0f;
        }
        if (isWall) {
            offset.x = 0.2f;
            dir.z = 300.0f;
        }
        else {
            offset.x = -0.2f;
            dir.z = 30.0f;
        }
        jump = Instantiate(_jumpParticle,
                                      _wallIndicator.transform.position + offset,
                                      gameObject.transform.rotation) as GameObject;
        jump.transform.eulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
        var psj = jump.GetComponent<ParticleSystem>();

        jump.transform.Find("Direction").eulerAngles = dir;
        if (isWall)
        {
            // startRotation is in radians, so PI/2 is a quarter turn.
            jump.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startRotation = Mathf.PI/2;
            jump.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startSize = 3.0f;
            jump.transform.Find("SpriteBot").gameObject.SetScale(0.5f, 1.0f, 1.0f);
            jump.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0.0f, -1.25f, 0.0f);
            jump.transform.Find("SpriteDirection").gameObject.GetComponent<ParticleSystem>().startRotation = Mathf.PI/2;
            jump.transform.Find("SpriteDirection").gameObject.SetScale(-1.0f, 1.0f, 1.0f);
            jump.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, -0.15f, 0.0f);
        }
        else {
            jump.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startRotation = Mathf.PI/2;
            jump.transform.Find("SpriteBot").gameObject.GetComponent<ParticleSystem>().startSize = 3.0f;
            jump.transform.Find("SpriteBot").gameObject.SetScale(-0.5f, 1.0f, 1.0f);
            jump.transform.Find("SpriteBot").gameObject.transform.localPosition = new Vector3(0.0f, 1.25f, 0.0f);
            jump.transform.Find("SpriteDirection").gameObject.GetComponent<ParticleSystem>().startRotation = Mathf.PI / 2;
            jump.transform.Find("SpriteDirection").gameObject.SetScale(1.0f, 1.0f, 1.0f);
            jump.transform.Find("SpriteDirection").gameObject.transform.localPosition = new Vector3(0.0f, 0.15f, 0.0f);
        }

        jump.transform.SetParent(GameObject.Find("GameStage").transform);

        psj.Play();

        Destroy(jump, 2.0f);
    }

    /// <summary>
    /// Adds 35 × deltaTime × JumpForce upward each frame while touching neither ceiling nor floor.
    /// At 60 fps with JumpForce 1 that is about 0.58 per frame, or 35 per second. After 0.1 s of
    /// holding, one jet trail is attached at y 0.7, drawn behind the character (order −10). DoJump
    /// resets the hold timer.
    /// </summary>
    public void DoJumpHold() {
        if (!_collider2d.FrameCollisions.above && !_collider2d.FrameCollisions.below) {
            float velocity = 35.0f * Time.deltaTime * _playerControl.JumpForce;
            _collider2d.AddVelocity(new Vector3(0, velocity, 0));
        }
        _jumpHoldTime += Time.deltaTime;
        if (_glideTrail == null && _jumpHoldTime > 0.1f) {
            GameObject jet = Instantiate(_jetParticle, 
                                         gameObject.transform.position, 
                                         gameObject.transform.rotation) as GameObject;
            jet.name = "PlayerJetTrail";
            jet.transform.SetParent(gameObject.transform);
            Vector3 jetTrans = jet.transform.localPosition;
            jetTrans.y = 0.7f;
            jet.transform.localPosition = jetTrans;
            ParticleSystem psj = jet.GetComponent<ParticleSystem>();
            psj.Play();
            psj.GetComponent<Renderer>().sortingLayerName = "Characters";
            psj.GetComponent<Renderer>().sortingOrder = -10;
            _glideTrail = jet;
        }
        cloneJumpHold();
    }

    /// <summary>
    /// Unparenting leaves the particles already emitted in the world while emission stops. Clearing
    /// the reference lets the next hold create a fresh trail.
    /// </summary>
    public void DetachGlideParticle() {
        // needs to only remove particles - this acts like a combust
        if (_glideTrail != null) {
            ParticleSystem psj = _glideTrail.GetComponentInChildren<ParticleSystem>();
            _glideTrail.transform.SetParent(null);
            var et = psj.emission;
            et.enabled = false;
            et.rate = new ParticleSystem.MinMaxCurve(0);

            Destroy(_glideTrail, 1.0f);
            _glideTrail = null;
        }
    }

    /// <summary>
    /// Impact feedback runs on death, and a lighter one on damage.
    /// </summary>
    void EntityOnDeath(Bullet bullet) {
        FeedbackService.Manager.ImpactHeavy();
    }

    void EntityOnHealthDamage(Bullet bullet) { 
        FeedbackService.Manager.ImpactMedium();
    }

    /// <summary>
    /// Marks the character airborne with one jump used and runs the timer for f seconds. While it
    /// runs, walking and braking leave horizontal velocity alone and clones skip following. Wall
    /// contact ends it early.
    /// </summary>
    public void AddKnockback(float f) {
        _jumping = true;
        CurrentJumps = 1;
        _knockbackCounter = f;
    }

    public void SetCanMove(bool b)
    {
        _canMove = b;
    }

    public bool GetCanMove()
    {
        return _canMove;
    }

    /// <summary>
    /// Clearing _walkAccel as well keeps SmoothDamp from carrying leftover momentum into the next
    /// walk.
    /// </summary>
    public void ReleaseInput()
    {
        _walkSpeed = 0.0f;
        _walkAccel = 0.0f;
        _playerControl.ReleaseInput();
    }

    // Private Variables
    private float _walkSpeed, _walkAccel;

    // Using Standard Public Variables to act as Component Variables

    public GameObject PrefabBullet;

    /// <summary>
    /// True for the leader that reads input. Objects with false follow CloneParent in Update.
    /// </summary>
    public bool ReceivePlayerInput;

    public GameObject CloneParent;
    public List <GameObject> CloneList;
    /// <summary>
    /// −1 marks the leader, or a clone leaving the chain. 1..n is the position behind the leader.
    /// </summary>
    public int CloneNumber;
    public int MaxJumps;
    /// <summary>
    /// Jumps used since landing. It is raised after each jump sequence, set to 1 by falling,
    /// knockback or the turn window, and reset on landing or wall jump.
    /// </summary>
    public int CurrentJumps;
    /// <summary>
    /// The leader's MaxJumps, copied in so a clone's force scaling matches the leader's.
    /// </summary>
    public int CloneJumps;
    public bool WallStick;

    public int DataIndex;

    private Object _jetParticle;
    private GameObject _glideTrail;
    private GameObject _wallIndicator;
    private Object _jumpParticle;
    private Object _alienDeathEffect;
    public LayerMask TargetMask;
    /// <summary>
    /// Airborne flag, set after a jump, a detected fall or a knockback, and cleared only by
    /// CCFloorCheck.
    /// </summary>
    private bool _jumping;
    /// <summary>
    /// Armed by wall contact and cleared on landing. Wall grabs and wall jumps require it.
    /// </summary>
    private bool _nextWallJump;
    private bool _turnWallJump;
    /// <summary>
    /// True for 0.25 s after a wall jump, which keeps doWalk from overriding the push-off.
    /// </summary>
    private bool _didWallJump;
    private bool _didWallGrab;
    /// <summary>
    /// Wall contacts since the last jump. AnimateSpriteState holds back Wall for the first 6 while
    /// rising.
    /// </summary>
    private int _wallFrames;
    private LTDescr _flipTween;
    private AudioClip _jumpAudio;

    /// <summary>
    /// Last state requested through AnimateSpriteState, used for the Roll/Jump rules and shot
    /// restore.
    /// </summary>
    private string _prevAnimState;
    private string _preShootState;
    public AnimatorBase AlienRig;
    /// <summary>
    /// Frames spent falling. Reaching 5 outside the turn window marks the character airborne.
    /// </summary>
    private int _fallCounter;
    private float _knockbackCounter;

    private float _jumpHoldTime;

    private Entity _entity;
    private GameObject _currentTarget;

    private CollisionControl2D _collider2d;
    private PlayerControl _playerControl;

    /// <summary>
    /// While true, cloneChainMovement does nothing. DidSwap clears it after 0.2 s.
    /// </summary>
    bool _didSwap;

    bool _didRelease;
}
