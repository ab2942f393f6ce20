/*
 * Test harness with three on-screen buttons: one builds a sample character record, one writes it
 * as JSON under the "UserData" key in ObscuredPrefs, and one reads it back. The record's text is
 * drawn only after a restore returns a non-null object. CharacterDataTest turns its obscured
 * fields into plain string, float and int values for serializers that use ISerializable.
 */
using System.Runtime.Serialization;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

[System.Serializable]
public class CharacterDataTest : ISerializable
{
    public ObscuredString characterId;
    public ObscuredFloat maxLifeValue;
    public ObscuredInt extraHealth;

    public CharacterDataTest()
    {

    }
    /// <summary>
    /// Deserialization constructor: each value is read as its plain type and assigned through the
    /// obscured types' implicit conversions. The keys must match those written in GetObjectData.
    /// </summary>
    public CharacterDataTest(SerializationInfo info, StreamingContext context)
    {
        characterId = info.GetValue("characterId", typeof(string)).ToString();
        maxLifeValue = (float)info.GetValue("maxLifeValue", typeof(float));
        extraHealth = (int)info.GetValue("extraHealth", typeof(int));
    }

    /// <summary>
    /// The casts unwrap the obscured values, so plain numbers are stored rather than obscured
    /// wrappers.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {

        info.AddValue("characterId", characterId.ToString());
        info.AddValue("maxLifeValue", (float) maxLifeValue);
        info.AddValue("extraHealth", (int) extraHealth);
    }
}
public class TestScript : MonoBehaviour
{
    private CharacterDataTest charData;
    private bool res;
    private void OnGUI()
    {
        if (GUILayout.Button("Init Data"))
        {
            // Hides the label until the next successful restore.
            res = false;
            CreateInitData();
        }
        GUILayout.Space(100);
        if (GUILayout.Button("Save in client"))
        {
            res = false;
            SaveInClient();
        }
        GUILayout.Space(100);
        if (GUILayout.Button("Restore from client"))
        {
            RestoreFromClent();
            res = charData != null;
        }
        GUILayout.Space(100);
        // Stays true after a restore, so the error log and the label repeat on every OnGUI pass.
        if (res)
        {
            Debug.LogError(charData);

            string data = string.Format("charId: {0}, extraHealth: {1}, maxLife: {2}", charData.characterId, charData.extraHealth, charData.maxLifeValue);
            GUILayout.Label(data);
          
        }

    }

    private void CreateInitData()
    {
        charData = new CharacterDataTest
        {
            characterId = "qwerty1",
            extraHealth = 11,
            maxLifeValue = 2232.4f
        };
    }

    private void SaveInClient()
    {
        Save(charData, "UserData");
    }
    private void RestoreFromClent()
    {
       charData = Load<CharacterDataTest>("UserData");
    }

    private T Load<T>(string pref)
    {
        string settings_string = ObscuredPrefs.GetString(pref);
        // A null string gives default(T), which is null for a class, and the caller then leaves
        // res false.
        if (settings_string == null)
        {
            return default(T);
            
        }

        return JsonConvert.DeserializeObject<T>(settings_string);
    }

    /// <summary>
    /// Serializes to JSON, stores the string under the key, then saves immediately so the value
    /// persists.
    /// </summary>
    public void Save<T>(T obj, string pref)
    {
        string settings_to_save = JsonConvert.SerializeObject(obj);
        ObscuredPrefs.SetString(pref, settings_to_save);
        ObscuredPrefs.Save();
    }
    
}
