using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves itself forward past groundPoint to lay out platforms with random gaps and heights,
/// spawning at most one power-up at a time.
/// </summary>
public class GroundSpawer : MonoBehaviour
{
    public Transform groundPoint;
    public ObjectPooler[] groundPooler;

    public GameObject powerUps;
    public List<GameObject> powerUpCollection;

    private float[] groundWidth;

    public int minGap, maxGap;
    public int minY, maxY;

    private float timer;
    private float powerUpDelay = 15;


    private void OnEnable()
    {
        Actions.OnPowerEnd += RemovePowerUp;
    }

    private void OnDisable()
    {
        Actions.OnPowerEnd -= RemovePowerUp;
    }
    void Start()
    {
        groundWidth = new float[groundPooler.Length];
        for (int i = 0; i < groundPooler.Length; i++)
        {
            // Widths come from the prefab colliders and must match the pooler order, since the
            // same index chooses both.
            groundWidth[i] = groundPooler[i].pooledObject.GetComponent<BoxCollider2D>().size.x;
        }
    }

    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        // Spawning goes on while this object is behind groundPoint, so the level keeps a lead over
        // the player.
        if (transform.position.x < groundPoint.position.x)
        {
            //taking random ground
            int randomGround = Random.Range(0, groundPooler.Length);
            float widthHalf = groundWidth[randomGround] / 2;
            //picking random value for gaps and height
            float gap = Random.Range(minGap, maxGap);
            float randomY = Random.Range(minY, maxY);
            //placing the next platform at a fixed distance
            //we can customise as we want to place it anywhere
            transform.position = new Vector3(transform.position.x + widthHalf + gap, transform.position.y + randomY,transform.position.z);
            //placing power ups ground with 15 seconds delay
            if(timer>powerUpDelay)
            {
                // A power-up needs an empty collection, ground index 1 and more than powerUpDelay
                // seconds since the last one.
                if (powerUpCollection.Count == 0 && randomGround == 1)
                {
                    powerUpCollection.Add(Instantiate(powerUps, transform.position + new Vector3(0f, 1f, 0f), transform.rotation));
                    timer = 0;
                }
            }
            ////getting random pooled game object
            GameObject newNormalPlatfom =  groundPooler[randomGround].GetPooledGameobject();
            ////settings its position
            newNormalPlatfom.transform.position = transform.position;
            ////setting it to be active
            newNormalPlatfom.SetActive(true);
           

            //resetting position to groundpoint
            transform.position = new Vector3(transform.position.x + widthHalf, transform.position.y - randomY, transform.position.z);
        }
    }
    /// <summary>
    /// when powerup is picked up removing it from parent 
    /// </summary>
    private void RemovePowerUp()
    {
        // Clearing lets the next qualifying platform spawn a new power-up.
        powerUpCollection.Clear();
    }
   
}
