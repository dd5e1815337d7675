/*
 * Drives one character of a two-player team. Rewired stick events fill input and rotationInput,
 * and Update turns input into CharacterController motion, facing, footstep sounds, smoke and the
 * animator's speed. Near a chest, EnterChest binds A and B. Pressing A either opens the chest at
 * once when the team holds a key, or plays the chest's vibration sequence on the teammate's
 * controller while Update checks this player's triggers step by step. A wrong trigger and a
 * completed sequence both end in LeaveChest, and a successful opening also swaps the controlled
 * player id within the pair, rebinding the stick handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class PlayerBehaviour : MonoBehaviour
{
    /// <summary>
    /// Ids 0 and 1 form one pair and 2 and 3 the other: StartChest and PowerUp treat any id above 1
    /// as red, and SwapPlayerID only swaps within a pair.
    /// </summary>
    public int playerID;
    /// <summary>
    /// Rewired player that receives the vibration sequence in StartChest; SwapPlayerID sets it to
    /// the id this character had before the swap.
    /// </summary>
    public int teamMateID;
    /// <summary>
    /// True while a sequence is being entered; it gates the trigger checks in Update and stops A
    /// from restarting the chest.
    /// </summary>
    private bool opening;

    public Vector3 input;
    public Vector3 rotationInput;
    [HideInInspector]
    public Vector3 motion;
    private Vector3 currentVelocityMod;
    private CharacterController cc;
    private Player playerInput;
    public Chest currentChest;
    private string wantedAxis;
    /// <summary>
    /// Index of the step being entered in the chest's vibration list; GetWantedAxis and
    /// GetUnwantedAxis index with it, so it must stay below the list's count while opening.
    /// </summary>
    public int currentVibration;
    /// <summary>
    /// Set once the wanted trigger passes 0.1, so a step only counts when that trigger is later
    /// released.
    /// </summary>
    public bool correctPressed;

    private Animator anim;

    public ParticleSystem smokeParticle;
    public ParticleSystem.EmissionModule smokeEmission;

    public GameObject head1;
    public GameObject head2;
    public ParticleSystem swapExplosion;

    public AudioClip[] footStepsClips;
    public AudioSource source;
    /// <summary>
    /// A single enumerator made in Start, which Update starts and stops; restarting the same
    /// enumerator resumes its endless loop.
    /// </summary>
    private IEnumerator footStepCoroutine;
    private bool playSteps;

    [SerializeField]
    [Space]
    private float baseWalkSpeed = 6.5f;
    [SerializeField]
    private float acceleration = 5f;
    [SerializeField]
    private float rotationSpeed = 700f;
    [SerializeField]
    private float gravity = -8f;

    /// <summary>
    /// Starts true, so stick events are ignored until it is cleared; LeaveChest sets it false and
    /// StartChest sets it true for a chest attempt.
    /// </summary>
    public bool lockAllInputs = true;

    // Use this for initialization
    void Awake()
    {
        cc = GetComponent<CharacterController>();
        anim = GetComponent<Animator>();
        playerInput = ReInput.players.GetPlayer(playerID);
        Init();
        smokeEmission = smokeParticle.emission;
    }

    void Start()
    {
        footStepCoroutine = Footsteps();
    }

    private void Init()
    {
        playerInput.AddInputEventDelegate(GetAxis, UpdateLoopType.Update, InputActionEventType.Update, "LeftStickX");
        playerInput.AddInputEventDelegate(GetAxis, UpdateLoopType.Update, InputActionEventType.Update, "LeftStickY");
        playerInput.AddInputEventDelegate(GetAxis, UpdateLoopType.Update, InputActionEventType.Update, "RightStickX");
        playerInput.AddInputEventDelegate(GetAxis, UpdateLoopType.Update, InputActionEventType.Update, "RightStickY");
    }

    public void GetAxis(InputActionEventData data)
    {
        if (lockAllInputs == true)
        {
            return;
        }
        switch (data.actionName)
        {
            case "LeftStickX":
                input.x = data.GetAxis();
                // Any horizontal stick event also sets y to -0.75. Movements eases toward this as
                // well, giving motion.y = -0.75 * 6.5 = -4.875 on top of gravity. The rotation
                // check in Update ignores y.
                input.y = -0.75f;
                break;
            case "LeftStickY":
                input.z = data.GetAxis();
                break;
            case "RightStickX":
                rotationInput.x = data.GetAxis();
                break;
            case "RightStickY":
                rotationInput.z = data.GetAxis();
                break;
            default:
                break;
        }
    }

    public void GetButtonDown(InputActionEventData data)
    {
        switch (data.actionName)
        {
            case "B":
                LeaveChest(currentChest);
                break;
            case "A":
                if (!opening)
                {
                    StartChest();
                }
                break;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Footsteps start above speed 3 and stop below it; playSteps keeps each branch from firing
        // every frame, and a speed of exactly 3 changes neither.
        if (cc.velocity.magnitude > 3 && !playSteps)
        {
            playSteps = true;
            StartCoroutine(footStepCoroutine);
        }
        if (cc.velocity.magnitude < 3 && playSteps)
        {
            playSteps = false;
            StopCoroutine(footStepCoroutine);
        }

        Movements();

        anim.SetFloat("speed", cc.velocity.magnitude);

        if (cc.velocity.magnitude > 0.5f)
        {
            smokeEmission.rateOverTime = 30;
        }
        else
            smokeEmission.rateOverTime = 0;

        if (input.x != 0f || input.z != 0f)
        {
            Rotation();
        }

        // Movements rebuilds motion every frame, so gravity adds only one frame's worth here
        // rather than building up a fall speed.
        motion.y += gravity * Time.deltaTime;

        cc.Move(motion * Time.deltaTime);

        if (opening && currentChest != null)
        {
            
            // Touching the other trigger fails the attempt at once, and the return skips the
            // remaining step checks this frame.
            if (playerInput.GetAxis(GetUnwantedAxis()) > 0.1f)
            {
                Incorrect();
                return;
            }

            if (playerInput.GetAxis(GetWantedAxis()) > 0.1f)
            {
                correctPressed = true;
            }

            // A step counts on release. With vibrations [true, false], pressing and releasing LT
            // advances currentVibration to 1; RT is then wanted, and LT becomes the failing
            // trigger.
            if (correctPressed && playerInput.GetAxis(GetWantedAxis()) < 0.1f)
            {
                Correct();
                correctPressed = false;
            }
            
            
        }
    }

    private void Movements()
    {
        // Eases the velocity factor toward input at acceleration per second: going from rest to
        // full x tilt takes 1 / 5 = 0.2 s, and baseWalkSpeed then scales the result to 6.5 units
        // per second.
        currentVelocityMod = Vector3.MoveTowards(currentVelocityMod, input, acceleration * Time.deltaTime);

        motion = currentVelocityMod;

        motion *= baseWalkSpeed;
    }

    private void Rotation()
    {
        // Atan2(x, z) measures yaw from +z: stick (1, 0) gives 90 degrees and (0, -1) gives 180.
        // The turn is capped at rotationSpeed, 700 degrees per second.
        float targetAngle = Mathf.Atan2(input.x, input.z) * Mathf.Rad2Deg;

        cc.transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetAngle, rotationSpeed * Time.deltaTime);
    }

    public void EnterChest(Chest chest)
    {
        currentChest = chest;
        playerInput.AddInputEventDelegate(GetButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "B");
        playerInput.AddInputEventDelegate(GetButtonDown, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "A");
    }

    public void LeaveChest(Chest chest)
    {
        // Ends any attempt: it clears opening and the step index, frees stick input, and through
        // StopAllCoroutines stops both the sequence playback and the footsteps.
        opening = false;
        anim.SetBool("Opening", opening);
        if (currentChest != null)
        {
            currentChest.pulseParticle.Stop();
        }
        lockAllInputs = false;
        playerInput.RemoveInputEventDelegate(GetButtonDown);
        StopAllCoroutines();
        currentChest = null;

        currentVibration = 0;
    }

    public void StartChest()
    {
        // A held team key opens the chest outright, swaps players and spends the key, with no
        // sequence.
        if (playerID > 1)
        {
            if(GameManager.Instance.redHasKey)
            {
                currentChest.Open(this);
                LeaveChest(currentChest);
                SwapPlayerID();
                GameManager.Instance.RemoveKey("red");
                return;
            }
        }
        else
        {
            if (GameManager.Instance.blueHasKey)
            {
                currentChest.Open(this);
                LeaveChest(currentChest);
                SwapPlayerID();
                GameManager.Instance.RemoveKey("blue");
                return;
            }
        }


        ACSoundMgr.PlaySoundClip("startchest", 0.5f, false, 0f);

        opening = true;
        anim.SetBool("Opening", opening);
        currentChest.pulseParticle.Play();

        currentVibration = 0;

        // Indexes step 0, so the chest's sequence needs at least one vibration.
        GetWantedAxis();

        lockAllInputs = true;
        // Input is zeroed because the locked GetAxis will not update it, so the character stops
        // moving during the attempt.
        input = Vector3.zero;

        StopAllCoroutines();
        // The sequence plays on the teammate's controller, while Update reads this player's
        // triggers.
        StartCoroutine(ReadSequence(currentChest.sequence.vibrations, ReInput.players.GetPlayer(teamMateID)));
    }

    public IEnumerator ReadSequence(List<bool> sequence, Player player)
    {
        currentChest.pressA.SetActive(false);

        for (int i = 0; i < sequence.Count; i++)
        {
            if (sequence[i] == false)
            {
                // false and true use two different Vibrate settings. Steps are 0.75 s apart, so
                // four steps take 3 s before pressA shows again.
                ControllerVibration.Vibrate(player, 0f, 0.5f, 0.25f);
            } else if (sequence[i] == true)
            {
                ControllerVibration.Vibrate(player, 0.5f, 0f, 0.25f);
            }

            yield return new WaitForSeconds(0.75f);
        }

        currentChest.pressA.SetActive(true);
    }

    void Correct()
    {
        ACSoundMgr.PlaySoundClip("bell", 0.15f, false, 0f);

        ControllerVibration.Vibrate(playerInput, 0.2f, 0.2f, 0.2f);

        GetWantedAxis();

        currentVibration += 1;

        currentChest.Correct();
        Debug.Log("correct");

        // The increment comes before the comparison. When the last step is confirmed,
        // currentVibration equals Count, the chest opens and LeaveChest clears opening, so Update
        // never indexes past the list.
        if(currentVibration == currentChest.sequence.vibrations.Count)
        {
            currentChest.Open(this);
            LeaveChest(currentChest);

            currentVibration = 0;
            opening = false;
            anim.SetBool("Opening", opening);
            SwapPlayerID();

            Debug.Log("Open!");
        }
    }

    void Incorrect()
    {
        ACSoundMgr.PlaySoundClip("wrong", 0.5f, false, 0f);

        currentChest.Error();
        LeaveChest(currentChest);
        currentVibration = 0;
    }

    string GetWantedAxis()
    {
        // true maps to LT and false to RT; GetUnwantedAxis returns the opposite.
        return currentChest.sequence.vibrations[currentVibration] == true ? "LT" : "RT";
    }
    string GetUnwantedAxis()
    {
        return currentChest.sequence.vibrations[currentVibration] == true ? "RT" : "LT";
    }

    public void SwapPlayerID()
    {
        anim.SetTrigger("swap");
        playerInput.RemoveInputEventDelegate(GetAxis);
        // Swaps within the pair and hands the old id to teamMateID: id 2 with teammate 3 becomes
        // id 3 with teammate 2. Both callers run LeaveChest first, so the A and B handlers are
        // already off the old player.
        if(playerID < 2)
        {
            teamMateID = playerID;
            playerID = playerID == 0 ? 1 : 0;
        } else
        {
            teamMateID = playerID;
            playerID = playerID == 2 ? 3 : 2;
        }
        // The stick handlers were removed from the old player above; Init adds them again on the
        // new one.
        playerInput = ReInput.players.GetPlayer(playerID);
        Init();
    }

    public void ChangeModel()
    {
        CameraShake.Instance.Shake(.2f, .3f);
        swapExplosion.Play();

        // Toggles between the two heads; if neither is active, nothing changes.
        if (head1.activeSelf)
        {
            head2.SetActive(true);
            head1.SetActive(false);
        }
        else if (head2.activeSelf)
        {
            head1.SetActive(true);
            head2.SetActive(false);
        }
    }

    public void SlowMo()
    {
        TimeController.Instance.DoSlowmotion();
    }

    IEnumerator Footsteps()
    {
        while (true)
        {
            // The int form of Random.Range excludes its upper bound, so any clip can be picked;
            // every 0.2 s the source restarts with a new clip.
            AudioClip clip = footStepsClips[Random.Range(0, footStepsClips.Length)];
            source.clip = clip;
            source.Play();
            yield return new WaitForSeconds(0.2f);
        }
    }

}
