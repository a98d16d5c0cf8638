/*
 * Moves the camera along x by the player's displacement each frame and controls the camera's
 * audio, which is paused while PauseMenu.isPaused is set and stopped on Actions.OnGameOver.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraMovement : MonoBehaviour
{
    [SerializeField]
    private GameObject Player;

    private Camera camera;
    private AudioSource audioSource;
    private Vector3 lastPosition;

    public static float _PlayerVolume;
    private Color cameraBackColor;


    private void OnEnable()
    {
        Actions.OnGameOver += GameOverMusic;
        // Loaded into a static so PauseMenu can apply the saved volume to its mixer.
        _PlayerVolume = PlayerPrefs.GetFloat("Volume");
    }

    private void Awake()
    {
        camera = GetComponent<Camera>();
    }

    private void OnDisable()
    {
        Actions.OnGameOver -= GameOverMusic; 
    }
    void Start()
    {
        cameraBackColor =  camera.backgroundColor;
        audioSource = GetComponent<AudioSource>();
        lastPosition = Player.transform.position;
    }

    private void GameOverMusic()
    {
        audioSource.Stop();
    }

    void Update()
    {
        if(PauseMenu.isPaused)
            audioSource.Pause();
        else
            audioSource.UnPause();

        float playerDisplacement = Player.transform.position.x - lastPosition.x;
        // Only x follows the player: a step from x=10 to x=10.4 moves the camera 0.4, whatever the
        // player's height.
        transform.position = new Vector3(transform.position.x + playerDisplacement, transform.position.y, transform.position.z);
        lastPosition = Player.transform.position;
        
    }
    
    public void Restart()
    {
        SceneManager.LoadScene(1);
        // Pause and game over set timeScale to 0, so the reloaded scene needs it back at 1.
        Time.timeScale = 1f;
    }

    public void Gravity()
    {
    }

    private void ResetColor()
    {
    }
}
