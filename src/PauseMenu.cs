/*
 * Pauses the game on Escape by showing the pause panel, disabling the pause button and setting
 * timeScale to 0. A later Escape resumes unless the settings panel is open. The static isPaused
 * flag is also read by the camera audio and the player input. The settings handlers mirror the
 * main menu's, and volume changes are shared through CameraMovement._PlayerVolume and PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class PauseMenu : MonoBehaviour
{
    public GameObject pausePanal;
    public GameObject settingPanal;

    public static bool isPaused;
    public AudioMixer audioMixer;

    Resolution[] resolutions;
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown graphicsDropdown;

    private Button pauseButton;

    /// <summary>
    /// True while the settings panel replaces the pause panel; it keeps Escape from unpausing, so
    /// settings must be left through Close first.
    /// </summary>
    private bool isSetting;
    void Awake()
    {
        pauseButton = GetComponent<Button>();
    }
    void Start()
    {
        audioMixer.SetFloat("Volume", CameraMovement._PlayerVolume);
        graphicsDropdown.SetValueWithoutNotify(QualitySettings.GetQualityLevel());
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();
        List<string> options = new List<string>();
        int currentIndex = 0;
        int i =0;
        foreach (Resolution resolveItem in resolutions)
        {
            string option = resolveItem.width + " x " + resolveItem.height;
            options.Add(option);
            if (resolveItem.width == Screen.currentResolution.width && resolveItem.height == Screen.currentResolution.height)
                currentIndex = i;
            i++;
        }
        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentIndex;
        resolutionDropdown.RefreshShownValue();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Moving the panel to last sibling draws it above the other children of its parent
            // before it is shown.
            pausePanal.transform.SetAsLastSibling();
            if (!isPaused)
            {
                Pause();
            }
            else
            {
                if (!isSetting)
                {
                    Unpause();
                }
            }

        }
    }

    public void Pause()
    {
        pauseButton.interactable = false;
        pausePanal.SetActive(true);
        isPaused = true;
        Time.timeScale = 0;
    }

    public void Unpause()
    {
        pauseButton.interactable = true;
        pausePanal.SetActive(false);
        isPaused = false;
        // Game over also freezes time, so unpausing after game over keeps timeScale at 0 instead
        // of resuming play.
        if (PlayerMovment.isGameOver)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }
    }
    public void Quit()
    {
        Application.Quit();
    }

    public void Close()
    {
        settingPanal.SetActive(false);
        pausePanal.SetActive(true);
        isSetting = false;
    }
    public void Setting()
    {
        settingPanal.transform.SetAsLastSibling();
        isSetting = true;
        settingPanal.SetActive(true);
        pausePanal.SetActive(false);
    }
    public void SetVolume(float volume)
    {
        audioMixer.SetFloat("Volume", volume);
        // Stored in both the static and PlayerPrefs; CameraMovement reloads the static from
        // PlayerPrefs when it is enabled.
        CameraMovement._PlayerVolume = volume;
        PlayerPrefs.SetFloat("Volume", volume);
    }
    public void SetGraphic(int graphicIndex)
    {
        QualitySettings.SetQualityLevel(graphicIndex);
    }

    public void SetResolution(int resolutionIndex)
    {
        // The index is valid for resolutions because the dropdown options were built from that
        // array in order.
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }
}
