/*
 * Handles one power-up pickup. On touching the player it stops the run, shows a door panel and
 * marks one or two of three doors as holding the power. When a door is chosen,
 * Actions.OnDoorChoose destroys the panel and, if that door holds the power, runs one of three
 * timed effects: grow, shrink or reversed gravity. Each effect ends by raising Actions.OnPowerEnd
 * and destroying this object, as does being left unpicked too far behind.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PowerUp : MonoBehaviour
{
    public float multipler = 3;
    public float duration = 10;

    private float lifeSpan = 20;
 
    public GameObject pickUpEffect;
    public GameObject doorPanal;


    public GameObject canvas;
    public GameObject camera;

    private GameObject door;

    private List<IEnumerator> powerUps;

    private float timer;

    /// <summary>
    /// Indexed in door child order; Door sets the static doorNo before raising OnDoorChoose, and
    /// PowerAfterDoor reads it as an index here.
    /// </summary>
    private bool[] doorHavingPower = new bool[3];

    public static int doorNo = -1;
    private int randomPower;
    private int firstPowerDoor, secondPowerDoor;

    private bool ifRightDoor;
    private bool playerGotThePower;

    [SerializeField]
    private AudioSource powerUpSound;
    [SerializeField]
    private AudioSource gravitySound;
    [SerializeField]
    private AudioSource powerOverSound;
    [SerializeField]
    private AudioSource correctDoor;
    [SerializeField]
    private AudioSource wrongDoor;


    private void OnEnable()
    {
         Actions.OnDoorChoose += DoorDestory;
        Actions.OnDoorChoose += PowerAfterDoor;
    }

    private void OnDisable()
    {
       Actions.OnDoorChoose -= DoorDestory;
        Actions.OnDoorChoose -= PowerAfterDoor;
    }
    void Start()
    {
        powerUps = new List<IEnumerator>();
        timer = lifeSpan;
        Scene scene = SceneManager.GetActiveScene();
        foreach (GameObject gameObject in scene.GetRootGameObjects())
        {
            if (gameObject.name == "Main Camera")
            {
                camera = gameObject;
            }
            if (gameObject.name == "Canvas")
            {
                canvas = gameObject;
                break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Expires a power-up left behind: one at x=100 is removed once the score reaches 121,
        // since 121 - 100 = 21 > 20.
        if (PlayerMovment.score - transform.position.x > lifeSpan && !playerGotThePower) 
        {
            PowerEnd();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision != null && collision.CompareTag("Player"))
        {
            // Built on first contact, and each coroutine captures this collider as the player to
            // change.
            if (powerUps.Count == 0)
            {
                powerUps.Add(Pickup(collision));
                powerUps.Add(PickupDebuff(collision));
                powerUps.Add(PickupDebuffGravity(collision));
            }

            door = Instantiate(doorPanal, canvas.transform);
            door.SetActive(true);
            // Stops the player through PlayerMovment.StopRunning until a door is chosen.
            Actions.OnColliderEnter();
            GetComponent<SpriteRenderer>().enabled = false;
            Transform doors = door.GetComponent<Transform>();

            int id = 0;
            firstPowerDoor = Random.Range(0, 3);
            // The two picks may match, so either one or two of the three doors hold the power.
            secondPowerDoor = Random.Range(0, 3);
            Debug.Log(firstPowerDoor.ToString()+"     "+secondPowerDoor.ToString());
            foreach (Transform child in doors)
            {
                if (id == firstPowerDoor || id == secondPowerDoor)
                {
                    doorHavingPower[id] = true;
                }
                else
                {
                    doorHavingPower[id] = false;
                }
                id++;
            }
            randomPower = Random.Range(0, 3);
            // Disabling the collider keeps the trigger from firing again while the door panel is
            // up.
            GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    void PowerAfterDoor()
    {
        if (doorHavingPower[doorNo])
        {
            camera.transform.GetChild(1).gameObject.SetActive(true);
            correctDoor.Play();
            // randomPower 0, 1 or 2 selects the grow, shrink or gravity coroutine, in the order
            // they were added.
            StartCoroutine(powerUps[randomPower]);
            Invoke("ParticleEffectOver",2);
        }
        else
            wrongDoor.Play();

        
    }

    void ParticleEffectOver()
    {
        camera.transform.GetChild(1).gameObject.SetActive(false);
    }

    void DoorDestory()
    {

        Destroy(door);
    }

    IEnumerator Pickup(Collider2D player)//big magic
    {
        playerGotThePower = true;
        yield return new WaitForSeconds(0.2f);

            player.transform.localScale *= multipler;
            GetComponent<SpriteRenderer>().enabled = false;
           
            Actions.OnPickup();
            Actions.OnTimer();
            yield return new WaitForSeconds(duration);
            // Dividing by the same multipler restores the original scale, e.g. from 1 to 3 and
            // back to 1.
            player.transform.localScale /= multipler;
            powerOverSound.Play();
            yield return new WaitForSeconds(1);
            PowerEnd();
    }

    IEnumerator PickupDebuff(Collider2D player)//small magic
    {
        playerGotThePower = true;
        yield return new WaitForSeconds(0.2f);
     
            player.transform.localScale /= multipler;
            GetComponent<SpriteRenderer>().enabled = false;
            Actions.OnPowerDebuff();
        Actions.OnTimer();
        yield return new WaitForSeconds(duration);
            player.transform.localScale *= multipler;
            powerOverSound.Play();
            yield return new WaitForSeconds(1);
            PowerEnd();
    }

    IEnumerator PickupDebuffGravity(Collider2D player)
    {
        playerGotThePower = true;
        yield return new WaitForSeconds(0.2f);

            // Points gravity upward for the duration, then restores the usual downward 9.81.
            Physics2D.gravity = new Vector2(0, 9.81f);
            GetComponent<SpriteRenderer>().enabled = false;
            Actions.OnGravity();
            Actions.OnTimer();
            yield return new WaitForSeconds(duration);
            Physics2D.gravity = new Vector2(0, -9.81f);
            Actions.OnGravityExit();
            powerOverSound.Play();
            yield return new WaitForSeconds(1);
            PowerEnd();
    }

    void PowerEnd()
    {
        Actions.OnPowerEnd();
        // GroundSpawer clears its collection on OnPowerEnd, which allows the next power-up to
        // spawn.
        Destroy(gameObject);
    }
}
