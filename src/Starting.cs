/*
 * Keeps the player's movement script off until 1.2 seconds after the scene starts, then enables
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Starting : MonoBehaviour
{
    [SerializeField]
    private GameObject player;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(GettingStarted());
    }

    IEnumerator GettingStarted()
    {
        yield return new WaitForSeconds(1.2f);
        player.GetComponent<PlayerMovment>().enabled = true;
    }
}
