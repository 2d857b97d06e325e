/*
 * Steers a player from mouse or touch drags and handles carrying, shooting and knocking into
 * others with a puck. Update records the drag's start and current point in world space, and
 * FixedUpdate turns their difference into a velocity and eases the rotation toward the direction
 * of travel. Touching the puck parents it under the "PuckPosition" child and makes it kinematic
 * until Shoot releases it. A quick double click shoots, and touching a hostile AI knocks it back
 * and makes it shoot. While halt is set, through HaltMove or the constructor of no other state,
 * steering pauses until haltDelay passes, and nothing runs while GManager reports no game in
 * progress.
 */
using UnityEngine;

public class PlayerControls : MonoBehaviour
{
    private bool isMoving = true;
    private bool halt;
    private bool isBroken;
    private bool setPuckPosition;
    private bool hitting;
    private bool boosting;
    private bool hasPuck;

    /// <summary>
    /// minDrag and maxDrag are world-space drag lengths that pick the speed tier, and boostSpeed is
    /// the top speed, lowered by speedReducer while the puck is held.
    /// </summary>
    [SerializeField]
    private float rotationSpeed = 2f,
                  minDrag = 5,
                  maxDrag = 10,
                  repelForce = 20f,
                  shootForce = 10,
                  concussionPuckForce = 10f,
                  boostSpeed = 4f,
                  clickDelay = 0.5f,
                  haltDelay = 0.3f,
                  boostDelay = 3f,
                  speedReducer = 1f;

    private Vector2 beginVector,
                    endVector,
                    direction;

    private Rigidbody rb;

    private Animator anim,
                     hockeyAnim;

    private SphereCollider sphere;

    private Transform player,
                      puckPos,
                      puck;

    /// <summary>
    /// maxSpeed keeps the undiminished boostSpeed so releasing the puck can restore it.
    /// </summary>
    private float clickTime = 0,
                  currentSpeed = 0f,
                  haltTimer,
                  boostTimer,
                  maxSpeed;

    private int clickCount = 0;

    private IKManager ikManager;

    [SerializeField]
    private GameObject handHockey,
                       ikHockey;
    [SerializeField]
    private float speed;
    private AudioSource aSource;
    [SerializeField]
    private AudioClip hitClip, hitOther;

    private void Start()
    {
        aSource = GetComponent<AudioSource>();
        // This is read before any puck contact, so it records the full top speed.
        maxSpeed = boostSpeed;
        ikManager = GetComponentInChildren<IKManager>();
        anim = GetComponentInChildren<Animator>();
        // Transform.Find returns null when there is no child named "Right", so Start throws
        // without it.
        hockeyAnim = transform.Find("Right").GetComponentInChildren<Animator>();
        puck = GameObject.FindGameObjectWithTag("Puck").transform;
        rb = GetComponent<Rigidbody>();
        sphere = GetComponent<SphereCollider>();
        player = transform;
        puckPos = player.Find("PuckPosition");
        isBroken = false;
        isMoving = true;
    }
    /// <summary>
    /// A held button steers only after a press seen during play, so a press that began while play
    /// was stopped is ignored.
    /// </summary>
    private bool isDownTaken = false;
    private void Update()
    {
        if (!GManager.Instance.GameInProgress)
            return;
        
        if (Input.GetMouseButtonDown(0))
        {
            isDownTaken = true;
            clickCount++;
            // Only the first press stamps clickTime, so a second press is timed against the first.
            if (clickCount == 1)
            {
                clickTime = Time.time;
            }

            // Both drag points use the same depth, so their difference depends only on how far the
            // pointer moved on screen.
            beginVector = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -105));
        }
        else if (Input.GetMouseButtonUp(0))
        {
            isDownTaken = false;

            // Zeroing both points gives a zero delta, so FixedUpdate falls to its short-drag
            // branch and the player keeps moving forward at speed.
            endVector = beginVector = Vector3.zero;
        }


        if (Input.GetMouseButton(0) && isDownTaken)
        {
            isMoving = true;
            endVector = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, -105));
        }

        // The puck is snapped to its parent's origin every frame, which pins it at PuckPosition
        // while held.
        if (setPuckPosition)
        {
            puck.localPosition = Vector3.zero;
            puck.localRotation = Quaternion.identity;
        }
        
        DoubleClick();

        // For example, with haltDelay 0.3, steering resumes about 0.3 s after a knockback, and the
        // constraints reset replaces the freezeRotation that Wall set.
        if (halt)
        {
            if (haltTimer < haltDelay)
            {
                haltTimer += Time.deltaTime;
            }
            else
            {
                rb.constraints = RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezePositionY;
                halt = false;
                haltTimer = 0;
            }
        }

        if (boostTimer < boostDelay)
        {
            boostTimer += Time.deltaTime;
        }
        else
        {
            if (boostTimer > boostDelay)
                boostTimer = boostDelay;

            boosting = true;
            currentSpeed = boostSpeed;
        }

        // Without a halt, velocity is capped at boostSpeed; while halted, the looser cap of 20
        // lets a knockback impulse carry further.
        if (!halt && rb.velocity.magnitude > boostSpeed)
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, boostSpeed);
        }
        else
        {
            rb.velocity = Vector3.ClampMagnitude(rb.velocity, 20f);
        }
    }

    public bool HaltMove
    {
        get
        {
            return halt;
        }
        set
        {
            halt = value;
        }
    }
    /// <summary>
    /// ClampMagnitude turns the drag into a vector of length at most 1, and it is negated, so the
    /// player moves opposite the drag. With minDrag 5 and maxDrag 10, a drag of 12 gives
    /// boostSpeed, a drag of 7 gives speed, and a drag of 3 keeps the player going forward at
    /// speed.
    /// </summary>
    private void FixedUpdate()
    {
        if (!GManager.Instance.GameInProgress)
            return;
        if (isMoving && !halt)
        {
            var delta = endVector - beginVector;
            direction = Vector2.ClampMagnitude(delta, 1);

            if (delta.magnitude > maxDrag)
            {
                Move(new Vector3(direction.x, 0, direction.y) * -1 * boostSpeed);
                currentSpeed = boostSpeed;
                player.rotation = LookRotation();
            }
            else if (delta.magnitude > minDrag)
            {
                Move(new Vector3(direction.x, 0, direction.y) * -1 * speed);
                player.rotation = LookRotation();
                currentSpeed = speed;
            }
            else
            {
                Move(player.forward * speed);
                player.rotation = LookRotation();
                currentSpeed = speed;
            }
        }
        // For example, with speed 2 and boostSpeed 4, Speed is 0.5; holding the puck lowers
        // boostSpeed, which raises the ratio.
        anim.SetFloat("Speed", currentSpeed / boostSpeed);
    }

    private Quaternion LookRotation()
    {
        // Each call turns only a fraction, deltaTime × rotationSpeed, of the way toward the
        // velocity, so facing catches up over several steps.
        return Quaternion.Lerp(player.rotation, Quaternion.LookRotation(rb.velocity, Vector3.up), Time.deltaTime * rotationSpeed);
    }

    /// <summary>
    /// Setting velocity outright discards any impulse, so knockbacks last only while halt stops
    /// this steering.
    /// </summary>
    private void Move(Vector3 d)
    {
        rb.velocity = d;
    }

    /// <summary>
    /// For example, with clickDelay 0.5, presses at 2.0 and 2.3 shoot. Presses at 2.0 and 2.6 do
    /// not: the window resets after 2.5, and 2.6 starts a new one. The clickTime != 0 check skips
    /// the reset when idle.
    /// </summary>
    private void DoubleClick()
    {
        if (clickCount > 1 && Time.time - clickTime < clickDelay)
        {
            Hit();
            clickCount = 0;
            clickTime = 0;
        }
        else if (Time.time - clickTime > clickDelay && clickTime != 0)
        {
            clickCount = 0;
            clickTime = 0;
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Holding the puck lowers top speed by speedReducer. The equality check keeps repeated
        // contacts from stacking the penalty, and releasing the puck restores it.
        if (!halt && collision.gameObject.CompareTag("Puck"))
        {
            if (boostSpeed == maxSpeed)
                boostSpeed -= speedReducer;

            // Making the puck kinematic and gravity-free lets it follow its parent's transform
            // instead of physics.
            GManager.Instance.PossesionToggle(true);
            SetPuck(true);
            Rigidbody puckRb = puck.GetComponent<Rigidbody>();
            puckRb.isKinematic = true;
            puckRb.useGravity = false;
            GManager.Instance.TeamHasPuck = 1;
        }
    }

    private void OnTriggerEnter(Collider other) 
    {
        // Contact only knocks hostile AIs, and only while neither halted nor carrying the puck.
        if (!halt && !hasPuck && other.CompareTag("AI") && other.GetComponent<AI>().Faction.Equals(Faction.Hostile))
            Hit(other.gameObject);
    }

    /// <summary>
    /// Reverses the visual swap made by Hit: the IK stick returns and animation layer 1 drops to
    /// zero weight.
    /// </summary>
    public void HitComplete()
    {
        handHockey.SetActive(false);
        ikHockey.SetActive(true);

        ikManager.IKActive = true;
        anim.SetLayerWeight(1, 0);
    }

    /// <summary>
    /// With a target that isn't already halted, it pushes the target back opposite its facing with
    /// impulse 10 × repelForce (200 at the default 20), halts it and makes it shoot. Without a
    /// target, it shoots this player's puck, which does nothing unless the puck is held.
    /// </summary>
    private void Hit(GameObject other = null)
    {
        if (other != null)
        {
            var otherAI = other.GetComponent<AI>();

            if(!otherAI.HaltMove)
            {
                aSource.PlayOneShot(hitOther);
                other.GetComponent<Rigidbody>().AddForce(other.transform.forward * -10 * repelForce, ForceMode.Impulse);
                handHockey.SetActive(true);
                ikHockey.SetActive(false);
                otherAI.HaltMove = true;
                otherAI.Shoot(true);
                ikManager.IKActive = false;
                anim.SetLayerWeight(1, 1);
                anim.SetTrigger("Hit");
            }
        }
        else
        {
            hockeyAnim.SetTrigger("Shoot");
            Shoot();
        }

        hitting = true;
    }

    public bool SetPuckPosition
    {
        set
        {
            setPuckPosition = value;
        }
    }

    private void SetPuck(bool caught)
    {
        if (caught)
        {
            // While untagged, the puck matches no CompareTag("Puck") check, so further contacts
            // don't grab it again until release restores the tag.
            puck.tag = "Untagged";
            hasPuck = true;
            puck.SetParent(puckPos);
            setPuckPosition = true;
        }
        else
        {
            puck.tag = "Puck";
            setPuckPosition = false;
            hasPuck = false;
            puck.SetParent(null);
        }
    }

    /// <summary>
    /// hitShoot picks concussionPuckForce plus a sideways push, with vibration and sound. Either
    /// way, top speed is restored, and a halted player drops the puck without any impulse.
    /// </summary>
    public void Shoot(bool hitShoot = false)
    {
        if (hasPuck)
        {
            var puckRb = puck.GetComponent<Rigidbody>();

            float force = hitShoot ? concussionPuckForce : shootForce;

            puckRb.isKinematic = false;
            puckRb.useGravity = true;
            boostSpeed = maxSpeed;

            if (hitShoot)
            {
                if (SaveData.Instance.Vibration)
                {
                    Handheld.Vibrate();
                }
                aSource.PlayOneShot(hitClip);
                GManager.Instance.TeamHasPuck = 0;
                if (!halt)
                {
                    // The summed direction isn't normalized: when puck.forward is perpendicular to
                    // world right, force 10 gives an impulse of about 14.1.
                    puckRb.AddForce((puck.forward + Vector3.right) * force, ForceMode.Impulse);
                }
            }
            else
            {
                if (!halt)
                {
                    puckRb.AddForce(puck.forward * force, ForceMode.Impulse);
                }
            }

            SetPuck(false);
        }
    }

    public bool HasPuck
    {
        get
        {
            return hasPuck;
        }
        // Only the flag changes; the puck is not reparented.
        set
        {
            hasPuck = value;
        }
    }
}
