/*
 * Drives one computer-controlled hockey skater: Update picks which transform to chase, FixedUpdate
 * steers and moves the body toward it, and the collision and trigger handlers pick up the puck and
 * check opponents. The flags halt, hitting and hasPuck are shared by all these paths, and the
 * GManager singleton holds team possession in TeamHasPuck (1 friendly, 2 hostile, 0 nobody). A
 * carried puck is parented to the PuckPosition child and re-pinned every frame until Shoot
 * releases it. PositionData is a small serializable pair of a transform and a used flag.
 */
using System.Collections;
using UnityEngine;

public class AI : MonoBehaviour
{
    /// <summary>
    /// RepelRB shows handHockey and hides ikHockey for the hit animation, and HitComplete swaps
    /// them back.
    /// </summary>
    [SerializeField] private GameObject handHockey, ikHockey;
    [SerializeField] private Faction faction;
    
    private IKManager ikManager;
    /// <summary>
    /// halt is set from outside through HaltMove and cleared by Timers after haltDelay. hitting
    /// stays true from RepelRB until HitComplete, and setPuckPosition keeps the puck pinned while
    /// it is carried.
    /// </summary>
    private bool halt, boosting, hitting, hasPuck, setPuckPosition, onTempTarget;
    /// <summary>
    /// maxSpeed is computed once, on the first Update while a game is in progress. It is both the
    /// boosted speed and the divisor for the animator's Speed value.
    /// </summary>
    private float currentSpeed, haltTimer, boostTimer, maxSpeed;
    
    /// <summary>
    /// origTarget holds the last value passed to SetTarget, so Update can return to it after
    /// tempTarget or uniqueTarget has overridden target.
    /// </summary>
    private Transform target, self, puck, puckPos, goal, tempTarget, origTarget, uniqueTarget;
    
    private Rigidbody rb;
    private Animator anim;

    [SerializeField] private float speed = 4f, boostSpeed = 8, rotationSpeed = 6f, haltDelay = 0.3f, boostDelay = 3f;
    [SerializeField] private float repelForce = 10f, speedReducer = 1f, concussionPuckForce = 10, shootForce = 10;
    [SerializeField] private float goalShootDistance = 13f;

    private WaitForSeconds delay = new WaitForSeconds(.1f);
    private WaitForSeconds uniqueDelay = new WaitForSeconds(5);

    /// <summary>
    /// Drawn once in Start: a hostile skater always scales its speeds by difficulty, but a friendly
    /// one does so only when this is true.
    /// </summary>
    private bool increasedVal;
    private bool onceTarget;

    /// <summary>
    /// Gates the one-time maxSpeed calculation in Update.
    /// </summary>
    private bool once = true;

    private void Start()
    {
        aSource = GetComponent<AudioSource>();
        // With difficulty 1.5 or more the threshold is 0.8, giving about a 20% chance of
        // increasedVal; below that it is 0.6, about 40%.
        float diffVal = 0;
        if (GManager.Instance.Difficulty >= 1.5) diffVal = 0.8f;
        else diffVal = 0.6f;
        if (Random.value >= diffVal) increasedVal = true;
        self = transform;
        puck = GameObject.FindGameObjectWithTag("Puck").transform;
        puckPos = self.Find("PuckPosition");
        goal = faction.Equals(Faction.Hostile) ? GameObject.Find("EnemyGoal").transform : GameObject.Find("PlayerGoal").transform;
        ikManager = GetComponentInChildren<IKManager>();
        anim = GetComponentInChildren<Animator>();
        rb = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// A carried puck is parented to a skater's PuckPosition, so a null parent means nobody holds
    /// it.
    /// </summary>
    private bool IsPuckFree()
    {
        if (puck.parent == null) return true;
        return false;
    }

    /// <summary>
    /// Also overwrites origTarget, so this becomes the target Update falls back to.
    /// </summary>
    public void SetTarget(Transform tar)
    {
        target = tar;
        origTarget = target;
    }

    /// <summary>
    /// Calling it with no argument clears the temporary target.
    /// </summary>
    public void SetTempTarget(Transform tar = null) => tempTarget = tar;

    private void Update()
    {
        if (!GManager.Instance.GameInProgress) return;
        
        Timers();

        // Clearing onceTarget while nobody has the puck allows one fresh random pick on the next
        // possession.
        if (GManager.Instance.TeamHasPuck == 0) onceTarget = false;
        
        // While carried, the puck is snapped to PuckPosition's origin each frame. If something has
        // unparented it, the carry state is dropped and its collider turned back on.
        if (setPuckPosition)
        {
            if (puck.parent == null)
            {
                hasPuck = false;
                setPuckPosition = false;
                puck.GetComponent<BoxCollider>().enabled = true;
            }
            puck.localPosition = Vector3.zero;
            puck.localRotation = Quaternion.identity;
        }

        // When a teammate holds the puck, a distinct uniqueTarget wins. Otherwise one pick is made
        // per possession: about 30% of the time the puck, which here is held by the teammate, and
        // otherwise a target from GManager. In every other case tempTarget wins, or target reverts
        // to origTarget.
        if (GManager.Instance.TeamHasPuck != 0 && !hasPuck)
        {
            if ((faction.Equals(Faction.Friendly) && GManager.Instance.TeamHasPuck == 1)
                || (faction.Equals(Faction.Hostile) && GManager.Instance.TeamHasPuck == 2))
            {
                if (uniqueTarget != null && uniqueTarget != target && uniqueTarget != origTarget) target = uniqueTarget;
                else
                {
                    if (!onceTarget)
                    {
                        onceTarget = true;
                        if (Random.value < 0.3f) target = puck;
                        else target = GManager.Instance.RandomTarget(faction);
                    }
                }
            }
        }
        else
        {
            if (tempTarget != null) target = tempTarget;
            else if (target != origTarget) target = origTarget;
        }
        
        // The goal is only a target while carrying; SetTarget here also makes the puck the new
        // fallback.
        if (!hasPuck && target == goal) SetTarget(puck);
        
        // For example, with goalShootDistance 13, a carrier 12 units from the goal turns to face
        // it and shoots at once.
        if (hasPuck && target == goal && Vector3.Distance(self.position, goal.position) <= goalShootDistance)
        {
            self.LookAt(goal);
            Shoot();
        }
        
        // An unhalted skater is capped at boostSpeed. A halted one may keep up to 20, so a repel
        // impulse is not cut short.
        if (!halt && rb.velocity.magnitude > boostSpeed) rb.velocity = Vector3.ClampMagnitude(rb.velocity, boostSpeed);
        else rb.velocity = Vector3.ClampMagnitude(rb.velocity, 20f);

        // Example: boostSpeed 8 and difficulty 1.5 give maxSpeed 12 for a hostile skater. A
        // friendly one without increasedVal keeps 8.
        if (once)
        {
            if (faction.Equals(Faction.Hostile)) maxSpeed = boostSpeed * GManager.Instance.Difficulty;
            else 
            {
                if (increasedVal) maxSpeed = boostSpeed * GManager.Instance.Difficulty;
                else maxSpeed = boostSpeed;
            }
            once = false;
        }
    }

    private void FixedUpdate()
    {
        if (!GManager.Instance.GameInProgress) return;
        // Rotation is lerped around the vertical axis only, since dir.y is zeroed. Velocity is
        // replaced only below boostSpeed, so a faster push from a hit is left alone.
        if (!halt)
        {
            if (target != null)
            {
                Vector3 dir = target.position - self.position;
                dir.y = 0;
                self.rotation = Quaternion.Lerp(self.rotation, Quaternion.LookRotation(dir, Vector3.up), Time.deltaTime * rotationSpeed);
                                
                // While boosting, currentSpeed keeps the value Timers gave it.
                if (!boosting)
                {
                    if (faction.Equals(Faction.Hostile)) currentSpeed = speed * GManager.Instance.Difficulty;
                    else
                    {
                        if (increasedVal) currentSpeed = speed * GManager.Instance.Difficulty;
                        else currentSpeed = speed;
                    }
                }
                if (rb.velocity.magnitude < boostSpeed) rb.velocity = self.forward * currentSpeed;
            }
        }
        else currentSpeed = 0;
        
        // Normalised for the animator; for example, currentSpeed 6 with maxSpeed 12 gives 0.5.
        anim.SetFloat("Speed", currentSpeed / maxSpeed);
    }

    /// <summary>
    /// Runs from Update, before targeting.
    /// </summary>
    private void Timers()
    {
        if (halt)
        {
            // A halted skater waits haltDelay seconds, then gets its constraints restored, its
            // timers zeroed and its base speed back.
            if (haltTimer < haltDelay) haltTimer += Time.deltaTime;
            else
            {
                rb.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
                halt = false;
                haltTimer = boostTimer = 0f;
                if (faction.Equals(Faction.Hostile)) currentSpeed = speed * GManager.Instance.Difficulty;
                else 
                {
                    if (increasedVal) currentSpeed = speed * GManager.Instance.Difficulty;
                    else currentSpeed = speed;
                }
            }
        }
        
        // Once boostTimer reaches boostDelay it is clamped there and boosting is set. From then
        // on, every frame resets currentSpeed to the boosted value.
        if (boostTimer < boostDelay) boostTimer += Time.deltaTime;
        else
        {
            if (boostTimer > boostDelay) boostTimer = boostDelay;
            boosting = true;
            if (faction.Equals(Faction.Hostile))currentSpeed = maxSpeed;
            else 
            {
                if (increasedVal) currentSpeed = maxSpeed;
                else currentSpeed = boostSpeed;
            }
        }
    }
    
    /// <summary>
    /// Knocks another body back. The impulse is -10 × repelForce along its forward, for example 100
    /// units backward with repelForce 10. It also starts the hit animation on layer 1, and hitting
    /// blocks further checks until HitComplete.
    /// </summary>
    private void RepelRB(GameObject other)
    {
        aSource.PlayOneShot(hitOther);
        handHockey.SetActive(true);
        ikHockey.SetActive(false);
        hitting = true;
        other.GetComponent<BoxCollider>().enabled = true;
        other.GetComponent<Rigidbody>().AddForce(other.transform.forward * -10f * repelForce, ForceMode.Impulse);                   

        ikManager.IKActive = false;
        anim.SetLayerWeight(1, 1f);
        anim.SetTrigger("Hit");
    }    

    /// <summary>
    /// After the short delay the check goes ahead only if neither this skater nor the player has
    /// been halted in the meantime.
    /// </summary>
    IEnumerator AttackPlayer(GameObject other, PlayerControls pC)
    {
        yield return delay;
        if (!halt && !pC.HaltMove)
        {
            // The 0.1 s delay has passed and both skaters are still free, so the hit lands now.
            RepelRB(other);
            pC.HaltMove = true;
            pC.Shoot(true);
            if (!onTempTarget && !hasPuck) StartCoroutine(OnTempTarget());
        }
    }

    /// <summary>
    /// Fires on every physics step of contact, and only while this skater neither carries the puck
    /// nor is halted. Opposing skaters are checked at once. Only hostile skaters check the player:
    /// at once if the player carries the puck, otherwise 60% of the time after a delay and 40% at
    /// once.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (!hasPuck && !halt)
        {   
            if (other.CompareTag("AI"))
            {
                AI otherAI = other.gameObject.GetComponent<AI>();
                if (!otherAI.halt && !hitting)
                {
                    if (!this.Faction.Equals(otherAI.Faction))
                    {
                        otherAI.HaltMove = true;
                        RepelRB(other.gameObject);
                        // Shoot(true) makes the victim drop the puck if it carries one and does
                        // nothing otherwise.
                        otherAI.Shoot(true);
                        if (!onTempTarget && !hasPuck) StartCoroutine(OnTempTarget());
                    }
                }
            }
            else if (other.gameObject.CompareTag("Player")) 
            {
                if (this.Faction.Equals(Faction.Hostile) && !hitting)
                {
                    PlayerControls pC = other.GetComponent<PlayerControls>();
                    if (!pC.HaltMove)
                    {
                        if (pC.HasPuck)
                        {
                            RepelRB(other.gameObject);
                            pC.HaltMove = true;
                            pC.Shoot(true);
                            if (!onTempTarget && !hasPuck) StartCoroutine(OnTempTarget());
                        }
                        else
                        {
                            if (Random.value <= 0.6f) StartCoroutine(AttackPlayer(other.gameObject, pC));
                            else if (!halt)
                            {
                                RepelRB(other.gameObject);
                                pC.HaltMove = true;
                                pC.Shoot(true);
                                if (!onTempTarget && !hasPuck) StartCoroutine(OnTempTarget());
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For five seconds Update chases this random target instead of origTarget, unless this
    /// skater's team has possession.
    /// </summary>
    IEnumerator OnTempTarget()
    {
        onTempTarget = true;
        tempTarget = GManager.Instance.ReturnRandomTarget(this.Faction);
        yield return uniqueDelay;
        onTempTarget = false;
        tempTarget = null;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Pickups are ignored while halted or mid-hit, because the hit would otherwise grab the
        // puck it knocks loose.
        if (GManager.Instance.GameInProgress && !halt && !hitting && collision.gameObject.CompareTag("Puck"))
        {
            SetPuck(true);
            SetTarget(goal);

            // Slows the carrier only on the first pickup after a release, since Shoot resets
            // boostSpeed to maxSpeed. Example: boostSpeed 8, difficulty 1.5, speedReducer 1 gives
            // maxSpeed 12, so boostSpeed here becomes 12 - 1 = 11.
            if (boostSpeed == maxSpeed) boostSpeed = maxSpeed - speedReducer;

            if (faction.Equals(Faction.Friendly))
            {
                GManager.Instance.PossesionToggle(true);
                GManager.Instance.TeamHasPuck = 1;
            }
            else if (faction.Equals(Faction.Hostile))
            {
                GManager.Instance.PossesionToggle(false);
                GManager.Instance.TeamHasPuck = 2;
            }

            var puckRb = puck.GetComponent<Rigidbody>();

            // With the collider off and the body kinematic, the puck rides along with PuckPosition
            // and no longer collides.
            puck.GetComponent<BoxCollider>().enabled = false;
            puckRb.isKinematic = true;
            puckRb.useGravity = false;
        }
    }

    /// <summary>
    /// Changing the tag makes CompareTag("Puck") fail in other skaters' OnCollisionEnter, so a
    /// carried puck cannot be picked up by touch. Releasing restores the tag.
    /// </summary>
    private void SetPuck(bool caught)
    {
        if (caught)
        {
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
    /// Does nothing without the puck. Releasing clears possession and restores boostSpeed to
    /// maxSpeed, undoing the pickup slowdown, and turns puck physics back on. A halted skater only
    /// drops the puck; otherwise a hit adds a world-right component and uses concussionPuckForce
    /// instead of shootForce. The skater then chases the puck.
    /// </summary>
    public void Shoot(bool hitShoot = false)
    {
        if (hasPuck)
        {
            SetPuck(false);
            GManager.Instance.TeamHasPuck = 0;
            boostSpeed = maxSpeed;
            puck.GetComponent<BoxCollider>().enabled = true;
            var puckRb = puck.GetComponent<Rigidbody>();
            puckRb.isKinematic = false;
            puckRb.useGravity = true;
            float force = hitShoot ? concussionPuckForce : shootForce;

            if (hitShoot)
            {
                if (!halt)
                {
                    aSource.PlayOneShot(hitClip);
                    puckRb.AddForce((puck.forward + Vector3.right) * force, ForceMode.Impulse);                   
                }
            }
            else if (!halt) puckRb.AddForce(puck.forward * force, ForceMode.Impulse);
            SetTarget(puck);
        }
    }

    /// <summary>
    /// Undoes the visual state set by RepelRB and clears hitting, so the skater can check again.
    /// </summary>
    public void HitComplete()
    {
        handHockey.SetActive(false);
        ikHockey.SetActive(true);
        ikManager.IKActive = true;
        hitting = false;
        anim.SetLayerWeight(1, 0f);
    }

    public Faction Faction
    {
        get { return faction; }
        set { faction = value; }
    }

    /// <summary>
    /// Setting this to true stops steering in FixedUpdate and starts the haltDelay countdown in
    /// Timers.
    /// </summary>
    public bool HaltMove
    {
        get { return halt; }
        set { halt = value; }
    }

    /// <summary>
    /// Write-only. Update uses the value only while a teammate holds the puck, and only if it
    /// differs from both the current and fallback targets.
    /// </summary>
    public Transform UniqueTarget
    {
        set { uniqueTarget = value; }
    }
    
    [SerializeField] private AudioClip hitClip, hitOther;
    private AudioSource aSource;
}

/// <summary>
/// Serializable so that instances can be edited in the inspector.
/// </summary>
[System.Serializable]
public class PositionData
{
    public Transform Pos;
    public bool IsUsed;
    public PositionData(Transform pos, bool isUsed)
    {
        Pos = pos;
        IsUsed = isUsed;
    }
}
