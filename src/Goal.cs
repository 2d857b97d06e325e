using UnityEngine;

public class Goal : MonoBehaviour
{
    // Set in the scene: true on PlayerGoal, where the friendly team shoots.
    [SerializeField]
    private bool friendlyGoal;

    private void OnTriggerEnter(Collider other)
    {
        // Only the loose puck scores, since a carried puck is untagged; Score ends play, so it
        // counts once.
        if (GManager.Instance.GameInProgress && other.CompareTag("Puck"))
        {
            GManager.Instance.Score(friendlyGoal);
        }
    }
}
