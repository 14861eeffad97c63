/*
 * Runs a pooled pickup along one of two paths. InitAndDrop gives it a random sideways and upward
 * velocity, and Update then applies gravity, bounces it on GroundY and collects it when a timer
 * runs out; a tap after it settles collects it too. InitAndFly collects at once. Collect tells the
 * owning queue the item is starting to fly, then Fly tweens it along a random curve to the target.
 * On completion it plays a sound, recycles itself and resets its state for reuse.
 */
using UnityEngine;


//this class allows for the creation of and flight to/from dropped items (primarily coins and diamonds)
//life cycle
//drop/ fly
//fly to queue/ dropped into queue and disables touchith
//fly to world and back
public class DroppedItem : Recyclable {


    private DroppedItemQueue droppedItemQueue;

    private Transform thisTransform;

    #region control
    [Range(0, 360)]
    public float launchAngle = 180;
    protected bool wasDroppedIn;
    public float p1curveIntensity = 7f;
    public float p2curveIntensity = 5f;
    public float minTimeToMove = 1.84f;
    public float maxTimeToMove = 2f;
    public FlyingCurve flightEase;
    public AnimationCurve a;
    #endregion

    Vector3 destination;
    Vector3 start;
    Vector3 p1;
    Vector3 p2;
    #region sounds
    public SoundEnum spawnSound;
    public SoundEnum bounceSound;
    public SoundEnum arriveSound;
    #endregion
    public bool showPath;

    protected bool onGound = false;
    private float bounceCount = 0;

    //auto collect
    private float autoCollectTimer = 0.0f;

    //drop physics constants
    private float MIN_DROP_X = -7.5f;
    private float MAX_DROP_X = 7.5f;
    private float MIN_DROP_Y = 20.0f;
    private float MAX_DROP_Y = 30.0f;
    private float MAX_BOUNCE_COUNT = 2;

    private float AUTO_COLLECT_TIME = 10f;
    private float GRAVITY = -100.0f;
    private float GroundY = -1.26f;
    private float GROUND_OFFSET = -1.26f;

    private Vector3 velocity = Vector3.zero;
    private float SPHERE_CAST_MAX_DISTANCE = 1f;
    private float SPHERE_CAST_RADIUS = 0.5f;
    private Vector3 SPHERE_CAST_DIRECTION = new Vector3(0, 0, 1);

    private int layerMaskMain;



    public double value { get; set; }
    public DroppedItemType droppedItemType { get; set; }

    public TouchableButton touchableButton;

    private Vector3 touchableFlyToPos;

    //0 Explode
    //1 Magical
    //2 Custom


    public enum FlyingCurve {
        Explode,
        Magical,
        Custom
    }



    protected void Awake() {
        thisTransform = transform;
        // Bitmask with every layer set except NonTouchable.
        layerMaskMain = ~(1 << LayerMask.NameToLayer("NonTouchable"));

        touchableButton.onTouch += TouchHandler;
    }

    // Use this for initialization
    protected void Start() {
        // Until Start runs, GroundY keeps its field value.
        GroundY = BackgroundModel.instance.GetGroundPos().y + GROUND_OFFSET;
    }

    void OnDestroy() {
        touchableButton.onTouch -= TouchHandler;
    }

    // Update is called once per frame
    protected void Update() {
        if (onGound) {
            // Move when above the ground
            if (thisTransform.position.y > GroundY) {
                thisTransform.position += velocity * Time.deltaTime;
                Vector3 position;

                // Check if onground 
                if (thisTransform.position.y < GroundY) {
                    // Check if can bounce
                    if (bounceCount < MAX_BOUNCE_COUNT) {
                        // The first bounce plays at full volume and the second at 0.3.
                        if (bounceCount < 2) {
                            float bvolume = 1;
                            if (bounceCount >= 1) {
                                bvolume = 0.3f;
                            }
                            AudioController.instance.PlaySound(bounceSound, AudioGroupEnum.SoundEffects, bvolume);
                        }
                        // A slow impact ends bouncing; the count then climbs past the maximum,
                        // which still satisfies the tap test.
                        if (Mathf.Abs(velocity.y) < 2) {
                            bounceCount = MAX_BOUNCE_COUNT;
                        }

                        // Bounce
                        position = thisTransform.position;
                        position.y = GroundY + 0.001f;
                        thisTransform.position = position;

                        bounceCount++;
                        // A landing at y velocity -30 rebounds at 9, and horizontal speed drops to
                        // 60%.
                        velocity.y *= -0.3f;
                        velocity.x *= 0.6f;
                    } else {
                        // Lock on the ground
                        position = thisTransform.position;
                        position.y = GroundY;
                        thisTransform.position = position;
                    }
                }

                // Apply gravity
                velocity = velocity + new Vector3(0, GRAVITY * Time.deltaTime, 0);
            }

            // Auto collect after timer
            if (autoCollectTimer > 0) {
                // Counts down only while onGound is set; Collect clears it, so a tapped item is
                // not collected twice.
                autoCollectTimer -= Time.deltaTime;
                if (autoCollectTimer <= 0) {
                    Collect();
                }
            }
        }
    }

    public virtual void Fly(Vector3 startPos, Vector3 targetPos) {
        if (!OptionsController.instance.lowSettingsMode) {

            // Custom leaves curve a as assigned in the inspector.
            switch (flightEase) {
                case FlyingCurve.Explode:
                    Keyframe k1 = new Keyframe(0, 0, 0.3691298f, 0.3691298f); k1.tangentMode = 0;
                    Keyframe k2 = new Keyframe(0.05611026f, 0.05330608f, 2.744278f, 2.744278f); k2.tangentMode = 0;
                    Keyframe k3 = new Keyframe(0.0824248f, 0.1152204f, 0.9691715f, 0.9691715f); k3.tangentMode = 0;
                    Keyframe k4 = new Keyframe(1f, 1f, 1.158052f, 1.158052f); k4.tangentMode = 0;
                    Keyframe[] kArray = { k1, k2, k3, k4 };
                    a = new AnimationCurve(kArray);
                    break;
                case FlyingCurve.Magical:
                    Keyframe km1 = new Keyframe(0, 0, 2.579015f, 2.579015f); km1.tangentMode = 0;
                    Keyframe km2 = new Keyframe(0.7902567f, 0.9339657f, -0.0442813f, -0.0442813f); km2.tangentMode = 0;
                    Keyframe km3 = new Keyframe(1f, 1f, 2.283509f, 2.283509f); km3.tangentMode = 0;
                    Keyframe[] kArrayM = { km1, km2, km3 };
                    a = new AnimationCurve(kArrayM);
                    break;
            }

            // A random delay of up to 0.1 s keeps many items from sounding at once.
            Invoke("PlaySpawnSound", Random.Range(0f, 0.1f));

            transform.position = startPos;
            this.start = startPos;
            this.destination = targetPos;

            // Launch direction
            float pct = Random.value;
            // The launch direction deviates from the straight line by up to half of launchAngle
            // either way; 180 allows up to 90 degrees.
            float angle = Random.Range(-0.5f * launchAngle, 0.5f * launchAngle);
            Vector3 moveDir = destination - start;
            moveDir = Quaternion.AngleAxis(angle, Vector3.back) * moveDir;
            moveDir = moveDir.normalized;

            // P1
            p1 = start + moveDir * pct * p1curveIntensity;

            if (Random.value < 0.5f) {
                // Bite to left or right
                Vector3 normal = (start - destination);
                normal.Normalize();
                // Mirrors moveDir about the destination-to-start axis, so p2 bends off to the
                // other side near the destination.
                Vector3 outgoing = (moveDir - 2 * Vector3.Dot(moveDir, normal) * normal);
                outgoing.Normalize();
                p2 = destination + outgoing * pct * p2curveIntensity;
            } else {
                // Bite forward
                p2 = destination + moveDir * pct * p2curveIntensity;
            }

            float moveTime = Random.Range(minTimeToMove, maxTimeToMove);

            // Both tweens share moveTime and ease a; the spin reaches up to eight full turns
            // either way, and completion triggers OnFlyCompletedAction.
            LeanTween.move(gameObject, new Vector3[] { start, p2, p1, destination }, moveTime).setEase(a).setOnComplete(delegate () {
                OnFlyCompletedAction();
            });
            LeanTween.rotate(gameObject, Vector3.back * Random.Range(-1f, 1f) * 360 * 8, moveTime).setEase(a);

        } else {
            //disables throwing items while in low settings mode
            OnFlyCompletedAction();
        }
    }
    //lets us see where curve bezeier will be while moving
    void OnDrawGizmos() {
        if (showPath) {
            LeanTween.drawBezierPath(start, p1, p2, destination, 0f, null);
        }
    }

    void PlaySpawnSound() {
        AudioController.instance.PlaySound(spawnSound, AudioGroupEnum.SoundEffects);
    }


    //drop safely in the game
    public void InitAndDrop(double amount, Vector3 spawnPos, Vector3 flyToPos, DroppedItemType itemType, DroppedItemQueue queue) {
        Init(amount, spawnPos, flyToPos, itemType, queue);

        onGound = true;
        value = amount;
        droppedItemType = itemType;
        wasDroppedIn = true;

        Invoke("PlaySpawnSound", Random.Range(0f, 0.1f));
    }


    //drop to raw UI instead of with physics into game position
    public void InitAndFly(double amount, Vector3 spawnPos, Vector3 flyToPos, DroppedItemType itemType, DroppedItemQueue queue) {
        Init(amount, spawnPos, flyToPos, itemType, queue);

        onGound = false;
        value = amount;
        wasDroppedIn = false;

        Collect();
    }
    protected void Init(double amount, Vector3 spawnPos, Vector3 flyToPos, DroppedItemType itemType, DroppedItemQueue queue) {
        // A spawn point below ground is raised one unit above it, so Update's above-ground test
        // holds.
        if (spawnPos.y < GroundY) {
            spawnPos.y = GroundY + 1;
        }
        transform.position = spawnPos;
        touchableFlyToPos = flyToPos;

        //Random Drop
        float x = Random.Range(MIN_DROP_X, MAX_DROP_X);
        float minDrop = 2.5f;
        // Values inside plus or minus 2.5 are pushed outward by 2.5 (1.0 becomes 3.5, -1.0 becomes
        // -3.5), so horizontal speed always lies between 2.5 and 7.5.
        if (x < minDrop && x > -minDrop) {
            //left
            if (x <= 0) {
                x -= minDrop;
            }
            //right
            else if (x > 0) {
                x += minDrop;
            }
        }
        velocity = new Vector3(x, Random.Range(MIN_DROP_Y, MAX_DROP_Y), 0);

        droppedItemType = itemType;
        droppedItemQueue = queue;

        // Auto collect fires between 8.5 and 11.5 seconds after the drop.
        autoCollectTimer = AUTO_COLLECT_TIME + 3 * (Random.value - 0.5f);

    }

    //inits and puts item on queue to fly UI collect to queue icon
    public void Collect() {
        bool isHUD = true;
        // An item on the ground is in world space, so isHUD is false and the queue moves it into
        // HUD space.
        if (onGound) {
            isHUD = false;
        }
        droppedItemQueue.ItemBeginFlying(this, isHUD);
        //To fix the issue of player keep tapping diamond, and cause the later tap to dnot count.
        onGound = false;
        Fly(transform.localPosition, touchableFlyToPos);

    }

    protected virtual void OnFlyCompletedAction() {
        AudioController.instance.PlaySound(arriveSound, AudioGroupEnum.SoundEffects);
        Recycle();
        onGound = false;
        // State is reset after Recycle, so a reused item starts with no bounces and a full timer.
        autoCollectTimer = AUTO_COLLECT_TIME;
        bounceCount = 0;
    }

    public bool IsOnGround() {
        return onGound;
    }

    protected void TouchHandler(int touchIndex, TouchType touchType, Vector3 position) {
        if (touchType == TouchType.Ended) {
            // Requires at least MAX_BOUNCE_COUNT - 1 bounces, so an item can't be tapped during
            // its first arc.
            if (onGound && bounceCount >= MAX_BOUNCE_COUNT - 1) {
                Collect();
            }
        }
    }
}
