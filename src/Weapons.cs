/*
 * Spawns weapon prefabs into a character's left and right hand hotspots, choosing between two
 * prefab pairs by a style string. SetWeaponStyle stores the style that later EquipWeapon calls
 * read. EquipWeapon first destroys whatever both hands hold through RemoveWeapons, then
 * instantiates the prefab for the requested hand or hands and snaps it to the hotspot.
 * LoadAssetBundleWeapon is a coroutine that downloads or reads a cached asset bundle and puts its
 * weapon in the right hand at double scale. The current instances live in characterLeftWeapon and
 * characterRightWeapon, which all three paths share.
 */
using UnityEngine;
using System.Collections;

public class Weapons : MonoBehaviour
{
    #region Public members
    public WeaponsAssignments WeaponsAssignment;

    #endregion

    #region Private members
    /// <summary>
    /// Parents for spawned weapons; each instance is snapped to its hotspot's origin with identity
    /// rotation.
    /// </summary>
    [SerializeField]
    Transform LeftWeaponHotspot;
    [SerializeField]
    Transform RightWeaponHotspot;

    /// <summary>
    /// Prefabs used when selectedStyle is "STYLE_1"; a null slot leaves that hand empty.
    /// </summary>
    [SerializeField]
    GameObject style1WeaponLeftGO;
    [SerializeField]
    GameObject style1WeaponRightGO;

    /// <summary>
    /// Prefabs used when selectedStyle is "STYLE_2"; a null slot leaves that hand empty.
    /// </summary>
    [SerializeField]
    GameObject style2WeaponLeftGO;
    [SerializeField]
    GameObject style2WeaponRightGO;

    /// <summary>
    /// The live instance in each hand, or null after RemoveWeapons; serialized, so it shows in the
    /// Inspector.
    /// </summary>
    [SerializeField]
    GameObject characterRightWeapon;

    [SerializeField]
    GameObject characterLeftWeapon;

    /// <summary>
    /// Compared by exact string; null or any value other than "STYLE_1" and "STYLE_2" makes
    /// EquipWeapon spawn nothing.
    /// </summary>
    string selectedStyle;
    #endregion

    #region Public functions
    /// <summary>
    /// Only records the style; weapons already held are unchanged until the next EquipWeapon call.
    /// </summary>
    public void SetWeaponStyle(string style)
    {
        this.selectedStyle = style;
    }

    public void EquipWeapon(WeaponsAssignments assigment)
    {
        // Clears both hands whatever the assignment, so equipping LEFT leaves the right hand empty
        // even if it held a weapon before.
        RemoveWeapons();

        switch (assigment)
        {
            case WeaponsAssignments.LEFT:
                if (selectedStyle == "STYLE_1")
                {
                    if (style1WeaponLeftGO != null)
                        characterLeftWeapon = Instantiate(style1WeaponLeftGO) as GameObject;
                }
                else if (selectedStyle == "STYLE_2")
                {
                    if (style2WeaponLeftGO != null)
                        characterLeftWeapon = Instantiate(style2WeaponLeftGO) as GameObject;
                }
                // Unity's bool conversion is false for a null or destroyed object, so with no
                // matching prefab nothing is parented.
                if (characterLeftWeapon)
                {
                    characterLeftWeapon.transform.SetParent(LeftWeaponHotspot.transform);
                    characterLeftWeapon.transform.localPosition = Vector3.zero;
                    characterLeftWeapon.transform.localRotation = Quaternion.identity;
                    // Overwrites any scale the prefab had with 1, 1, 1 relative to the hotspot.
                    characterLeftWeapon.transform.localScale = new Vector3(1f, 1f, 1f);
                }

                break;
            case WeaponsAssignments.RIGHT:
                if (selectedStyle == "STYLE_1")
                {
                    if (style1WeaponRightGO != null)
                        characterRightWeapon = Instantiate(style1WeaponRightGO) as GameObject;
                }
                else if (selectedStyle == "STYLE_2")
                {
                    if (style2WeaponRightGO != null)
                        characterRightWeapon = Instantiate(style2WeaponRightGO) as GameObject;
                }
                if (characterRightWeapon != null)
                {
                    characterRightWeapon.transform.SetParent(RightWeaponHotspot.transform);
                    characterRightWeapon.transform.localPosition = Vector3.zero;
                    characterRightWeapon.transform.localRotation = Quaternion.identity;
                    characterRightWeapon.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                break;
            case WeaponsAssignments.BOTH:
                if (characterLeftWeapon != null)
                {
                    characterLeftWeapon.transform.parent = LeftWeaponHotspot;
                }
                else
                {
                    if (selectedStyle == "STYLE_1")
                    {
                        if (style1WeaponLeftGO != null)
                            characterLeftWeapon = Instantiate(style1WeaponLeftGO) as GameObject;
                    }
                    else if (selectedStyle == "STYLE_2")
                    {
                        if (style2WeaponLeftGO != null)
                            characterLeftWeapon = Instantiate(style2WeaponLeftGO) as GameObject;
                    }
                }

                if (characterRightWeapon != null)
                {
                    characterRightWeapon.transform.parent = RightWeaponHotspot;
                }
                else
                {
                    if (selectedStyle == "STYLE_1")
                    {
                        if (style1WeaponRightGO != null)
                            characterRightWeapon = Instantiate(style1WeaponRightGO) as GameObject;
                    }
                    else if (selectedStyle == "STYLE_2")
                    {
                        if (style2WeaponRightGO != null)
                            characterRightWeapon = Instantiate(style2WeaponRightGO) as GameObject;
                    }
                }

                // Each hand that got a weapon has it placed on its hotspot.
                if (characterLeftWeapon != null)
                {
                    characterLeftWeapon.transform.SetParent(LeftWeaponHotspot.transform);
                    characterLeftWeapon.transform.localPosition = Vector3.zero;
                    characterLeftWeapon.transform.localRotation = Quaternion.identity;
                    characterLeftWeapon.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                if (characterRightWeapon != null)
                {
                    characterRightWeapon.transform.SetParent(RightWeaponHotspot.transform);
                    characterRightWeapon.transform.localPosition = Vector3.zero;
                    characterRightWeapon.transform.localRotation = Quaternion.identity;
                    characterRightWeapon.transform.localScale = new Vector3(1f, 1f, 1f);
                }


                break;
        }
    }

    /// <summary>
    /// A coroutine: it must be run with StartCoroutine, and it changes nothing until the request
    /// finishes.
    /// </summary>
    public IEnumerator LoadAssetBundleWeapon()
    {
        string url = "https://assets.example/AssetBundles/android/weapons/baton_weapon.unity3d";

        // The cache is keyed by URL and the version argument 2; a cached bundle with the same
        // version is read from disk instead of downloaded.
        WWW www = WWW.LoadFromCacheOrDownload(url, 2);
        yield return www;

        // On a download error or a missing bundle, the held weapons stay as they are and only the
        // request is disposed.
        if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
        {
            AssetBundle weaponBundle = www.assetBundle;
            GameObject weapon = weaponBundle.Load("baton_weapon", typeof(GameObject)) as GameObject;
            // The held right weapon is replaced, and the bundle unloaded so that it can be loaded again.
            if (characterRightWeapon)
                DestroyImmediate(characterRightWeapon);
            characterRightWeapon = Instantiate(weapon) as GameObject;
            weaponBundle.Unload(false);
            characterRightWeapon.transform.parent = RightWeaponHotspot;
            characterRightWeapon.transform.localPosition = Vector3.zero;
            characterRightWeapon.transform.localRotation = Quaternion.identity;
            // Double scale here, unlike the unit scale that EquipWeapon uses.
            characterRightWeapon.transform.localScale = new Vector3(2f, 2f, 2f);
        }
        www.Dispose();
    }

    public void RemoveWeapons()
    {
        // DestroyImmediate removes the object at once rather than at frame end, so a weapon
        // spawned right after never shares the hotspot with the old one.
        if (characterLeftWeapon)
        {
            DestroyImmediate(characterLeftWeapon);
            characterLeftWeapon = null;
        }
        else
        {
            Debug.Log("Nothing to destroy! No weapons in Left Hand!");
        }
        if (characterRightWeapon)
        {
            DestroyImmediate(characterRightWeapon);
            characterRightWeapon = null;
        }
        else
        {
            Debug.Log("Nothing to destroy! No weapons in Right Hand!");
        }
    }
    #endregion

    #region Enums
    /// <summary>
    /// Selects which hands EquipWeapon fills; BOTH handles each hand on its own, so one missing
    /// prefab still lets the other hand be armed.
    /// </summary>
    public enum WeaponsAssignments
    {
        LEFT,
        RIGHT,
        BOTH
    }
    #endregion


}
