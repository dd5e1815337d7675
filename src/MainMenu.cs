/*
 * A level-select menu driven by the first Rewired player. The D-pad or left stick moves a wrapping
 * index over the buttons, and the newly selected button gets a Selected trigger while the previous
 * one gets Deselected. After a short fade, the level name and the matching environment object
 * switch over. Releasing A loads the scene at build index currentIndex + 1, and releasing X quits.
 * buttons, levelNames and environments are read with the same index, so they must be at least as
 * long as one another's used range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;

public class MainMenu : MonoBehaviour
{
    public GameObject[] environments;
    public Button[] buttons;
    public string[] levelNames;
    public TextMeshProUGUI levelText;
    public float changeButtonDelay;

    public int currentIndex;
    public Button selectedButton;
    public GameObject selectedScene;
    public string selectedName;

    private Player playerInput;
    private Animator animator;
    private bool leftStickY;

    void Start()
    {
        playerInput = ReInput.players.GetPlayer(0);
        currentIndex = 0;
        ChangeButton();
        selectedScene = environments[currentIndex];
        animator = GetComponent<Animator>();
        ChangeLevelName();
        Cursor.visible = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (playerInput.GetButtonDown("DPadDown"))
        {
            IncreaseIndex();

            ChangeButton();
            ChangeLevel();
        }
        else if (playerInput.GetButtonDown("DPadUp"))
        {
            DecreaseIndex();

            ChangeButton();
            ChangeLevel();
        }

        if (playerInput.GetAxis("LeftStickY") > 0.5f || playerInput.GetAxis("LeftStickY") < -0.5f)
        {
            // Latches one step per stick tilt. The stick must return inside ±0.5 before it can
            // move the index again.
            if (!leftStickY)
            {
                leftStickY = true;
                // Pushing up, a positive axis value, moves to the previous entry, matching DPadUp.
                if (playerInput.GetAxis("LeftStickY") > 0.5f)
                {
                    DecreaseIndex();
                }
                else
                {
                    IncreaseIndex();
                }
                ChangeButton();
                ChangeLevel();
            }
        }
        else
        {
            leftStickY = false;
        }
        

        if (playerInput.GetButtonUp("A"))
        {
            LoadLevel();
        }

        if (playerInput.GetButtonUp("X"))
        {
            ExitGame();
        }
    }

    private void IncreaseIndex()
    {
        // Wraps around: with three buttons, index 2 goes to 0, and DecreaseIndex takes 0 back to
        // 2.
        currentIndex = (currentIndex + 1 > buttons.Length - 1) ? 0 : currentIndex + 1;
    }

    private void DecreaseIndex()
    {
        currentIndex = (currentIndex - 1 < 0) ? buttons.Length - 1 : currentIndex - 1;
    }

    private void ChangeButton()
    {
        if (selectedButton != null)
        {
            selectedButton.GetComponent<Animator>().SetTrigger("Deselected");
        }
        
        selectedButton = buttons[currentIndex];
        selectedButton.GetComponent<Animator>().SetTrigger("Selected");
    }

    private void ChangeLevel()
    {
        StopCoroutine(ChangeNameDelay());
        StartCoroutine(ChangeNameDelay());
    }

    private void ChangeScene()
    {
        selectedScene.SetActive(false);
        selectedScene = environments[currentIndex];
        selectedScene.SetActive(true);
    }

    private void ChangeLevelName()
    {
        selectedName = levelNames[currentIndex];
        levelText.SetText(selectedName);
    }

    private IEnumerator ChangeNameDelay()
    {
        // The fade trigger is set only from the "Normal" state, so quick repeated presses do not
        // stack fades.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Normal"))
        {
            animator.SetTrigger("Fade");
        }
        // The name and scene are read after 1/6 s, so they show whatever currentIndex holds at
        // that moment.
        yield return new WaitForSeconds(1f / 6f);
        ChangeLevelName();
        ChangeScene();
    }

    private void LoadLevel()
    {
        // Build index 0 is skipped: menu entry 0 loads scene 1.
        SceneManager.LoadScene(currentIndex + 1);
    }

    private void ExitGame()
    {
        Application.Quit();
    }
}
