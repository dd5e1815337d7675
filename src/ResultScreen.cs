using UnityEngine;

/// <summary>
/// The result panel: names the winning team on its localized winner label.
/// </summary>
public class ResultScreen : MonoBehaviour
{
    public ELRENOR.TextLocalizer winnerText;
    public string[] winnerIds = { "BLUE_WINS", "RED_WINS" };

    /// <summary>
    /// 0 shows that blue won, 1 that red won. The label localizes its new id when it is shown.
    /// </summary>
    public void Init(int winner)
    {
        winnerText.localizationId = winnerIds[winner];
        winnerText.gameObject.SetActive(true);
    }
}
