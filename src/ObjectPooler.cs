using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps inactive copies of one prefab; inactive objects count as free.
/// </summary>
public class ObjectPooler : MonoBehaviour
{
    public GameObject pooledObject;
    public int numberOfObject;

    List<GameObject> gameObjects;
    // Start is called before the first frame update
    void Start()
    {
        // Pre-creates numberOfObject copies; callers must not ask before Start has run.
        gameObjects = new List<GameObject>();

       // createing number ob objects and disabling them
        for (int i = 0; i < numberOfObject; i++) 
        {
            GameObject obj =  Instantiate(pooledObject);
            obj.SetActive(false);
            //adding into list
            gameObjects.Add(obj);
        }
    }

    //function to return object whenever called
    public GameObject GetPooledGameobject()
    {
        // Returns the first inactive object; the caller has to activate it, or the next call
        // returns it again.
        foreach (GameObject gameObject in gameObjects)
        {
            //if object is not active in hierarchy we are going to return the object
            if(!gameObject.activeInHierarchy)
            {
                return gameObject;
            }
        }
        // An empty pool grows by one instead of returning null, so it never runs out.
        GameObject newGameObject = Instantiate(pooledObject);
        newGameObject.SetActive(false);
        gameObjects.Add(newGameObject);
        return newGameObject;
    }
    // Update is called once per frame
    void Update()
    {
       
    }
}
