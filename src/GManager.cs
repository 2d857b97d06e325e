/*
 * Runs one match scene: menus pick a mode and difficulty, a reset places the player and spawned AI
 * on marked slots, a countdown frees the puck, and goals or a timer end each round. ResetGame and
 * Score drive the loop. Each goal stops play, shows a goal camera and animation state, and after
 * three seconds ResetGame rebuilds both teams while DelayStart counts down again. Slot claims live
 * in the two PositionData lists and must be cleared before any spawn, because ReturnEmptyPosition
 * hands out the first free slot. Update ticks the timer and possession clocks only while
 * gameInProgress is true, and Time.timeScale goes to 0 for instructions, pause and results and
 * back to 1.1 elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GManager : MonoBehaviour
{
    /// <summary>
    /// Cached singleton reference, filled the first time Instance is read.
    /// </summary>
    private static GManager instance;

    [SerializeField]
    private GameObject hostilePrefab, friendlyPrefab;

    [SerializeField]
    private int playerPerTeam = 6;

    [SerializeField]
    private Transform positionHolder, puck;

    /// <summary>
    /// Replaced with a fresh list on each ResetGame; GameStart and both target helpers index into
    /// these lists.
    /// </summary>
    private List<AI> friendlyAi = new List<AI>();

    private List<AI> hostileAi = new List<AI>();

    /// <summary>
    /// Spawn slots are read once in Start. ReturnEmptyPosition claims them through IsUsed, and each
    /// reset clears the flags.
    /// </summary>
    private List<PositionData> friendlyPosition = new List<PositionData>();

    private List<PositionData> enemyPosition = new List<PositionData>();

    private PlayerControls player;

    /// <summary>
    /// Gates Update. It is written by ToggleAI, Score, Restart, the timeout branch and DelayStart.
    /// </summary>
    private bool gameInProgress;

    /// <summary>
    /// Only exposed through TeamHasPuck; nothing in this class reads it.
    /// </summary>
    private int teamHasPuck;

    /// <summary>
    /// Public, and set by SelectDifficulty to 0.85, 1.0, 1.3 or 1.6.
    /// </summary>
    public float Difficulty = 1.0f;

    [SerializeField]
    private Text gameTimerTxt;

    [SerializeField]
    private GameObject goalCounterParent;

    [SerializeField]
    private GameObject possessionTimerParent;

    /// <summary>
    /// Parent of the timer text, cached in Start and shown only while useTimer is true.
    /// </summary>
    private GameObject timeParent;

    private GameModes gameMode;

    /// <summary>
    /// Seconds left in a timed mode; SelectMode and Restart set it to 60.
    /// </summary>
    private float gameTime;

    /// <summary>
    /// Possession seconds per side. They grow in Update while the puck has a parent, and by 2 per
    /// goal in PossessionMaster.
    /// </summary>
    private float enemyPossesionTime, friendlyPossesiontime;

    private bool useTimer;

    /// <summary>
    /// Set only by PossesionToggle, which keeps at most one of them true; both start false.
    /// </summary>
    private bool playerHasPossession, hostileHasPossesion;

    [SerializeField]
    private Text startCount, friendlyPossessionTxt, hostilePossesionTxt, instructionTxt;

    [SerializeField]
    private GameObject tut;

    [SerializeField]
    private GameObject[] menu;

    [SerializeField]
    private Text friendlyGoalTxt, hostileGoalTxt;

    /// <summary>
    /// Goals per side. Arcade ends when one reaches 5, and GoalMaster compares them at timeout.
    /// </summary>
    private int friendlyGoalCounter, hostileGoalCounter;

    private int partialAdCounter;

    [SerializeField]
    private GameObject[] cams;

    [SerializeField]
    private GameObject winDialog;

    [SerializeField]
    private GameObject looseDialog;

    [SerializeField]
    private GameObject pauseDialog;

    /// <summary>
    /// When true, DelayStart shows the mode text and freezes time before the countdown. It is
    /// cleared after one showing and set again by SelectDifficulty and Restart.
    /// </summary>
    private bool showInstruction = true;

    /// <summary>
    /// Latched by MainMenu so the fade and scene load start only once.
    /// </summary>
    private bool isSceneLoading;

    [SerializeField]
    private Image Vibration;
    [SerializeField]
    private Image Sound;
    [SerializeField]
    private Sprite[] VibrationStates;
    [SerializeField]
    private Sprite[] SoundStates;

    /// <summary>
    /// Keeps other classes from calling new; code reaches the scene's component through Instance.
    /// </summary>
    private GManager() { }
    public static GManager Instance
    {
        get
        {
            // Instance required for the first time, we look for it
            if (instance == null)
            {
                // Returns null if the scene holds no GManager, and then the next access searches
                // again.
                instance = GameObject.FindObjectOfType<GManager>();
            }

            return instance;
        }
    }
    public bool GameInProgress { get => gameInProgress; set => gameInProgress = value; }

    // Start is called before the first frame update
    void Start()
    {
        // Cached before anything else, because Update reads timeParent every frame once play
        // starts.
        timeParent = gameTimerTxt.transform.parent.gameObject;
        InitUI();
        ActivateMenu(0);
        ToggleAI(false);
        // The player must be found before ResetGame, which moves it and clears its puck flags.
        player = FindObjectOfType<PlayerControls>();
        // Slots must exist before ResetGame claims them; a second call would append every slot
        // again.
        InitPositions();
        // With the default delay of 0, ResetGame builds the teams but skips the camera switch and
        // countdown. DelayStart runs later from SelectDifficulty.
        StartCoroutine(ResetGame());

        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.PlayMusicLoop(SoundType.MenusMusic);
        }

        SetVibrationState();
        SetSoundState();
    }
    /// <summary>
    /// Takes the side that now holds the puck and sets exactly one of the two flags, which Update
    /// uses to pick which clock grows.
    /// </summary>
    public void PossesionToggle(bool friendlyHasPoss)
    {
        if (friendlyHasPoss)
        {
            playerHasPossession = true;
            hostileHasPossesion = false;
        }
        else
        {
            playerHasPossession = false;
            hostileHasPossesion = true;
        }
    }
    // Update is called once per frame
    private void Update()
    {
        if (!gameInProgress)
            return;

        if (useTimer)
        {
            if (!timeParent.activeSelf)
            {
                timeParent.SetActive(true);
            }

            // Counts down in scaled time, so pause and the result freeze stop it. The text
            // truncates, so 59.7 shows as 59.
            if (gameTime > 0)
            {
                gameTime -= Time.deltaTime;
                gameTimerTxt.text = ((int)gameTime).ToString();
            }
            else
            {
                // Cleared before the result coroutine starts so the timeout branch runs only once,
                // not every frame; play stops at once, as at the last goal in Arcade.
                useTimer = false;
                gameInProgress = false;
                switch (gameMode)
                {
                    // Only a strictly larger friendly total wins, so a draw in either timed mode
                    // goes to GameCompleted(false).
                    case GameModes.GoalMaster:
                        if (friendlyGoalCounter > hostileGoalCounter)
                            StartCoroutine(GameCompleted(true));
                        else
                            StartCoroutine(GameCompleted(false));
                        break;
                    case GameModes.PossessionMaster:
                        if (friendlyPossesiontime > enemyPossesionTime)
                            StartCoroutine(GameCompleted(true));
                        else
                            StartCoroutine(GameCompleted(false));
                        break;
                }
                print("timer completed");
            }
        }
        else
        {
            // Arcade and any frame with the timer off keep the timer panel hidden.
            if (timeParent.activeSelf)
            {
                timeParent.SetActive(false);
            }
        }
        // The clocks run only while the puck has a parent, which ResetGame clears. A loose puck
        // adds nothing, and nothing is added before PossesionToggle is first called.
        if (puck.parent != null)
        {
            if (playerHasPossession)
            {
                friendlyPossesiontime += Time.deltaTime;
                // The n1 format keeps one decimal, so 12.34 shows as 12.3.
                friendlyPossessionTxt.text = friendlyPossesiontime.ToString("n1");
            }
            else if (hostileHasPossesion)
            {
                enemyPossesionTime += Time.deltaTime;
                hostilePossesionTxt.text = enemyPossesionTime.ToString("n1");
            }
        }
    }
    /// <summary>
    /// Only flips GameInProgress and does not touch the AI objects themselves.
    /// </summary>
    private void ToggleAI(bool isMoving)
    {
        GameInProgress = isMoving;
    }
    private void InitUI()
    {
        friendlyGoalTxt.text = "0";

        hostileGoalTxt.text = "0";

        hostilePossesionTxt.text = "0";

        friendlyPossessionTxt.text = "0";
    }
    /// <summary>
    /// Rebuilds a round, and the order matters. Slot flags are cleared and old AI destroyed, then
    /// SetPlayerPosition claims friendly slot 0, new AI take the remaining friendly slots and the
    /// hostile slots, and GameStart assigns targets once both lists are full.
    /// </summary>
    private IEnumerator ResetGame(float del = 0)
    {
        // Restores the running time scale first, because the WaitForSeconds below uses scaled time
        // and would never finish at scale 0.
        Time.timeScale = 1.1f;
        yield return new WaitForSeconds(del);
        // Runs on the previous round's lists, so the outgoing AI receive state 3 before the lists
        // are replaced.
        ChangeAnimState(3, 2);
        hostileAi = new List<AI>();
        friendlyAi = new List<AI>();
        for (int i = 0; i < friendlyPosition.Count; i++)
        {
            friendlyPosition[i].IsUsed = false;
        }
        for (int i = 0; i < enemyPosition.Count; i++)
        {
            enemyPosition[i].IsUsed = false;
        }
        // Destroy takes effect at the end of the frame, so the old objects still exist while the
        // new ones spawn in this frame; the fresh lists keep them out of targeting.
        GameObject[] ai = GameObject.FindGameObjectsWithTag("AI");

        for (int i = 0; i < ai.Length; i++)
        {
            Destroy(ai[i]);
        }
        // Detaches and retags the puck so it no longer follows whoever held it; SpawnAI(true) then
        // moves it to the puck spot.
        puck.tag = "Puck";
        puck.SetParent(null);
        player.HasPuck = false;
        player.SetPuckPosition = false;
        SetPlayerPosition();
        SpawnAI(true);
        SpawnAI(false);

        GameStart();
        // The startup call passes 0 and skips this. Goal resets pass 3 and Restart passes 0.001,
        // so both get the overview camera and a new countdown.
        if (del != 0)
        {
            SwitchCam(0);
            StartCoroutine(DelayStart());
        }
    }
    public void SetPlayerPosition()
    {
        // Claims friendly slot 0 directly, so this must run after the flags are cleared and before
        // SpawnAI(true) takes the lowest free slots.
        Transform pos = ReturnEmptyPosition(true, 0, 0);

        if (pos != null)
        {
            player.transform.position = pos.position;
            player.transform.rotation = pos.rotation;
        }
        else
        {
            Debug.LogError("No vacant position available");
        }
    }
    /// <summary>
    /// For hostile callers, Random.value &lt;= 0.2 picks the human player, about one call in five;
    /// otherwise a random friendly AI is picked. Random.Range with int bounds excludes the upper
    /// bound, so every index is reachable. Any faction other than Hostile or Friendly returns null,
    /// and the list picked from must not be empty.
    /// </summary>
    public Transform ReturnRandomTarget(Faction faction)
    {
        if (faction.Equals(Faction.Hostile))
        {
            if (Random.value <= 0.2f)
            {
                // Searches the scene on every call instead of using the cached player field.
                return FindObjectOfType<PlayerControls>().transform;
            }
            else
            {
                return friendlyAi[Random.Range(0, friendlyAi.Count)].transform;
            }
        }
        else if (faction.Equals(Faction.Friendly))
        {
            return hostileAi[Random.Range(0, hostileAi.Count)].transform;
        }
        else
        {
            return null;
        }
    }
    /// <summary>
    /// Only children 0 and 1 add slots, and the loop stops one short of the last child, whose
    /// position SpawnAI uses for the puck. Each grandchild becomes one unused slot in child order,
    /// so slot 0 is the first grandchild.
    /// </summary>
    private void InitPositions()
    {
        for (int i = 0; i < positionHolder.childCount - 1; i++)
        {
            for (int j = 0; j < positionHolder.GetChild(i).childCount; j++)
            {
                switch (i)
                {
                    case 0:
                        friendlyPosition.Add(new PositionData(positionHolder.GetChild(i).GetChild(j), false));
                        break;
                    case 1:
                        enemyPosition.Add(new PositionData(positionHolder.GetChild(i).GetChild(j), false));
                        break;
                }
            }
        }
    }
    /// <summary>
    /// The friendly side spawns one fewer AI because the player already holds a friendly slot. When
    /// slots run out, that AI is skipped with an error, so the list can end shorter than num.
    /// </summary>
    private void SpawnAI(bool friendly = false)
    {
        int num = friendly ? playerPerTeam - 1 : playerPerTeam;

        for (int i = 0; i < num; i++)
        {
            // Uses row 0 and specificPos -1, so each spawn takes the lowest-indexed free slot.
            Transform target = ReturnEmptyPosition(friendly);
            if (target != null)
            {
                if (friendly)
                {
                    AI ai = Instantiate(friendlyPrefab, target.position, target.rotation, transform).GetComponent<AI>();
                    friendlyAi.Add(ai);
                }
                else
                {
                    AI ai = Instantiate(hostilePrefab, target.position, target.rotation, transform).GetComponent<AI>();
                    hostileAi.Add(ai);
                }
            }
            else
            {
                Debug.LogError("No vacant position available");
            }
        }
        if (friendly)
        {
            // Set during the friendly spawn, which ResetGame runs first, so the puck is in place
            // before the hostiles spawn and GameStart runs.
            puck.position = positionHolder.GetChild(2).position;
        }
    }
    /// <summary>
    /// Claims and returns a free slot, marking it used so no later call gets it. A specificPos
    /// other than -1 tries only that index and ignores row. Otherwise row 0 scans all slots, row 1
    /// the first three, and row 2 index 3 onward; any other row returns null. For example, after
    /// the player claims slot 0, a friendly row-1 call returns slot 1.
    /// </summary>
    private Transform ReturnEmptyPosition(bool friendlyPos, int row = 0, int specificPos = -1)
    {
        if (specificPos != -1)
        {
            if (friendlyPos)
            {
                if (!friendlyPosition[specificPos].IsUsed)
                {
                    friendlyPosition[specificPos].IsUsed = true;
                    return friendlyPosition[specificPos].Pos;
                }
            }
            else
            {
                if (!enemyPosition[specificPos].IsUsed)
                {
                    enemyPosition[specificPos].IsUsed = true;
                    return enemyPosition[specificPos].Pos;
                }
            }
            return null;
        }
        if (friendlyPos)
        {
            if (row == 0)
            {
                for (int i = 0; i < friendlyPosition.Count; i++)
                {
                    if (!friendlyPosition[i].IsUsed)
                    {
                        friendlyPosition[i].IsUsed = true;
                        return friendlyPosition[i].Pos;
                    }
                }
            }
            else if (row == 1)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (!friendlyPosition[i].IsUsed)
                    {
                        friendlyPosition[i].IsUsed = true;
                        return friendlyPosition[i].Pos;
                    }
                }
            }
            else if (row == 2)
            {
                for (int i = 3; i < friendlyPosition.Count; i++)
                {
                    if (!friendlyPosition[i].IsUsed)
                    {
                        friendlyPosition[i].IsUsed = true;
                        return friendlyPosition[i].Pos;
                    }
                }
            }


            return null;
        }
        else
        {
            if (row == 0)
            {
                for (int i = 0; i < enemyPosition.Count; i++)
                {
                    if (!enemyPosition[i].IsUsed)
                    {
                        enemyPosition[i].IsUsed = true;
                        return enemyPosition[i].Pos;
                    }
                }
            }
            else if (row == 1)
            {
                for (int i = 0; i < 3; i++)
                {
                    if (!enemyPosition[i].IsUsed)
                    {
                        enemyPosition[i].IsUsed = true;
                        return enemyPosition[i].Pos;
                    }
                }
            }
            else if (row == 2)
            {
                for (int i = 3; i < enemyPosition.Count; i++)
                {
                    if (!enemyPosition[i].IsUsed)
                    {
                        enemyPosition[i].IsUsed = true;
                        return enemyPosition[i].Pos;
                    }
                }
            }

            return null;
        }

    }
    /// <summary>
    /// Bound to the instruction panel. Restoring the time scale lets DelayStart's countdown, which
    /// waits in scaled time, continue.
    /// </summary>
    public void HideInstructions()
    {
        Time.timeScale = 1.1f;
        instructionTxt.transform.parent.parent.gameObject.SetActive(false);
    }
    /// <summary>
    /// Shows the mode instructions when showInstruction is set, counts down 3, 2, 1, then frees the
    /// puck's physics, starts the animations and sets gameInProgress so Update runs.
    /// </summary>
    private IEnumerator DelayStart()
    {
        if (showInstruction)
        {
            switch (gameMode)
            {
                case GameModes.Arcade:
                    instructionTxt.text = "The Team Which Score 5 Goals First Wins." +
                        "\n<size=40>P.S: Double Tap Near The Goal To Shoot Puck In The Goal</size>";

                    break;
                case GameModes.GoalMaster:
                    instructionTxt.text = "The Team With Maximum Goals In Given Time Wins." +
                        "\n<size=40>P.S: Double Tap Near The Goal To Shoot Puck In The Goal</size>";

                    break;
                case GameModes.PossessionMaster:
                    instructionTxt.text = "Team Which Has More Possession Of Puck In Given Time Wins. Scoring Goal Gives Bonus Time." +
                        "\n<size=40>P.S: Double Tap Near The Goal To Shoot Puck In The Goal</size>";

                    break;
            }
            instructionTxt.transform.parent.parent.gameObject.SetActive(true);
            showInstruction = false;
            // Freezes time so the first wait below stalls until HideInstructions sets a nonzero
            // scale.
            Time.timeScale = 0;
        }

        startCount.gameObject.SetActive(true);
        tut.SetActive(true);
        int count = 3;
        // count-- shows the value before decrementing, giving 3, 2, 1 at one scaled second each,
        // about 0.91 real seconds at scale 1.1.
        for (int i = 0; i < 3; i++)
        {
            startCount.text = (count--).ToString();
            yield return new WaitForSeconds(1.0f);
        }

        // Restart makes the body kinematic and gravity-free, and it is only released here, after
        // the countdown.
        puck.GetComponent<BoxCollider>().enabled = true;
        Rigidbody rb = puck.GetComponent<Rigidbody>();
        rb.isKinematic = false;
        rb.useGravity = true;
        // Kickoff sets state 0 for both teams and the player; ResetGame sets 3 and Score sets 1 or
        // 2.
        ChangeAnimState(0, 2);
        startCount.text = string.Empty;
        startCount.gameObject.SetActive(false);
        gameInProgress = true;
        tut.SetActive(false);
        AdsManager.HideBanner();
    }
    /// <summary>
    /// Team 2 means both sides, 1 means the friendly AI plus the player, and 0 means the hostile
    /// AI; any other value changes nothing. Each AI must have an Animator among its children.
    /// </summary>
    private void ChangeAnimState(int state, int team)
    {
        bool both = team == 2;

        if (both || team == 1)
        {
            for (int i = 0; i < friendlyAi.Count; i++)
            {
                friendlyAi[i].GetComponentInChildren<Animator>().SetInteger("GameState", state);
            }
            player.GetComponentInChildren<Animator>().SetInteger("GameState", state);
        }
        if (both || team == 0)
        {
            for (int i = 0; i < hostileAi.Count; i++)
            {
                hostileAi[i].GetComponentInChildren<Animator>().SetInteger("GameState", state);
            }
        }
    }
    /// <summary>
    /// Gives every AI a move target and a UniqueTarget from the other side, drawing indices without
    /// replacement so no two get the same one. With the defaults there are 5 friendly and 6 hostile
    /// AI. The first three of each side chase the puck, and the rest chase their UniqueTarget.
    /// </summary>
    public void GameStart()
    {
        List<int> shuffleTarget = new List<int>();

        // Stops one short of hostileAi.Count, so with 6 hostile AI indices 0 to 4 are listed,
        // which is exactly one per friendly AI. The list needs at least as many entries as there
        // are friendly AI.
        for (int i = 0; i < hostileAi.Count - 1; i++)
        {
            shuffleTarget.Add(i);
        }

        for (int i = 0; i < friendlyAi.Count; i++)
        {
            int index = Random.Range(0, shuffleTarget.Count);
            if (i > 2)
            {
                friendlyAi[i].SetTarget(hostileAi[shuffleTarget[index]].transform);
                friendlyAi[i].UniqueTarget = hostileAi[shuffleTarget[index]].transform;
                shuffleTarget.RemoveAt(index);
            }
            else
            {
                friendlyAi[i].SetTarget(puck);
                friendlyAi[i].UniqueTarget = hostileAi[shuffleTarget[index]].transform;
                shuffleTarget.RemoveAt(index);
            }
        }

        shuffleTarget = new List<int>();

        for (int i = 0; i < friendlyAi.Count; i++)
        {
            shuffleTarget.Add(i);
        }

        // With 6 hostile and 5 friendly AI, hostiles 0 to 2 chase the puck and 3 and 4 take the
        // remaining friendly AI. Hostile 5 is past friendlyAi.Count, so it targets the human
        // player without drawing from the list.
        for (int i = 0; i < hostileAi.Count; i++)
        {
            // Drawn on every pass, but the player branch never consumes it.
            int index = Random.Range(0, shuffleTarget.Count);
            if (i > 2)
            {

                if (i < friendlyAi.Count)
                {
                    hostileAi[i].SetTarget(friendlyAi[shuffleTarget[index]].transform);
                    hostileAi[i].UniqueTarget = friendlyAi[shuffleTarget[index]].transform;
                    shuffleTarget.RemoveAt(index);
                }
                else
                {
                    hostileAi[i].SetTarget(player.transform);
                    hostileAi[i].UniqueTarget = player.transform;
                }

            }
            else
            {
                hostileAi[i].SetTarget(puck);
                hostileAi[i].UniqueTarget = friendlyAi[shuffleTarget[index]].transform;
                shuffleTarget.RemoveAt(index);
            }
        }
    }

    /// <summary>
    /// Like ReturnRandomTarget without the player option or the null case; any faction other than
    /// Hostile gets a hostile AI.
    /// </summary>
    public Transform RandomTarget(Faction faction)
    {
        if (faction.Equals(Faction.Hostile))
            return friendlyAi[Random.Range(0, friendlyAi.Count)].transform;
        else
            return hostileAi[Random.Range(0, hostileAi.Count)].transform;
    }
    public int TeamHasPuck { get => teamHasPuck; set => teamHasPuck = value; }
    public void Play()
    {
        ActivateMenu(1);
        PlayButtonSound();
    }
    /// <summary>
    /// Value 1 selects Arcade, 2 GoalMaster and 3 PossessionMaster. Each sets its panels and
    /// reports the mode name to AdsManager. Any other value keeps the current mode but still moves
    /// to menu 2.
    /// </summary>
    public void SelectMode(int mode)
    {
        switch (mode)
        {
            case 1:
                gameMode = GameModes.Arcade;
                useTimer = false;
                possessionTimerParent.SetActive(false);
                goalCounterParent.SetActive(true);
                AdsManager.SceneLoadEvent(gameMode.ToString());
                print("Arcade Mode Selected");
                break;
            case 2:
                gameMode = GameModes.GoalMaster;
                gameTime = 60;
                gameTimerTxt.text = gameTime.ToString();
                useTimer = true;
                possessionTimerParent.SetActive(false);
                goalCounterParent.SetActive(true);
                AdsManager.SceneLoadEvent(gameMode.ToString());
                print("Goal Master Mode Selected");
                break;
            case 3:
                gameMode = GameModes.PossessionMaster;
                gameTime = 60;
                gameTimerTxt.text = gameTime.ToString();
                useTimer = true;
                goalCounterParent.SetActive(false);
                possessionTimerParent.SetActive(true);
                AdsManager.SceneLoadEvent(gameMode.ToString());
                print("Possession Mode Selected");
                break;
        }
        // Sets the possession panel again from the current mode, so it matches even when no case
        // above ran.
        if (gameMode.Equals(GameModes.PossessionMaster))
        {
            possessionTimerParent.SetActive(true);
        }
        else
        {
            possessionTimerParent.SetActive(false);
        }
        ActivateMenu(2);
        PlayButtonSound();
    }
    /// <summary>
    /// Values 1 to 4 map to 0.85, 1.0, 1.3 and 1.6, and other values keep the previous Difficulty.
    /// The DelayStart call begins the first round on the teams Start already spawned.
    /// </summary>
    public void SelectDifficulty(int diff)
    {
        switch (diff)
        {
            case 1:
                Difficulty = 0.85f;
                break;
            case 2:
                Difficulty = 1.0f;
                break;
            case 3:
                Difficulty = 1.3f;
                break;
            case 4:
                Difficulty = 1.6f;
                break;
        }
        showInstruction = true;
        ActivateMenu(3);
        StartCoroutine(DelayStart());
    }
    private void PlayButtonSound()
    {
        // Skips the click when no sound controller instance exists.
        if (GDK_SFXController.Instance)
        {
            GDK_SFXController.Instance.PlaySingleSFX(SoundType.ButtonPressed);

        }
    }
    /// <summary>
    /// Leaves only menu[id] active; an out-of-range id hides every menu. The click plays here too,
    /// so Start also produces one.
    /// </summary>
    public void ActivateMenu(int id)
    {
        for (int i = 0; i < menu.Length; i++)
        {
            if (id == i)
            {
                menu[i].SetActive(true);
            }
            else
            {
                menu[i].SetActive(false);
            }
        }
        PlayButtonSound();
    }
    public GameModes GameMode { get => gameMode; set => gameMode = value; }

    /// <summary>
    /// Takes the scoring side. Each branch switches to that side's goal camera, gives the scorers
    /// state 1 and the other side 2, and schedules ResetGame after 3 seconds unless the match is
    /// over.
    /// </summary>
    public void Score(bool friendlyGoaled)
    {
        switch (gameMode)
        {
            case GameModes.Arcade:
                if (friendlyGoaled)
                {
                    SwitchCam(1);

                    ChangeAnimState(1, 1);
                    ChangeAnimState(2, 0);
                    friendlyGoalTxt.text = ++friendlyGoalCounter + " / 5";
                    // The fifth goal ends the match instead of resetting, so no new round starts.
                    if (friendlyGoalCounter >= 5)
                    {
                        StartCoroutine(GameCompleted(true));
                        print("You Win");
                    }
                    else
                        StartCoroutine(ResetGame(3f));
                }
                else
                {
                    SwitchCam(2);
                    ChangeAnimState(2, 1);
                    ChangeAnimState(1, 0);
                    hostileGoalTxt.text = ++hostileGoalCounter + " / 5";
                    if (hostileGoalCounter >= 5)
                    {
                        StartCoroutine(GameCompleted(false));
                        print("You Loose");
                    }
                    else
                    {
                        ChangeAnimState(2, 1);
                        ChangeAnimState(1, 0);
                        StartCoroutine(ResetGame(3f));
                    }
                }
                // Checked after every Arcade goal, so an ad request goes out when the combined
                // score reaches 3 and again at 6, for example at 2-1 and 4-2.
                if (friendlyGoalCounter + hostileGoalCounter == 3 || (friendlyGoalCounter + hostileGoalCounter == 6))
                {
                    ShowAds(Scenes.LevelSelection);
                }
                break;
            case GameModes.GoalMaster:
                if (friendlyGoaled)
                {
                    SwitchCam(1);
                    ChangeAnimState(1, 1);
                    ChangeAnimState(2, 0);
                    friendlyGoalTxt.text = (++friendlyGoalCounter).ToString();
                    StartCoroutine(ResetGame(3f));
                }
                else
                {
                    SwitchCam(2);
                    ChangeAnimState(2, 1);
                    ChangeAnimState(1, 0);
                    hostileGoalTxt.text = (++hostileGoalCounter).ToString();
                    StartCoroutine(ResetGame(3f));
                }
                break;
            case GameModes.PossessionMaster:
                if (friendlyGoaled)
                {
                    // In PossessionMaster a goal adds 2 seconds to the scorer's possession clock,
                    // and no goal count is kept.
                    friendlyPossesiontime += 2f;
                    friendlyPossessionTxt.text = friendlyPossesiontime.ToString("n1");
                    SwitchCam(1);
                    ChangeAnimState(1, 1);
                    ChangeAnimState(2, 0);
                    StartCoroutine(ResetGame(3f));
                }
                else
                {
                    enemyPossesionTime += 2f;
                    hostilePossesionTxt.text = enemyPossesionTime.ToString("n1");
                    SwitchCam(2);
                    ChangeAnimState(2, 1);
                    ChangeAnimState(1, 0);
                    StartCoroutine(ResetGame(3f));
                }
                break;
        }
        // Stops Update's timer and clocks. For a goal that does not end the match, DelayStart sets
        // it back after the countdown.
        GameInProgress = false;
    }
    /// <summary>
    /// Activates only cams[camId]. Id 0 is used on resets, 1 after a friendly goal and 2 after a
    /// hostile goal.
    /// </summary>
    public void SwitchCam(int camId)
    {
        for (int i = 0; i < cams.Length; i++)
        {
            if (i == camId)
                cams[i].SetActive(true);
            else
                cams[i].SetActive(false);
        }
    }
    /// <summary>
    /// Waits 1.5 scaled seconds, stops the music loop, shows the win or lose dialog and reports the
    /// mode's numeric value to AdsManager. It then requests an ad and freezes time, which Restart
    /// or MainMenu restore.
    /// </summary>
    private IEnumerator GameCompleted(bool win)
    {
        yield return new WaitForSeconds(1.5f);
        GDK_SFXController.Instance.StopMusicLoop();

        if (win)
        {
            GDK_SFXController.Instance.PlaySingleSFX(SoundType.LevelComplete);
            winDialog.SetActive(true);
            AdsManager.LevelCompletedEvent((int)gameMode);
        }
        else
        {
            GDK_SFXController.Instance.PlaySingleSFX(SoundType.LevelFailed);
            looseDialog.SetActive(true);
            AdsManager.LevelFailedEvent((int)gameMode);
        }
        yield return new WaitForSeconds(0.3f);
        ShowAds(Scenes.GamePlay);
        Time.timeScale = 0;
    }
    public void PauseGame(bool pause)
    {
        if (pause)
        {
            // The ad is requested before time freezes and the pause dialog appears; resuming
            // restores scale 1.1.
            ShowAds(Scenes.GamePlay);
            Time.timeScale = 0;
            pauseDialog.SetActive(true);
        }
        else
        {
            Time.timeScale = 1.1f;
            pauseDialog.SetActive(false);
        }
        PlayButtonSound();
    }
    /// <summary>
    /// Clears both counters and all four score texts but not the game timer, which Restart sets on
    /// its own.
    /// </summary>
    private void ResetTimers()
    {
        friendlyGoalCounter = 0;
        hostileGoalCounter = 0;
        friendlyPossesiontime = 0;
        enemyPossesionTime = 0;
        hostilePossesionTxt.text = "0";
        friendlyPossessionTxt.text = "0";
        friendlyGoalTxt.text = "0";
        hostileGoalTxt.text = "0";
    }
    /// <summary>
    /// Rebuilds the round in the same mode. The timer returns to 60 for the timed modes, and the
    /// puck stays kinematic until DelayStart frees it. Because 0.001 is nonzero, ResetGame also
    /// switches the camera and starts a countdown, with the instructions shown again.
    /// </summary>
    public void Restart()
    {
        if (GameManager.Instance.IsSFXControllerAvailable())
        {
            GDK_SFXController.Instance.PlayMusicLoop(SoundType.MenusMusic);
        }

        PlayButtonSound();
        showInstruction = true;
        GameInProgress = false;
        gameTime = 60;
        gameTimerTxt.text = gameTime.ToString();
        useTimer = !gameMode.Equals(GameModes.Arcade);

        Rigidbody rb = puck.GetComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;
        Time.timeScale = 1.1f;
        winDialog.SetActive(false);
        looseDialog.SetActive(false);
        pauseDialog.SetActive(false);
        StartCoroutine(ResetGame(0.001f));
        // Runs before the body of ResetGame, which yields at its wait first, so the counters are
        // zero when the next round begins.
        ResetTimers();
    }
    public void MainMenu()
    {
        if (!isSceneLoading)
        {
            PlayButtonSound();
            // Restores the time scale, which GameCompleted or pause may have left at 0, before
            // fading to the LoadingScreen scene.
            Time.timeScale = 1.1f;
            // Prevent more than once call
            isSceneLoading = true;

            float fadeDuration = GDKSettings.GetFadeDuration();

            Fader.Instance
                    .FadeIn(fadeDuration)
                    .LoadLevel(Scenes.LoadingScreen.ToString())
                    .FadeOut(fadeDuration);
        }

    }
    private void ShowAds(Scenes CurrentScene)
    {
        // Reads the sequence id, enabled flag and ad type configured for the given scene and
        // passes them with the scene to AdsManager.ShowAds.
        int sequenceID = GDKSettings.GetCurrentSceneSequenceID(CurrentScene);
        bool isActiveAd = GDKSettings.GetCurrentSceneAdStatus(CurrentScene);
        AdTypes adType = GDKSettings.GetCurrentSceneAdType(CurrentScene);
        AdsManager.ShowAds(sequenceID, isActiveAd, adType, CurrentScene);
    }
    private void SetVibrationState()
    {
        if (SaveData.Instance.Vibration)
        {
            Vibration.sprite = VibrationStates[1];
        }
        else
        {
            Vibration.sprite = VibrationStates[0];
        }

        // Also plays the button click, so Start produces a click here as well.
        PlayButtonSound();
    }
    public void ToggleVibration()
    {
        // Flips the saved flag, refreshes the icon, then saves through GDK_SaveLoad.
        SaveData.Instance.Vibration = !SaveData.Instance.Vibration;
        SetVibrationState();
        GDK_SaveLoad.SaveProgress();
    }
    private void SetSoundState()
    {
        if (!SaveData.Instance.Sound)
        {
            Sound.sprite = SoundStates[1];
        }
        else
        {
            Sound.sprite = SoundStates[0];
        }

        // Writes the saved flag straight into AudioListener.pause, so when Sound is true every
        // listener is paused.
        AudioListener.pause = SaveData.Instance.Sound;

        PlayButtonSound();
    }
    public void ToggleSound()
    {
        // Reads the listener's pause state, which SetSoundState keeps equal to the saved flag, so
        // the saved flag is inverted.
        SaveData.Instance.Sound = !AudioListener.pause;
        SetSoundState();
        GDK_SaveLoad.SaveProgress();
    }
}
