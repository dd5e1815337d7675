/*
 * Keeps a changing set of chests on free spawn points under chestParent. Init gathers those
 * points, places startChestNumber chests at once, and starts a first spawn after 5 s. Update then
 * schedules one delayed spawn at a time while spawning is enabled and fewer chests than
 * ChestNumber's upper end exist. Each spawn picks a prefab by drop rate, a free point and a
 * rotation, and removes that point from the free list. DeleteChest puts the point back, and if the
 * count falls below the lower end, later spawns use a 0.3 s delay until that count is reached
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;

public class ChestSpawner : MonoBehaviour
{
    protected static ChestSpawner _instance;

    [Header("Chests parameters")][Space(6)]
    public Transform chestParent;

    [Space(6)]
    [SerializeField] private Chest commonChest;
    [SerializeField] private Chest rareChest;
    [SerializeField] private Chest epicChest;
    [SerializeField] private Chest megaChest;

    [Space(6)]
    [Range(0,1), SerializeField] private float commonChestDropRate;
    [Range(0, 1), SerializeField] private float rareChestDropRate;
    [Range(0, 1), SerializeField] private float epicChestDropRate;
    [Range(0, 1), SerializeField] private float megaChestDropRate;

    [MinMaxRange(1, 10)]
    public MinMaxRange ChestNumber;

    [MinMaxRange(0, 50)]
    public MinMaxRange spawnDelay;

    public Vector3[] spawnRotations;

    private float[] initialDropRates;
    private bool canSpawnChest;
    /// <summary>
    /// True while a SpawnChestWithDelay coroutine is pending, so Update never starts a second one.
    /// </summary>
    private bool waiting;
    /// <summary>
    /// Set when the count falls below ChestNumber's lower end, and cleared once a spawn brings it
    /// back up.
    /// </summary>
    private bool instantSpawn;
    private Chest selectedChest;
    private float selectedDelay;
    private Transform selectedLocation;
    private Vector3 selectedRotation;
    private Coroutine coSpawn;

    [Space(10)]
    [Header("Spawn Parameters")][Space(6)]
    [Range(1, 10)]
    public int startChestNumber = 1;
    private List<Transform> spawnLocations = new List<Transform>();
    private List<Chest> spawnedChests = new List<Chest>();

    public static ChestSpawner Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
        // Copies the Inspector rates before any ChangeDropRates call, so an invalid set can
        // restore them.
        initialDropRates = new float[4];
        SetInitialDropRates();
    }

    public void Init()
    {
        SetSpawnLocations();
        InitialChestSpawn();

        // Setting waiting here keeps Update from starting another spawn while the first 5 s one is
        // pending.
        canSpawnChest = waiting = true;
        coSpawn = StartCoroutine(SpawnChestWithDelay(5));
    }

    private void Update()
    {
        if (canSpawnChest && !waiting)
        {
            // With an upper end of 4, a count of 3 allows one more chest and a count of 4 stops
            // spawning.
            if (spawnedChests.Count < ChestNumber.rangeEnd)
            {
                waiting = true;
                SelectDelay();
                if (instantSpawn)
                {
                    selectedDelay = 0.3f;
                }
                coSpawn = StartCoroutine(SpawnChestWithDelay(selectedDelay));
            }
        }
    }



    private void SetInitialDropRates()
    {
        initialDropRates[0] = commonChestDropRate;
        initialDropRates[1] = rareChestDropRate;
        initialDropRates[2] = epicChestDropRate;
        initialDropRates[3] = megaChestDropRate;
    }

    private void SetSpawnLocations()
    {
        for (int i = 0; i < chestParent.childCount; i++)
        {
            // Each direct child is one spawn point. Chests are parented to their point, which is
            // how DeleteChest finds the point again.
            spawnLocations.Add(chestParent.GetChild(i));
        }
    }

    public void ChangeDropRates(float _common, float _rare, float _epic, float _mega)
    {
        // Rates whose sum is 1 up to float rounding are taken; any other sum resets to the initial
        // rates.
        if (Mathf.Approximately(_common+_rare+_epic+_mega, 1))
        {
            commonChestDropRate = _common;
            rareChestDropRate = _rare;
            epicChestDropRate = _epic;
            megaChestDropRate = _mega;
        }
        else
        {
            commonChestDropRate = initialDropRates[0];
            rareChestDropRate = initialDropRates[1];
            epicChestDropRate = initialDropRates[2];
            megaChestDropRate = initialDropRates[3];
        }
    }

    public void StartChestSpawn()
    {
        canSpawnChest = true;
    }

    public void StopChestSpawn()
    {
        canSpawnChest = false;
        // A pending spawn is cancelled too; StartChestSpawn lets Update schedule a new one.
        StopCoroutine(coSpawn);
        waiting = false;
    }

    private void SelectChest()
    {
        // Thresholds are cumulative. With rates 0.5, 0.3 and 0.15 they are 0.5, 0.8 and 0.95, so r
        // = 0.9 picks epic.
        float threshold1 = commonChestDropRate;
        float threshold2 = threshold1 + rareChestDropRate;
        float threshold3 = threshold2 + epicChestDropRate;

        float r = Random.Range(0f, 1f);
        if (r >= 0 && r < threshold1)
        {
            selectedChest = commonChest;
        }
        else if (r >= threshold1 && r < threshold2)
        {
            selectedChest = rareChest;
        }
        else if (r >= threshold2 && r < threshold3)
        {
            selectedChest = epicChest;
        }
        else
        {
            selectedChest = megaChest;
        }

    }

    private void SelectDelay()
    {
        selectedDelay = spawnDelay.Value;
    }

    private void SelectSpawnLocation()
    {
        // Only free points are drawn, so two chests never share one, and at least one point must
        // be free.
        selectedLocation = spawnLocations[Random.Range(0, spawnLocations.Count)];
    }

    private void SelectSpawnRotation()
    {
        int r= Random.Range(0, spawnRotations.Length);
        selectedRotation = spawnRotations[r];
    }

    private void InitialChestSpawn()
    {
        // These spawns skip the ChestNumber limit, so up to startChestNumber chests appear at
        // once.
        for (int i = 0; i < startChestNumber; i++)
        {
            SelectChest();
            SelectSpawnLocation();
            SelectSpawnRotation();
            SpawnChest();
        }
    }

    private IEnumerator SpawnChestWithDelay(float _time)
    {
        yield return new WaitForSeconds(_time);

        SelectChest();
        SelectSpawnLocation();
        SelectSpawnRotation();
        SpawnChest();

        // Clearing the flag lets Update schedule the next spawn on a following frame.
        waiting = false;
    }

    private void SpawnChest()
    {
        ACSoundMgr.PlaySoundClip("POP", 0.5f, false);
        Chest c = Instantiate(selectedChest, selectedLocation.position, Quaternion.Euler(selectedRotation));
        c.transform.SetParent(selectedLocation);
        spawnLocations.Remove(selectedLocation);
        spawnedChests.Add(c);

        // For example, with a lower end of 2: a deletion down to 1 chest sets the flag, and the
        // next spawn, bringing the count to 2, clears it.
        if (spawnedChests.Count >= ChestNumber.rangeStart && instantSpawn)
        {
            instantSpawn = false;
        }
    }

    public void DeleteChest(Chest _chest)
    {
        spawnLocations.Add(_chest.transform.parent);
        spawnedChests.Remove(_chest);
        Destroy(_chest.gameObject);

        if (spawnedChests.Count < ChestNumber.rangeStart)
        {
            // The pending slow spawn is cancelled so that Update at once reschedules with the 0.3
            // s delay.
            StopCoroutine(coSpawn);
            waiting = false;
            instantSpawn = true;
        }
    }

    public void SelectRandomChestToDestroy()
    {
        int r = Random.Range(0, spawnedChests.Count);
        DeleteChest(spawnedChests[r]);
    }

}
