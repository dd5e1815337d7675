/*
 * Waits for each Rewired player, excluding the system player, to press A once. Each first press
 * plays a click, shakes the camera, plays that player's "ok" animation and unregisters the player,
 * so repeat presses are ignored. At four presses it waits 1 s, hides the panel and shows
 * countdownPanel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class ReadyPanel : MonoBehaviour
{
    public GameObject countdownPanel;
    [SerializeField]
    public IList<Player> playerInputs;

    public Animator[] aAnimator;
    public int ready;
    // Use this for initialization
    void Start()
    {
        Init();
    }

    void Init()
    {
        playerInputs = ReInput.players.GetPlayers(false);
        for (int i = 0; i < playerInputs.Count; i++)
        {
            playerInputs[i].AddInputEventDelegate(GetButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "A");
        }
    }

    public void GetButtonDown(InputActionEventData data)
    {
        switch (data.actionName)
        {
            case "A":
                ActivateA(data.playerId);
                break;
        }
    }

    void ActivateA(int id)
    {
        ACSoundMgr.PlaySoundClip("click", 0.5f, false, 0f);

        GetComponent<CameraShake>().Shake(0.2f, 0.2f);
        // playerId indexes both playerInputs and aAnimator, so their order must match Rewired's
        // player ids.
        playerInputs[id].RemoveInputEventDelegate(GetButtonDown);
        aAnimator[id].SetTrigger("ok");
        ready += 1;
        // Each handler is removed after a first press, so four presses mean four different
        // players.
        if (ready == 4)
        {
            StartCoroutine(Disable());
        }
    }

    void OnDestroy()
    {
        // The players outlive the scene, so the handlers of those who have not pressed yet go
        // with the panel.
        for (int i = 0; i < playerInputs.Count; i++)
        {
            playerInputs[i].RemoveInputEventDelegate(GetButtonDown);
        }
    }

    IEnumerator Disable()
    {
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
        countdownPanel.SetActive(true);
    }
}
