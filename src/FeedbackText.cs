/*
 * A floating score label that shows the value with a plus sign and group separators, and removes
 * its own object when DestroySelf is called.
 */
using UnityEngine;
using TMPro;

public class FeedbackText : MonoBehaviour
{
    public TextMeshPro scoreText;

    public void InitWithScore(int value)
    {
        scoreText.text = "+" + value.ToString("n0");
    }

    public void DestroySelf()
    {
        Destroy(gameObject);
    }
}
