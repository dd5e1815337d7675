/*
 * Keeps at most one power-up on the field, through a singleton set in Awake. Init records each
 * child of powerUpParent as a free spot and schedules the first spawn after 20 s. After that,
 * Update schedules the next spawn whenever spawning is on, no wait is pending and no power-up
 * exists. Each spawn picks a type and a free spot, and DeletePowerUp returns the spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PowerUpSpawner : MonoBehaviour {

    public static PowerUpSpawner Instance
    {
        get
        {
            return _instance;
        }
    }

	protected static PowerUpSpawner _instance;
	private List <Transform> spawnLocations = new List <Transform> ();

    [Header("PowerUp parameters")]
    [Space(6)]
    public Transform powerUpParent;
    [Space(6)]
    public PowerUp B_ScoreMultiplier;
    public PowerUp B_InstantOpen;
    public PowerUp B_InstantScore;

    [Space(10)]
    [Header("Spawn Parameters")]
    [Space(6)]
    [ELRENOR.MinMaxRange (1, 60)]
    public ELRENOR.MinMaxRange spawnDelay;

    public bool instantSpawn;

	private bool canSpawnPowerUp;
	private bool waiting;
	private PowerUp spawnedPowerUp;
    
	private PowerUp selectedPowerUp;
    private float selectedDelay;
    private Transform selectedLocation;

    private Coroutine coSpawn;

    private void Awake()
	{
		_instance = this;
	}
    public void Init()
    {
        SetSpawnLocation();
        // waiting is set so that Update does not start a second timer during the first 20 s.
        canSpawnPowerUp = waiting = true;
        coSpawn = StartCoroutine(SpawnPowerUpWithDelay(20));
    }
	private void Update()
	{
		if(canSpawnPowerUp && !waiting && spawnedPowerUp == null)
		{
			waiting = true;
            SelectDelay();
            if (instantSpawn)
            {
                // instantSpawn replaces the range delay with 0.3 s.
                selectedDelay = 0.3f;
            }
            coSpawn = StartCoroutine(SpawnPowerUpWithDelay(selectedDelay));
		}
	}

	private void SetSpawnLocation()
	{
		for(int i = 0; i < powerUpParent.childCount; i++)
		{
			spawnLocations.Add(powerUpParent.GetChild(i));
		}
	}
	public void StartPowerUpSpawn()
	{
		canSpawnPowerUp = true;
	}

	public void StopPowerUpSpawn()
	{
		canSpawnPowerUp = false;
		// A pending spawn is cancelled too; StartPowerUpSpawn lets Update schedule a new one.
		StopCoroutine(coSpawn);
		waiting = false;
	}

	private void SelectPowerUp()
	{
		// The float form of Random.Range can return 3.00, which falls to the last branch;
		// otherwise each type has a third of the range, so 1.4 picks B_InstantOpen.
		float choice = Random.Range(0.00f, 3.00f);
		if(choice >= 0.00f && choice < 1.00f)
		{
			selectedPowerUp = B_ScoreMultiplier;
		}
		else if(choice >= 1.00f && choice < 2.00f)
		{
			selectedPowerUp = B_InstantOpen;
		}else
		{
			selectedPowerUp = B_InstantScore;
		}
        
    }

    private void SelectDelay()
    {
        selectedDelay = spawnDelay.Value;
    }

    private void SelectSpawnLocation()
	{
		// The int form of Random.Range excludes Count, so any free spot can be picked; with no
		// free spot left, this index fails.
		selectedLocation = spawnLocations[Random.Range(0, spawnLocations.Count)];
	}

	IEnumerator SpawnPowerUpWithDelay(float _time)
	{
		yield return new WaitForSeconds(_time);
		SelectPowerUp();
		SelectSpawnLocation();
		SpawnPowerUp();
		waiting = false;
	}

	private void SpawnPowerUp()
	{
        ACSoundMgr.PlaySoundClip("bonusapparition", 0.5f, false, 0f);

        PowerUp powerUp = Instantiate(selectedPowerUp,selectedLocation.position, Quaternion.identity);
		// Parenting to the spot lets DeletePowerUp recover it from transform.parent and put it
		// back in the pool.
		powerUp.transform.SetParent(selectedLocation);
		spawnLocations.Remove(selectedLocation);
		spawnedPowerUp = powerUp;
	}

	public void DeletePowerUp()
	{
		spawnLocations.Add(spawnedPowerUp.transform.parent);
		Destroy(spawnedPowerUp.gameObject);
		spawnedPowerUp = null;
	}
}
