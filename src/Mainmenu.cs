/*
 * Runs the main menu. It switches between the main and option panels, starts scene 1 after a
 * one-second animation, and applies volume, quality, fullscreen and resolution choices. Volume is
 * written to PlayerPrefs so the game scene can read it back. The resolution dropdown is filled
 * from Screen.resolutions in the same order, so a dropdown index maps straight to the cached
 * array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using TMPro;
public class Mainmenu : MonoBehaviour
{

    [SerializeField]
    private GameObject optionPanel;
    [SerializeField]
    private GameObject mainMenuPanel;
    [SerializeField]
    private GameObject bindPanel;
    [SerializeField]
    private TMP_Dropdown graphicsDropdown;
    [SerializeField]
    private Animator animator;
    public AudioMixer audioMixer;

    Resolution[] resolutions;
    public TMP_Dropdown resolutionDropdown;


    // Start is called before the first frame update
    void Awake()
    {
        animator = GetComponent<Animator>();
    }
    void Start()
    {

        // Applies the saved volume to the mixer at startup so it matches the value last stored by
        // SetVolume.
        audioMixer.SetFloat("Volume", PlayerPrefs.GetFloat("Volume"));
        graphicsDropdown.SetValueWithoutNotify(QualitySettings.GetQualityLevel());
        mainMenuPanel.SetActive(true);
        optionPanel.SetActive(false);
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();
       List<string> options = new List<string>();
        int currentIndex = 0;
        int i=0;
        foreach (Resolution resolveItem in resolutions)
        {
            string option = resolveItem.width + " x " + resolveItem.height;
            options.Add(option);
            // When several entries share the current size, the last one wins: two 1920 x 1080
            // modes at different refresh rates leave currentIndex on the second.
            if (resolveItem.width == Screen.currentResolution.width && resolveItem.height == Screen.currentResolution.height)
                currentIndex = i;
            i++;
        }
        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = currentIndex;
        resolutionDropdown.RefreshShownValue();
    }


    public void Play()
    {
        StartCoroutine(Transition());
    }

    IEnumerator Transition()
    {
        animator.enabled = true;
        // Waits one second so the enabled animator can play before scene 1 replaces the menu.
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene(1);
    }

    public void Option()
    {
        optionPanel.SetActive(true);
        mainMenuPanel.SetActive(false);
        bindPanel.SetActive(false);
    }

    public void Close()
    {
        optionPanel.SetActive(false);
        mainMenuPanel.SetActive(true);
        bindPanel.SetActive(true);

    }
    public void Quit()
    {
        Application.Quit();//function only works when building the scene 
    }

    public void SetVolume(float volume)
    {
        PlayerPrefs.SetFloat("Volume", volume);
        audioMixer.SetFloat("Volume", volume);
    }
    public void SetGraphic(int graphicIndex)
    {
        QualitySettings.SetQualityLevel(graphicIndex);
    }

    public void SetFullscreen(bool isFullscreen)
    {
        Screen.fullScreen = isFullscreen;
    }

    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution =  resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width,resolution.height,Screen.fullScreen);
    }
}
