/*
 * Shows a random hint from an XML asset in the player's language. LoadHint parses the Hints root,
 * picks a random child, and reads the attribute named after the stored Language preference;
 * RefreshHint runs it again.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using UnityEngine.UI;

public class Hints : MonoBehaviour {

    public TextAsset HintsDoc;
    public Text hintText;
	// Use this for initialization
	void Start () {
        this.StartCoroutine(LoadHint());	
	}

    IEnumerator LoadHint()
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(HintsDoc.text);
        // Yielding a plain object only waits one frame before the hint is picked.
        yield return doc;
        XmlNodeList hints = doc["Hints"].ChildNodes;
        string currentLanguage = PlayerPrefs.GetString("Language");
        // An unset language or "English" maps to the attribute "eng"; any other value is used as
        // the attribute name as it stands.
        if (string.IsNullOrEmpty(currentLanguage) || currentLanguage == "English")
        {
            currentLanguage = "eng";
        }
        hintText.text = hints[Random.Range(0, hints.Count)].Attributes[currentLanguage].Value;
    }

    public void RefreshHint()
    {
        this.StartCoroutine(LoadHint());
    }
}
