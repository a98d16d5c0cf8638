/*
 * Shows a label naming the active power when the grow, shrink or gravity event fires, and hides it
 * again after 10 seconds through a delayed Disable call; the label starts hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PowerUpUi : MonoBehaviour
{
    private TextMeshProUGUI powerUI;
    // Start is called before the first frame update
    void Start()
    {
        powerUI = GetComponent<TextMeshProUGUI>();
        powerUI.enabled = false;
    }

    private void OnEnable()
    {
        Actions.OnPickup += PowerPickup;
        Actions.OnPowerDebuff += PowerDebuff;
        Actions.OnGravity += PowerGravity;
    }

    private void OnDisable()
    {
        Actions.OnPickup -= PowerPickup;
        Actions.OnPowerDebuff -= PowerDebuff;
        Actions.OnGravity -= PowerGravity;
    }
    
    void Disable()
    {
        powerUI.enabled = false;
    }

    void PowerPickup()
    {
        powerUI.text = "Bigger ME";
        powerUI.enabled = true;
        // Invoke calls Disable by name, so renaming that method breaks the hide.
        Invoke("Disable", 10);
    }

    void PowerDebuff()
    {
        powerUI.text = "Smaller ME";
        powerUI.enabled = true;
        Invoke("Disable", 10);
    }
    
    void PowerGravity()
    {
        powerUI.text = "Reverse Gravity";
        powerUI.enabled = true;
        Invoke("Disable", 10);
    }

    void SetTimer(int timer)
    {

        while(timer > 0)
        {

        }
    }
}
