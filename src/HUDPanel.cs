/*
 * Shows both team scores with group separators. It refreshes once at Start and again on each
 * scoreAdded event from GameManager. The icon fields are switched on and off by GameManager.
 */
using UnityEngine;
using TMPro;


public class HUDPanel : MonoBehaviour
{
    public TextMeshProUGUI blueScore;
    public TextMeshProUGUI redScore;

    public GameObject x2blue;
    public GameObject x2red;

    public GameObject keyblue;
    public GameObject keyred;

    // Start is called before the first frame update
    void Start()
    {
        // Depends on GameManager.Instance being set, which happens in that component's Awake.
        GameManager.Instance.scoreAdded += UpdateText;
        UpdateText();
    }

    public void UpdateText()
    {
        
            blueScore.text = GameManager.Instance.blueScore.ToString("n0");
            redScore.text = GameManager.Instance.redScore.ToString("n0");
        
    }
}
