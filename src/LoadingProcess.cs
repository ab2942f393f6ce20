/*
 * Loads targetLevel behind a "Loading" scene that shows progress. Start keeps this object across
 * scene loads and opens Loading. One second after that scene arrives, StartLoading finds the
 * progress text and mask, and the coroutine loads the target asynchronously, updating both each
 * frame. When any other scene loads, the object destroys itself.
 */
using UnityEngine;
using System.Collections;

public class LoadingProcess : MonoBehaviour
{
    public string targetLevel;

    private UnityEngine.UI.Text output;
    private RectTransform progressMask;

    private Vector2 fullSize = Vector2.zero;


    void Start()
    {
        DontDestroyOnLoad(gameObject);
        Application.LoadLevel("Loading");
    }

    void OnLevelWasLoaded()
    {
        if (Application.loadedLevelName == "Loading")
        {
            Invoke("StartLoading", 1f);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void StartLoading()
    {
        output = GameObject.Find("TextProgress").GetComponent<UnityEngine.UI.Text>();
        progressMask = GameObject.Find("MaskProgress").GetComponent<RectTransform>();

        // The full width comes from the mask's first child and the height from the mask itself.
        // The mask's width is then scaled by progress: 0.5 on a 400-wide bar gives 200.
        fullSize = new Vector2(progressMask.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta.x, progressMask.GetComponent<RectTransform>().sizeDelta.y);

        StartCoroutine("LoadTargetLevel");
    }

    IEnumerator LoadTargetLevel()
    {
        AsyncOperation async = Application.LoadLevelAsync(targetLevel);

        while (!async.isDone)
        {
            // progress runs from 0 to 1 and is shown as a rounded percentage.
            output.text = Mathf.Round(async.progress * 100)+ "%";
            progressMask.sizeDelta = new Vector2(fullSize.x * async.progress, fullSize.y);

            yield return new WaitForEndOfFrame();
        }

        yield return async;
    }
}
