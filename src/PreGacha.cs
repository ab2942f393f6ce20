/*
 * Plays an intro before the gacha menu. It creates the menu prefab hidden, gives it the main
 * camera and starts the animation and shine. After two seconds it shows the menu, hides its own
 * graphics and destroys itself one second later.
 */
using UnityEngine;
using System.Collections;
using FENLEDEX;

public class PreGacha : MonoBehaviour
{

    public ParticleSystem shine;

    public GameObject gachaMenuPrefab;
    public GameObject[] graphics;

    IEnumerator Start()
    {
        // The field is replaced with the new instance, so every later line acts on the copy in the
        // scene.
        gachaMenuPrefab = Instantiate(gachaMenuPrefab) as GameObject;
        GetComponent<Animator>().SetTrigger("play");
        shine.Play();

        gachaMenuPrefab.GetComponent<Canvas>().worldCamera = Camera.main;
        gachaMenuPrefab.SetActive(false);

        yield return new WaitForSeconds(2);
        gachaMenuPrefab.SetActive(true);
        foreach (var graphElement in graphics)
        {
            graphElement.SetActive(false);
        }

        Destroy(gameObject, 1f);
    }


}
