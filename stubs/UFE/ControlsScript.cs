// Stand-in for UFE's ControlsScript: one fighter. It reads its input controller each fight step,
// walks, blocks, punches, kicks and super-punches; a landed attack takes the other fighter's life.
using UnityEngine;

public class ControlsScript : MonoBehaviour
{
    private const float BLOCK_TIME = 0.5f;
    private const float SUPER_PUNCH_TIME = 1f;
    private const float GAUGE_PER_HIT = 0.25f;
    private const float MOVE_SPEED = 4f;
    private const float MOVE_TIME = 0.3f;
    private const float START_DISTANCE = 6f;
    private const float MIN_DISTANCE = 1.5f;

    public int playerNum;
    public CharacterInfo myInfo;
    public ControlsScript opControlsScript;
    public PossibleStates currentState = PossibleStates.Stand;
    public AbstractInputController inputController;

    private float blockTime;
    private float moveTime;
    private float moveDirection;
    private float superPunchTime;
    private int superPunchLevel;

    /// <summary>Distance to the opponent as a share of the stage width (0..1).</summary>
    public float normalizedDistance
    {
        get
        {
            StageOptions stage = UFE.config.selectedStage;
            float width = stage.rightBoundary - stage.leftBoundary;
            if (opControlsScript == null || width <= 0)
                return 0f;
            return Mathf.Abs(opControlsScript.transform.position.x - transform.position.x) / width;
        }
    }

    /// <summary>
    /// Restart for a new round that also sets the gauge points (0 empties the gauge).
    /// </summary>
    public void ResetData(int gauge, bool resetLife)
    {
        Restart(resetLife);
        myInfo.currentGaugePoints = gauge;
    }

    /// <summary>Ends the current round now (a time-out): the fighter with more life left wins it.</summary>
    public void EndRound()
    {
        UFE.EndRound();
    }

    /// <summary>Starts the next round of a best-of level after a short break.</summary>
    public void NewRound()
    {
        UFE.ScheduleNewRound();
    }

    /// <summary>
    /// Starts the round against a newly created opponent. A running round timer keeps counting (the
    /// survival run shares it); a stopped one starts over.
    /// </summary>
    public void StartNewSurvivalRound()
    {
        UFE.BeginSurvivalRound();
    }

    /// <summary>Revives this fighter with full life and resumes the round.</summary>
    public void LivedUpCharacter()
    {
        currentState = PossibleStates.Stand;
        SetLife(myInfo.lifePoints);
        UFE.ResumeRound();
    }

    /// <summary>Cancels a super punch that is winding up.</summary>
    public void StopSuperPunchTimer()
    {
        superPunchTime = 0f;
        superPunchLevel = 0;
    }

    /// <summary>Back to the start mark, standing, for a new round; resetLife restores full life.</summary>
    internal void Restart(bool resetLife)
    {
        transform.position = new Vector3(playerNum == 1 ? -START_DISTANCE / 2 : START_DISTANCE / 2, 0f, 0f);
        currentState = PossibleStates.Stand;
        blockTime = moveTime = 0f;
        StopSuperPunchTimer();
        if (resetLife)
            SetLife(myInfo.lifePoints);
    }

    internal void SetController(bool cpu)
    {
        if (inputController != null)
            Destroy(inputController);
        inputController = cpu ? (AbstractInputController)gameObject.AddComponent<RandomAI>() : gameObject.AddComponent<HumanInputController>();
        inputController.player = playerNum;
        inputController.Initialize(UFE.InputSet(cpu), 10);
    }

    internal void Step(float deltaTime)
    {
        inputController.DoUpdate();
        blockTime -= deltaTime;
        if (superPunchTime > 0)
        {
            superPunchTime -= deltaTime;
            if (superPunchTime <= 0)
                LandSuperPunch();
        }
        if (!UFE.IsRoundActive() || currentState == PossibleStates.Down)
            return;

        if (!UFE.config.lockMovements)
            Walk(deltaTime);
        if (UFE.config.lockInputs)
            return;

        if (inputController.GetButtonDown(ButtonPress.Button2) && (playerNum != 1 || LevelManager.instance.CanUseBlockInLevel()))
            blockTime = BLOCK_TIME;
        if (inputController.GetButtonDown(ButtonPress.Button3))
            StartSuperPunch();
        else if (inputController.GetButtonDown(ButtonPress.Button1))
            Attack("Punch", BodyPart.head);
        else if (inputController.GetButtonDown(ButtonPress.Button4))
            Attack("Kick", BodyPart.upperTorso);
    }

    private void Walk(float deltaTime)
    {
        float axis = inputController.GetAxis(InputType.HorizontalAxis);
        if (axis != 0)
        {
            moveDirection = Mathf.Sign(axis);
            moveTime = MOVE_TIME;
        }
        if (moveTime <= 0 || opControlsScript == null)
            return;
        moveTime -= deltaTime;
        StageOptions stage = UFE.config.selectedStage;
        float x = Mathf.Clamp(transform.position.x + moveDirection * MOVE_SPEED * deltaTime, stage.leftBoundary, stage.rightBoundary);
        float opponentX = opControlsScript.transform.position.x;
        if (Mathf.Abs(opponentX - x) < MIN_DISTANCE)
            x = opponentX - Mathf.Sign(opponentX - transform.position.x) * MIN_DISTANCE;
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }

    private void Attack(string moveName, BodyPart bodyPart)
    {
        MoveInfo move = UFE.NewMove(moveName);
        UFE.FireMove(move, myInfo);
        if (opControlsScript.blockTime > 0)
            return;
        opControlsScript.SetLife(opControlsScript.myInfo.currentLifePoints - myInfo.damage);
        UFE.FireHit(new HitBox { bodyPart = bodyPart }, move, myInfo);
        if (playerNum == 1)
        {
            if (bodyPart == BodyPart.head)
                LevelManager.instance.PunchCount++;
            else
                LevelManager.instance.KickCount++;
            UserDataManager.Instance.AddGauge(GAUGE_PER_HIT);
        }
        else
        {
            myInfo.currentGaugePoints = Mathf.Min(myInfo.maxEnergyPoints, myInfo.currentGaugePoints + GAUGE_PER_HIT);
        }
        UFE.CheckKnockOut(this, opControlsScript);
    }

    /// <summary>
    /// Uses the highest unlocked super-punch level the gauge allows (player 1: the game's available
    /// level), spends that many gauge points and lands the punch after its wind-up.
    /// </summary>
    private void StartSuperPunch()
    {
        if (superPunchTime > 0)
            return;
        int level;
        if (playerNum == 1)
        {
            if (!LevelManager.instance.IsSuperPunchAvailableInThisLevel())
                return;
            level = UserDataManager.Instance.GetAvailableSuperPunchLevel();
        }
        else
        {
            level = (int)myInfo.currentGaugePoints;
        }
        int[] damage = myInfo.superPunchDamage ?? new int[0];
        level = Mathf.Min(level, damage.Length);
        while (level > 0 && damage[level - 1] <= 0)
            level--;
        if (level == 0)
            return;
        myInfo.currentGaugePoints -= level;
        superPunchLevel = level;
        superPunchTime = SUPER_PUNCH_TIME;
        UFE.FireMove(UFE.NewMove("SuperPunch"), myInfo);
    }

    private void LandSuperPunch()
    {
        int level = superPunchLevel;
        superPunchLevel = 0;
        if (!UFE.IsRoundActive() || opControlsScript == null || opControlsScript.currentState == PossibleStates.Down)
            return;
        opControlsScript.SetLife(opControlsScript.myInfo.currentLifePoints - myInfo.superPunchDamage[level - 1]);
        UFE.FireHit(new HitBox { bodyPart = BodyPart.head }, UFE.NewMove("SuperPunch"), myInfo);
        if (playerNum == 1)
            LevelManager.instance.SuperPunchCount++;
        UFE.CheckKnockOut(this, opControlsScript);
    }

    private void SetLife(float life)
    {
        myInfo.currentLifePoints = Mathf.Max(0f, life);
    }
}
