/*
 * Lists each camera found at startup in a yellow on-screen label, with a button per camera that
 * toggles its GameObject on and off.
 */
using UnityEngine;

public class CamTester : MonoBehaviour {

    Camera[] cams;
    public string info;
    float minWidth;

    bool[] flags;

	// Use this for initialization
	void Start ()
    {	
        cams = FindObjectsOfType<Camera>();
        flags = new bool[cams.Length];
        for (int i = 0; i < cams.Length; i++)
        {
            // Every flag starts true because FindObjectsOfType returns only active objects.
            flags[i] = true;
        }

        // Integer division: on a 1200-pixel-wide screen this is 400, and with button width 1200/6
        // = 200, button i starts at 400 + 200*i.
        minWidth = Screen.width / 3;
	}

    void OnGUI()
    {
        info = "Cameras count: " + cams.Length;
        for (int i = 0; i < cams.Length; i++)
        {
            info += "\nCam #" + i + " name: " + cams[i].name + "; Position: " + cams[i].transform.position.ToString();

            if (GUI.Button(new Rect(minWidth + (Screen.width /6)*i, Screen.height * 0.9f, Screen.width /6,  Screen.height/10), new GUIContent("Cam #" + i + (flags[i] ? ": on" : ": off"))))
            {
                flags[i] = !flags[i];
                cams[i].gameObject.SetActive(flags[i]);
                Debug.Log(cams[i].name + " SetActive: " + flags[i].ToString());
            }
        }

        GUI.Label(new Rect(0, Screen.height / 3, Screen.width, Screen.height), new GUIContent("<color=yellow>" + info + "</color>"));
    }
}
