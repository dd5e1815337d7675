/*
 * Runs one timed match between a blue side and a red side. StartGame resets the clock, starts both
 * spawners and unlocks every PlayerBehaviour found in the scene. Update counts down and calls
 * EndGame at zero, which locks the players and shows the result panel. AddScore multiplies points
 * by the scoring side's multiplier, spawns a floating label and raises scoreAdded. Doublers and
 * keys switch icons on the HUDPanel found on the HUD object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class GameManager : MonoBehaviour
{
    protected static GameManager _instance;
    public float gameDuration;

    [Space]
    public int blueScore;
    public int redScore;

    private float timer;

    public TextMeshProUGUI timerText;

    public GameObject HUD;
    public GameObject resultPanel;

    private bool playing;
    private PlayerBehaviour[] players;

    public GameObject scoreFeedback;

    public bool blueHasKey;
    public bool redHasKey;

    public AudioSource music;

    public event System.Action scoreAdded;

    public int blueMultiplier = 1;
    public int redMultiplier = 1;
    private Coroutine blueDoubler;
    private Coroutine redDoubler;

    public static GameManager Instance
    {
        get { return _instance; }
    }
    
    private void Awake()
    {
        playing = false;
        timer = gameDuration;
        _instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        Cursor.visible = false;
    }

    public void StartGame()
    {
        music.volume = 0.15f;

        playing = true;

        ChestSpawner.Instance.Init();
        PowerUpSpawner.Instance.Init();

        timer = gameDuration;
        HUD.SetActive(true);

        // This array is cached only here, and EndGame loops over it, so EndGame depends on
        // StartGame having run first.
        players = FindObjectsOfType<PlayerBehaviour>();
        for (int i = 0; i < players.Length; i++)
        {
            players[i].lockAllInputs = false;
        }
    }

    public void EndGame()
    {
        music.volume = 0;

        ACSoundMgr.PlaySoundClip("finish", 0.4f, false);
        playing = false;
        HUD.SetActive(false);
        resultPanel.SetActive(true);
        // A tie passes 1, the same value as a red lead.
        int value = (blueScore > redScore) ? 0 : 1;

        resultPanel.GetComponent<ResultScreen>().Init(value);

        for (int i = 0; i < players.Length; i++)
        {
            players[i].lockAllInputs = true;
            players[i].input = Vector3.zero;
            players[i].motion = Vector3.zero;
        }
    }

    // Update is called once per frame
    void Update()
    {
        
        if (!playing) return;

        timer -= Time.deltaTime;
        if (timer <= 0)
        {
            EndGame();
            // Once EndGame clears playing, Update returns early, so the match ends only once.
            timerText.text = "00:00";
        }
        else
        {
            // For a timer of 125.7, minutes is 2 and seconds is 5, which shows "02:05".
            float minutes = Mathf.FloorToInt(timer / 60f);
            float seconds = Mathf.FloorToInt(timer - minutes * 60);
            // The first placeholder's index 00 reads as 0, so both fields print as two zero-padded
            // digits.
            timerText.text = string.Format("{00:00}:{1:00}", minutes, seconds);

            //add score shortcuts
            if (Input.GetKeyDown(KeyCode.A))
            {
                // Each key adds 1000 base points. Id 1 scores for blue and id 2 for red.
                AddScore(1, 1000, transform.position);
            }
            if (Input.GetKeyDown(KeyCode.B))
            {
                AddScore(2, 1000, transform.position);
            }
        }
    }

    public void AddScore(int playerid, int value, Vector3 position)
    {
        // Ids of 1 or less count for blue, and any other id counts for red.
        if (playerid <= 1)
        {
            // With the doubler active, 500 points add 1000, and the label shows 1000.
            blueScore += value* blueMultiplier;
            SpawnScoreFeedback(position, value* blueMultiplier);
        }
        else
        {
            redScore += value* redMultiplier;
            SpawnScoreFeedback(position, value* redMultiplier);
        }

        if (this.scoreAdded != null)
        {
            this.scoreAdded();
        }
    }

    public void SpawnScoreFeedback(Vector3 position, int value)
    {
        FeedbackText ft = Instantiate(scoreFeedback, position, Quaternion.identity).GetComponent<FeedbackText>();
        ft.InitWithScore(value);
    }

    /// <summary>
    /// A second doubler while one is active stops the first one's coroutine, so the doubling lasts
    /// 15 s from the latest.
    /// </summary>
    public void MultiplyScore(string team)
    {
        // A team string other than "blue" or "red" changes nothing.
        if (team == "blue")
        {
            blueMultiplier = 2;
            if (blueDoubler != null) StopCoroutine(blueDoubler);
            blueDoubler = StartCoroutine(StartScoreMultiplier("blue"));
        }
        else if (team == "red")
        {
            redMultiplier = 2;
            if (redDoubler != null) StopCoroutine(redDoubler);
            redDoubler = StartCoroutine(StartScoreMultiplier("red"));
        }
    }

    public IEnumerator StartScoreMultiplier(string team)
    {
        HUDPanel hudpa = HUD.GetComponent<HUDPanel>();

        if (team == "blue")
        {
            hudpa.x2blue.SetActive(true);
            // WaitForSeconds counts scaled time, so slow motion stretches the 15 s.
            yield return new WaitForSeconds(15);
            blueMultiplier = 1;
            hudpa.x2blue.SetActive(false);
        }
        else if (team=="red")
        {
            hudpa.x2red.SetActive(true);
            yield return new WaitForSeconds(15);
            redMultiplier = 1;
            hudpa.x2red.SetActive(false);
        }
    }

    /// <summary>
    /// Any team string other than "blue" updates the red key.
    /// </summary>
    public void AddKey(string team)
    {
        HUDPanel hudpa = HUD.GetComponent<HUDPanel>();

        if (team == "blue")
        {
            blueHasKey = true;
            hudpa.keyblue.SetActive(true);
        }
        else
        {
            redHasKey = true;
            hudpa.keyred.SetActive(true);
        }
    }
    public void RemoveKey(string team)
    {
        HUDPanel hudpa = HUD.GetComponent<HUDPanel>();

        if (team == "blue")
        {
            blueHasKey = false;
            hudpa.keyblue.SetActive(false);
        }
        else
        {
            redHasKey = false;
            hudpa.keyred.SetActive(false);
        }
    }

}
