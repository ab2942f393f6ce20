// Stand-in for UFE's GlobalInfo and its option classes: the fight settings, built here with defaults in code.
using System;
using UnityEngine;

[Serializable]
public class GlobalInfo
{
    public bool lockInputs = true;
    public bool lockMovements = true;
    public bool debugMode;
    public bool music = true;
    public bool soundfx = true;
    public float musicVolume = 1f;
    public bool p1CPUControl;
    public bool p2CPUControl = true;
    public CharacterInfo player1Character;
    public CharacterInfo player2Character;
    public StageOptions selectedStage = new StageOptions();
    public RoundOptions roundOptions = new RoundOptions();
    public InputOptions inputOptions = new InputOptions();
    public LanguageOptions selectedLanguage = new LanguageOptions();
    public AIOptions aiOptions = new AIOptions();
    public GUIOptions guiOptions = new GUIOptions();
    public FontOptions[] fontOptions = new FontOptions[0];
}

[Serializable]
public class StageOptions
{
    public GameObject prefab;
    public float leftBoundary = -20f;
    public float rightBoundary = 20f;
}

[Serializable]
public class RoundOptions
{
    public bool hasTimer;
    public float timer;
}

[Serializable]
public class InputOptions
{
    public InputManagerType inputManagerType = InputManagerType.UnityInputManager;
}

public enum InputManagerType
{
    UnityInputManager,
    cInput
}

[Serializable]
public class LanguageOptions
{
    public string fight = "Fight!";
}

/// <summary>
/// The CPU's random play (RandomAI): a decision every inputFrequency seconds; distances are whole
/// percent of the stage width.
/// </summary>
[Serializable]
public class AIOptions
{
    public float inputFrequency = 0.5f;
    public bool moveWhenEnemyIsDown;
    public bool attackWhenEnemyIsDown;
    public AIDistanceBehaviour[] distanceBehaviour = {
        new AIDistanceBehaviour { proximityRangeBegins = 0, proximityRangeEnds = 20, movingForwardProbability = 0.1f, movingBackProbability = 0.3f, jumpingProbability = 0.05f, attackProbability = 0.5f },
        new AIDistanceBehaviour { proximityRangeBegins = 21, proximityRangeEnds = 50, movingForwardProbability = 0.6f, movingBackProbability = 0.1f, jumpingProbability = 0.1f, attackProbability = 0.2f },
        new AIDistanceBehaviour { proximityRangeBegins = 51, proximityRangeEnds = 100, movingForwardProbability = 0.9f, movingBackProbability = 0f, jumpingProbability = 0.1f, attackProbability = 0.05f }
    };
}

[Serializable]
public class AIDistanceBehaviour
{
    public int proximityRangeBegins;
    public int proximityRangeEnds;
    public float movingForwardProbability;
    public float movingBackProbability;
    public float jumpingProbability;
    public float attackProbability;
}

public enum FontId
{
    Font1,
    Font2,
    Font3
}

[Serializable]
public class FontOptions
{
    public FontId fontId;
    public GameObject fontPrefab;
}

[Serializable]
public class GUIOptions
{
    public FontId characterNameFont = FontId.Font1;
    public FontId menuFontBig = FontId.Font2;
    public FontId alertFont = FontId.Font3;
    public bool hasGauge = true;
    public Texture2D roundWonMarker;
    public GUIBarOptions lifeBarOptions1 = new GUIBarOptions();
    public GUIBarOptions lifeBarOptions2 = new GUIBarOptions();
    public GUIBarOptions gaugeBarOptions1 = new GUIBarOptions();
    public GUIBarOptions gaugeBarOptions2 = new GUIBarOptions();
}

[Serializable]
public class GUIBarOptions
{
    public Rect backgroundRect;
    public Rect fillRect;
    public Texture2D backgroundImage;
    public Texture2D fillImage;
}
