// Stand-in for the Universal Fighting Engine's UFE class: a plain headless fight of two fighters on a
// stage (no animation, physics or hit boxes), driven by a UFE object in the battle scene.
using System;
using System.Linq;
using UnityEngine;

public class UFE : MonoBehaviour
{
    private const float ROUND_BREAK = 2f;

    public delegate void GameEndsHandler(CharacterInfo winner, CharacterInfo loser);
    public delegate void IntHandler(int round);
    public delegate void HitHandler(HitBox strokeHitBox, MoveInfo move, CharacterInfo hitter);
    public delegate void MoveHandler(MoveInfo move, CharacterInfo player);

    public static event GameEndsHandler OnGameEnds;
    public static event IntHandler OnRoundBegins;
    public static event GameEndsHandler OnRoundEnds;
    public static event HitHandler OnHit;
    public static event MoveHandler OnMove;

    public static GlobalInfo config = new GlobalInfo();
    public static bool isCInputInstalled;
    public static GameObject opponentObject;

    /// <summary>The fight camera; set in the battle scene's view.</summary>
    public CameraScript gameCamera;

    private static UFE instance;
    private static ControlsScript player1;
    private static ControlsScript player2;
    private static GameObject stage;
    private static int round;
    private static bool roundActive;
    private static bool paused;
    private static float timeLeft;
    private static bool timerRunning;
    private static float nextRoundAt = -1f;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (instance != this || player1 == null || player2 == null || paused)
            return;
        if (nextRoundAt >= 0 && Time.time >= nextRoundAt)
        {
            nextRoundAt = -1f;
            round++;
            BeginRound(true, true);
        }
        player1.Step(Time.deltaTime);
        player2.Step(Time.deltaTime);
        if (timerRunning)
        {
            timeLeft = Mathf.Max(0f, timeLeft - Time.deltaTime);
            timerRunning = timeLeft > 0;
        }
    }

    /// <summary>
    /// Spawns the stage and both fighters from config, then begins round 1 with inputs locked (the
    /// game unlocks them when the level starts).
    /// </summary>
    public static void StartGame()
    {
        if (instance == null)
            new GameObject("UFE").AddComponent<UFE>();
        EndGame();
        if (config.selectedStage.prefab != null)
            stage = Instantiate(config.selectedStage.prefab) as GameObject;
        player1 = Spawn(1, config.player1Character);
        CreateOpponent();
        RestoreDependencies();
        GetGamera().player1 = player1.transform;
        GetGamera().SetPlayer2();
        config.lockInputs = true;
        config.lockMovements = true;
        paused = false;
        round = 1;
        BeginRound(true, true);
    }

    /// <summary>Stops the fight and removes the fighters and the stage.</summary>
    public static void EndGame()
    {
        foreach (Component fighter in new Component[] { player1, player2 })
            if (fighter != null)
                Destroy(fighter.gameObject);
        if (stage != null)
            Destroy(stage);
        player1 = player2 = null;
        stage = opponentObject = null;
        roundActive = timerRunning = false;
        nextRoundAt = -1f;
    }

    /// <summary>Leaves the finished battle for the world map with the level selector.</summary>
    public static void BattleFinished()
    {
        EndGame();
        MapSceneController.ShowMapScene(true);
    }

    /// <summary>Builds player 2 from config.player2Character (the old one is destroyed by the caller).</summary>
    public static void CreateOpponent()
    {
        player2 = Spawn(2, config.player2Character);
        opponentObject = player2.gameObject;
    }

    public static void RestoreDependencies()
    {
        player1.opControlsScript = player2;
        player2.opControlsScript = player1;
    }

    public static CameraScript GetGamera()
    {
        if (instance.gameCamera == null)
            instance.gameCamera = instance.gameObject.AddComponent<CameraScript>();
        return instance.gameCamera;
    }

    private static ControlsScript Spawn(int playerNum, CharacterInfo info)
    {
        GameObject fighter = new GameObject("Player" + playerNum);
        ControlsScript controls = fighter.AddComponent<ControlsScript>();
        controls.playerNum = playerNum;
        controls.myInfo = info;
        if (info.characterPrefab != null)
        {
            GameObject view = Instantiate(info.characterPrefab) as GameObject;
            view.transform.SetParent(fighter.transform);
            view.transform.localPosition = Vector3.zero;
        }
        controls.SetController(GetCPU(playerNum));
        controls.ResetData(0, true);
        return controls;
    }

    internal static InputReferences[] InputSet(bool cpu)
    {
        // The CPU punches, kicks and super-punches; only a human blocks.
        ButtonPress[] buttons = cpu
            ? new[] { ButtonPress.Button1, ButtonPress.Button3, ButtonPress.Button4 }
            : new[] { ButtonPress.Button1, ButtonPress.Button2, ButtonPress.Button3, ButtonPress.Button4 };
        return new[] { new InputReferences { inputType = InputType.HorizontalAxis }, new InputReferences { inputType = InputType.VerticalAxis } }
            .Concat(buttons.Select(b => new InputReferences { inputType = InputType.Button, engineRelatedButton = b })).ToArray();
    }

    private static void BeginRound(bool resetLife, bool resetTimer)
    {
        player1.Restart(resetLife);
        player2.Restart(resetLife);
        if (resetTimer)
            timeLeft = config.roundOptions.timer;
        timerRunning = config.roundOptions.hasTimer && timeLeft > 0;
        roundActive = true;
        Fire(ref OnRoundBegins, h => h(round));
    }

    internal static void ScheduleNewRound()
    {
        nextRoundAt = Time.time + ROUND_BREAK;
    }

    internal static void BeginSurvivalRound()
    {
        round++;
        BeginRound(false, !timerRunning);
    }

    internal static void ResumeRound()
    {
        roundActive = true;
        PlayTimer();
    }

    internal static bool IsRoundActive()
    {
        return roundActive;
    }

    internal static void CheckKnockOut(ControlsScript hitter, ControlsScript target)
    {
        if (target.myInfo.currentLifePoints > 0 || !roundActive)
            return;
        target.currentState = PossibleStates.Down;
        FinishRound(hitter, target);
    }

    internal static void EndRound()
    {
        bool player1Ahead = player1.myInfo.currentLifePoints / player1.myInfo.lifePoints > player2.myInfo.currentLifePoints / player2.myInfo.lifePoints;
        FinishRound(player1Ahead ? player1 : player2, player1Ahead ? player2 : player1);
    }

    private static void FinishRound(ControlsScript winner, ControlsScript loser)
    {
        roundActive = false;
        timerRunning = false;
        player1.StopSuperPunchTimer();
        player2.StopSuperPunchTimer();
        Fire(ref OnRoundEnds, h => h(winner.myInfo, loser.myInfo));
    }

    internal static MoveInfo NewMove(string moveName)
    {
        return new MoveInfo { animationClip = new AnimationClip { name = moveName } };
    }

    internal static void FireMove(MoveInfo move, CharacterInfo player) { Fire(ref OnMove, h => h(move, player)); }
    internal static void FireHit(HitBox hitBox, MoveInfo move, CharacterInfo hitter) { Fire(ref OnHit, h => h(hitBox, move, hitter)); }

    /// <summary>
    /// Handlers of destroyed scene objects are dropped first (a HUD script that left with its scene).
    /// </summary>
    private static void Fire<T>(ref T handlers, Action<T> call) where T : Delegate
    {
        if (handlers == null)
            return;
        Delegate live = null;
        foreach (Delegate handler in handlers.GetInvocationList())
        {
            UnityEngine.Object owner = handler.Target as UnityEngine.Object;
            if (owner != null || handler.Target is not UnityEngine.Object)
                live = Delegate.Combine(live, handler);
        }
        handlers = (T)live;
        if (handlers != null)
            call(handlers);
    }

    public static CharacterInfo GetPlayer1() { return config.player1Character; }
    public static ControlsScript GetPlayer1ControlsScript() { return player1; }
    public static ControlsScript GetPlayer2ControlsScript() { return player2; }
    public static ControlsScript GetControlsScript(int player) { return player == 1 ? player1 : player == 2 ? player2 : null; }
    public static AbstractInputController GetPlayer1Controller() { return player1 != null ? player1.inputController : null; }
    public static AbstractInputController GetPlayer2Controller() { return player2 != null ? player2.inputController : null; }

    /// <summary>A human press of the button, read in the next fight step.</summary>
    public static void PressButton(int player, ButtonPress button)
    {
        ControlsScript fighter = GetControlsScript(player);
        HumanInputController human = fighter != null ? fighter.inputController as HumanInputController : null;
        if (human != null)
            human.Press(button);
    }

    public static float RoundTimeLeft() { return timeLeft; }

    /// <summary>Resumes the round timer (a timed round with time left).</summary>
    public static void PlayTimer()
    {
        timerRunning = config.roundOptions.hasTimer && timeLeft > 0;
    }

    public static void PauseGame(bool pause) { paused = pause; }
    public static bool isPaused() { return paused; }

    public static bool GetSoundFX() { return config.soundfx; }
    public static void SetSoundFX(bool on) { config.soundfx = on; }
    public static bool GetMusic() { return config.music; }
    public static void SetMusic(bool on) { config.music = on; }
    public static float GetVolume() { return config.musicVolume; }
    public static void SetVolume(float volume) { config.musicVolume = volume; }
    public static void SetDebugMode(bool on) { config.debugMode = on; }

    public static bool GetCPU(int player) { return player == 1 ? config.p1CPUControl : config.p2CPUControl; }

    public static void SetCPU(int player, bool cpu)
    {
        if (player == 1)
            config.p1CPUControl = cpu;
        else
            config.p2CPUControl = cpu;
        ControlsScript fighter = GetControlsScript(player);
        if (fighter != null)
            fighter.SetController(cpu);
    }

    public static FontOptions GetFont(FontId fontId)
    {
        return config.fontOptions.FirstOrDefault(f => f.fontId == fontId) ?? new FontOptions { fontId = fontId };
    }

    public static Type SearchClass(string className)
    {
        return typeof(UFE).Assembly.GetTypes().FirstOrDefault(t => t.Name == className);
    }

    public static void StartIntro(float fadeTime) { LeaveBattle(fadeTime, "MainMenu"); }
    public static void StartStageSelect(float fadeTime) { LeaveBattle(fadeTime, "GlobalMap"); }
    public static void StartCharacterSelect(float fadeTime) { LeaveBattle(fadeTime, "BattlePreview"); }

    private static void LeaveBattle(float fadeTime, string scene)
    {
        EndGame();
        CameraFade.StartAlphaFade(Color.black, false, fadeTime, 0f, () => Application.LoadLevel(scene));
    }
}
