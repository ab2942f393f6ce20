/*
 * Shows the victory window. ShowMenu instantiates the prefab, and Awake, which runs during
 * Instantiate, sets the static instance, localizes the captions and hides the battle GUI; ShowMenu
 * then calls Init through that instance. Stars appear one by one, half a second apart.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using CodeStage.AntiCheat.ObscuredTypes;

public class VictoryWindowScript : MonoBehaviour {
	
	public static VictoryWindowScript instance;

    public Image[] stars;
    public Text victoryText;
    public Text shareText;
    public Text NextText;
	public Button shareButton;
	public Text scoreValueText;

	private bool isCloseClicked = false;
	private int score;
	private int starsCount;

    void Awake() {
        instance = this;
        victoryText.text = Localizator.Translate(victoryText.name);
        shareText.text = Localizator.Translate(shareText.name);
        NextText.text = Localizator.Translate(NextText.name);
        if (GameObject.FindWithTag("UIcamera") != null) {
            GetComponent<Canvas>().worldCamera = GameObject.FindWithTag("UIcamera").camera;
        }
        BattleGuiScript.instance.gameObject.SetActive(false);
	}
	
	public static void ShowMenu(Canvas canvas, string levelID, int levelScore){	
		GameObject go = Instantiate(Resources.Load<GameObject>("VictroyWindow")) as GameObject;
		go.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
		int count = LevelManager.instance.GetWonStarsCount(levelID, levelScore);
        // Works only because Awake has already assigned instance during Instantiate.
        instance.Init(count, levelScore); 
	}

    
	public void Init(int count, int levelScore){
		score = levelScore;
		starsCount = count;

        // Sharing is offered for a three-star win, or while the FirstWin flag is still unset.
        shareButton.gameObject.SetActive((starsCount == 3) || !ObscuredPrefs.GetBool("FirstWin", false));
        

		scoreValueText.text = levelScore.ToString();
		// Star i is shown or hidden after i/2 seconds, so the delays are 0, 0.5 and 1 second;
		// stars beyond count are hidden.
		for(int i = 0; i < 3; i++){
			StartCoroutine( SetActiveDelayed(i, count > i) );
		}
	}

	IEnumerator SetActiveDelayed(int i, bool enabled){
		Debug.Log(i / 2f);
		yield return new WaitForSeconds(i / 2f);
		stars[i].gameObject.SetActive(enabled);
	}

	public void OnShareClick() {
        string opponentName = Localizator.Translate(LevelManager.instance.GetOpponentCharacterManager().characterData.nameId);
        if (starsCount == 3) {
            FacebookController.Victory3Stars(opponentName, score);
        } else {
            if (!ObscuredPrefs.GetBool("FirstWin", false)) {
                FacebookController.FirstWin(opponentName, score, starsCount);
                
            }
        }
	}

	/// <summary>
	/// Any disable or destroy marks the first win as done, so later wins show the share button only
	/// with three stars.
	/// </summary>
	void OnDisable() {
        ObscuredPrefs.SetBool("FirstWin", true);
	}

	/// <summary>
	/// The flag stops repeated clicks from opening the next scene more than once.
	/// </summary>
	public void OnCloseWindow(){
        if (!isCloseClicked) {
            isCloseClicked = true;
            FENLEDEX.GachaMenuController.OpenScene(LevelManager.instance.stageID, LevelManager.instance.levelID);
        }
	}

	void OnDestroy() {
        instance = null;
	}
}
