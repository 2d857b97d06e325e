/*
 * Knocks back a player or AI that runs into it. The first contact while the body isn't halted sets
 * its HaltMove, freezes rotation and applies an impulse opposite its facing.
 */
using UnityEngine;

public class Wall : MonoBehaviour
{
    [SerializeField]
    private float forceMult = 1000;

    private void OnCollisionEnter(Collision collision)
    {
        PlayerControls player = null;
        AI ai = null;
        if (collision.collider.CompareTag("Player"))
        {
            player = collision.gameObject.GetComponent<PlayerControls>();
        }
        else if (collision.collider.CompareTag("AI"))
        {
            ai = collision.gameObject.GetComponent<AI>();
        }

        // The HaltMove check keeps repeated contacts from stacking impulses; PlayerControls clears
        // the halt after haltDelay.
        if (player != null && !player.HaltMove || ai != null && !ai.HaltMove)
        {
            if (player)
            {
                player.HaltMove = true;
            }
            else
            {
                ai.HaltMove = true;
            }
            var rb = collision.gameObject.GetComponent<Rigidbody>();
            rb.freezeRotation = true;
            // With the default forceMult of 1000, the impulse is 10000 along the reversed forward.
            rb.AddForce(collision.transform.forward * 10 * -forceMult, ForceMode.Impulse);
        }
    }
}
