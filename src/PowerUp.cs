/*
 * Applies an effect when a Player-tagged collider enters the trigger, chosen by this power-up's
 * type. Team effects go to red for player ids above 1 and to blue otherwise, and the M_ types
 * change nothing. Collect then shakes the camera, spawns the collected effect and hands removal to
 * PowerUpSpawner before destroying itself.
 */
using UnityEngine;

public class PowerUp : MonoBehaviour {

    public enum PowerUpType
    {
        B_ScoreMultiplier,
        B_InstantOpen,
        B_InstantScore,
        M_SwapPlayers,
        M_SlowSequence,
        M_Stun
    }

    public GameObject collected;
    public PowerUpType type;

    public void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            // Collect uses the collider's current playerID; SwapPlayerID may have changed it, but
            // only within the same team.
            var playerBehaviour = col.GetComponent<PlayerBehaviour>();
            Collect(playerBehaviour.playerID);
            
        }
    }

	public void Collect(int playerID)
    {
        switch (type)
        {
            case PowerUpType.B_ScoreMultiplier:
                if (playerID > 1)
                    GameManager.Instance.MultiplyScore("red");
                else
                    GameManager.Instance.MultiplyScore("blue");
                break;
            case PowerUpType.B_InstantOpen:
                if (playerID > 1)
                    GameManager.Instance.AddKey("red");
                else
                    GameManager.Instance.AddKey("blue");
                break;
            case PowerUpType.B_InstantScore:
                // Instant score goes to the individual player id rather than the team: 2000 points
                // at the power-up's position.
                GameManager.Instance.AddScore(playerID, 2000, transform.position);
                break;
            case PowerUpType.M_SwapPlayers:
                break;
            case PowerUpType.M_SlowSequence:
                break;
            case PowerUpType.M_Stun:
                break;
            default:
                break;
        }

        CameraShake.Instance.Shake(0.1f, 0.2f);

        Instantiate(collected, transform.position, Quaternion.identity);

        // DeletePowerUp returns this power-up's spot to the spawner's pool and clears its
        // spawnedPowerUp, which lets its Update schedule the next spawn.
        PowerUpSpawner.Instance.DeletePowerUp();
        Destroy(gameObject);
    }
}
