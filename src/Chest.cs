/*
 * A chest that players open for points. On Start it fills a random list of booleans and caches its
 * animator. Trigger contacts link it to a player and show the prompt. Open awards a score drawn
 * from its range and plays sounds chosen by the object's clone name. It then fires Disappear and
 * SelfDestroy on timers, so the spawner frees the chest's spawn point. Correct, Error and Landed
 * only play animations, sounds or a small camera shake.
 */
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class Chest : MonoBehaviour
{
    public ChestRarity rarity;

    [MinMaxRange(0, 10000)]
    public MinMaxRange score;

    [System.Serializable]
    public struct Sequence
    {
        [MinMaxRange(2, 15)]
        public MinMaxRange sequenceLenght;
        public List<bool> vibrations;

        public void RandomSequence()
        {
            // The range value is truncated, so 4.9 yields four entries. New entries are appended
            // after any already in the list.
            int nb = (int)sequenceLenght.Value;
            for (int i = 0; i < nb; i++)
            {
                // The integer overload excludes its upper bound, so x is 0 or 1 with equal odds,
                // and 0 adds true.
                int x = Random.Range(0, 2);
                if (x == 0)
                {
                    vibrations.Add(true);
                }
                else
                {
                    vibrations.Add(false);
                }
            }
        }
    }

    public enum ChestRarity
    {
        Common,
        Rare,
        Epic,
        Mega
    }

    public Sequence sequence;

    public GameObject pressA;
    public GameObject treasureMesh;

    public ParticleSystem coinParticle;
    public ParticleSystem pulseParticle;

    private Animator anim;


    public void Landed()
    {
        GetComponent<AudioSource>().Play();
        CameraShake.Instance.Shake(0.05f, 0.1f);
        // Matches the name Unity gives an instantiated prefab, with its "(Clone)" suffix, so
        // renaming a prefab changes which branch runs.
        if (gameObject.name == "Chest_Epic(Clone)" || gameObject.name == "Chest_Mega(Clone)")
        {
            ACSoundMgr.PlaySoundClip("Jingle_Common_epicView", 0.4f, false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        sequence.RandomSequence();
        anim = GetComponent<Animator>();
    }

    public void Open(PlayerBehaviour player)
    {
        if (gameObject.name == "Chest_Epic(Clone)" || gameObject.name == "Chest_Mega(Clone)")
        {
            ACSoundMgr.PlaySoundClip("openEpicArtefact", 0.4f, false);
            
        }
        else if (gameObject.name == "Chest_Common(Clone)")
        {
            ACSoundMgr.PlaySoundClip("giantArtefact", 0.4f, false);
           
        }
        else if (gameObject.name == "Chest_Rare(Clone)")
        {
            ACSoundMgr.PlaySoundClip("openMagicArtefact", 0.4f, false);
            
        }
        else {
            ACSoundMgr.PlaySoundClip("key", 0.4f, false);
            ACSoundMgr.PlaySoundClip("Lockbreak", 0.4f, false);
            ACSoundMgr.PlaySoundClip("Jingle_Common_epicView", 0.4f, false);
        }

        // The value is 0 to 3, so the scream plays on about one opening in four.
        int monstre = Random.Range(0, 4);
        if (monstre== 2)
        {
            ACSoundMgr.PlaySoundClip("Scream", 0.5f, false);
        }
        
        // The drawn score is truncated to an int, so 1234.9 awards 1234 base points before the
        // team multiplier.
        int bonus = (int)score.Value;
        GameManager.Instance.AddScore(player.playerID, bonus, transform.position);
        // With the collider off, no further trigger events fire, so no player can link to the
        // chest while it animates out.
        GetComponent<BoxCollider>().enabled = false;

        anim.SetTrigger("Opened");
        pressA.SetActive(false);
        // Disappear runs 2.5 s later and queues SelfDestroy 2 s after that, so the chest is
        // removed about 4.5 s after opening.
        Invoke("Disappear", 2.5f);
        
    }

    public void Disappear()
    {
        anim.SetTrigger("Disappear");
        Invoke("SelfDestroy", 2f);
    }

    private void SelfDestroy()
    {
        // The spawner returns the chest's parent spawn point to its free list and destroys this
        // object.
        ChestSpawner.Instance.DeleteChest(this);
    }
    public void Correct()
    {
        anim.SetTrigger("Correct");
    }

    public void Error()
    {
        anim.SetTrigger("Error");
    }

    public void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            PlayerBehaviour playerB = col.GetComponent<PlayerBehaviour>();
            // A player already linked to a chest keeps it. Stay events repeat this check, so a
            // player who leaves another chest while still inside this trigger gets linked here
            // next.
            if (playerB.currentChest != null) return;
            playerB.EnterChest(this);
            pressA.SetActive(true);
        }
    }
    public void OnTriggerStay(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            PlayerBehaviour playerB = col.GetComponent<PlayerBehaviour>();
            if (playerB.currentChest != null) return;
            playerB.EnterChest(this);
            pressA.SetActive(true);
        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            PlayerBehaviour playerB = col.GetComponent<PlayerBehaviour>();

            playerB.LeaveChest(this);
            // The prompt is hidden on any player's exit, even when another player is still inside.
            pressA.SetActive(false);
        }

    }

    public void PlayCoinParticle()
    {
        if (coinParticle)
        {
            coinParticle.Play();
        }
    }
}
