/*
 * Lets a countdown's display text be set, and hands game start to GameManager.
 */
using UnityEngine;
using TMPro;

public class Countdown : MonoBehaviour
{
    public TextMeshProUGUI text;
    public void SetText (string e)
    {
        text.text = e;
    }

    public void StartGame ()
    {
        GameManager.Instance.StartGame();
    }
}
