using UnityEngine;

/// <summary>
/// Hides a pooled platform once it falls behind the DestroyPoint object, returning it to its pool.
/// </summary>
public class GroundDestroyer : MonoBehaviour
{
    [SerializeField]
    private GameObject camera;
    // Start is called before the first frame update
    void Start()
    {
        camera = GameObject.Find("DestroyPoint");
    }

    // Update is called once per frame
    void Update()
    {
        //if object is below the camera point it sets it to be inactive 
        if(transform.position.x < camera.transform.position.x)
        {
            gameObject.SetActive(false);
        }
    }
}
