using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of three choice doors; its background colour is randomised once per lifeSpan second until a
/// door is picked.
/// </summary>
public class Door : MonoBehaviour
{
    public Animator animator;
    private float timer;
    private float lifeSpan = 1;
    [SerializeField]
    private int doorNumber;
    [SerializeField]
    private Image backgroundDoor;
    [SerializeField]
    private Button doorButton;
    /// <summary>
    /// Static, so one press locks every door button; cleared again one second after the press.
    /// </summary>
    private static bool isAnyDoorPressed;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        doorButton = GetComponent<Button>();
    }

    // Update is called once per frame
    void Update()
    {
        if (timer < 0)
        {
            backgroundDoor.color = new Color(Random.value, Random.value, Random.value);
            timer = lifeSpan;
        }
        timer -= Time.deltaTime;

        if (isAnyDoorPressed)
            doorButton.interactable = false;
    }

    /// <summary>
    /// Calls door destruction after animation 
    /// </summary>
    public void DoorChose()
    {
        animator.SetBool("Clicked", true);
        isAnyDoorPressed = true;
        // The door number is published at two seconds, a second after the animation flag is
        // cleared.
        Invoke("DoorOpened", 1f);
        Invoke("ActionCalled",2f);
    }

    private void DoorOpened()
    {
        animator.SetBool("Clicked", false);
        isAnyDoorPressed = false;
    }

    /// <summary>
    /// Calls actionslist to call power
    /// </summary>
    private void ActionCalled()
    {
        // PowerUp reads this static index when OnDoorChoose fires, so it has to be set before the
        // event is raised.
        PowerUp.doorNo = DoorNumberReturn();
        Actions.OnDoorChoose();
    }

    private int DoorNumberReturn()
    {
        return doorNumber;
    }

}
