using UnityEngine;

/// <summary>
/// Drives the head look target and both hand positions on the Animator each IK pass.
/// </summary>
public class IKManager : MonoBehaviour
{
    private Animator anim;

    [SerializeField]
    private Transform point, leftHand, rightHand;

    private bool ikActive = true;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Runs only when the Animator layer has IK Pass enabled; point, leftHand and rightHand must
    /// all be assigned.
    /// </summary>
    void OnAnimatorIK()
    {
        if (ikActive)
        {
            // Set the look target position, if one has been assigned
            anim.SetLookAtPosition(point.position);
            // Set the look at weight - how close the look gets to the target
            anim.SetLookAtWeight(1, 1, 1, 1, 1);
            // Enable the hand IK
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, 1);
            // Full weight makes the hands snap exactly to the targets, ignoring the animated pose.
            anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
            // Set the position IK position to the player's hand
            anim.SetIKPosition(AvatarIKGoal.RightHand, rightHand.position);
            anim.SetIKPosition(AvatarIKGoal.LeftHand, leftHand.position);

        }
    }
    public bool IKActive { get => ikActive; set => ikActive = value; }

    public void HitComplete()
    {
        // The parent's tag decides whether the hit event goes to the AI or to the player controls.
        if (transform.parent.CompareTag("AI"))
        {

            GetComponentInParent<AI>().HitComplete();
        }
        else
        {

            GetComponentInParent<PlayerControls>().HitComplete();
        }
    }
}
