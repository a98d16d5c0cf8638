/*
 * Drives the runner. While the game is neither paused nor over, each frame sets horizontal
 * velocity from speed times a difficulty factor, handles jump, dash and fast fall, and turns the x
 * position into the score. Touching a trigger tagged Gameover shows the final and high scores and
 * raises Actions.OnGameOver two seconds later. Power-up events stop the player while a door is
 * chosen, resume it afterwards, and toggle the gravity animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class PlayerMovment : MonoBehaviour
{

    private Rigidbody2D rb;
    public int jump;
    public int speed = 10;
    private float diffculty = 1f;

    private bool canDash = true;
    private float dashingPower = 24;
    private float dashingTime = 0.5f;
    private float dashingCooldown = 1f;

    public LayerMask ground;

    private Collider2D playerCollider;

    private Animator animator;

    public static int score;

    private float perviousDiffculty;

    public TextMeshProUGUI scoreUI;
    public TextMeshProUGUI highScoreUI;

    public static bool isGameOver;

    [SerializeField]
    private AudioSource jumpSound;
    
    [SerializeField]
    private AudioSource highScoreSound;
    [SerializeField]
    private AudioSource gameOverSound;
    [SerializeField]
    private AudioSource dashSound;

    [SerializeField]
    private Button jumpButton;
    [SerializeField]
    private GameObject particleHighScore;

    private bool isDashing;
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private Button dashButton;
    public GameObject gameOver;
    public TextMeshProUGUI lastScore;
    // Start is called before the first frame update
    void Awake()
    {
        trailRenderer = GetComponent<TrailRenderer>();
        rb = GetComponent<Rigidbody2D>();
        playerCollider = GetComponent<Collider2D>();
        animator = GetComponent<Animator>();
        // Subscribed in Awake and removed in OnDestroy rather than in OnEnable/OnDisable, because
        // StopRunning disables this component and ResumeRunning must stay subscribed to enable it
        // again.
        Actions.OnColliderEnter += StopRunning;
        Actions.OnDoorChoose += ResumeRunning;
    }
    void OnDestroy()
    {
        Actions.OnDoorChoose -= ResumeRunning;
        Actions.OnColliderEnter -= StopRunning;
    }
    void Start()
    {
        gameOver.SetActive(false);
        isGameOver = false;
        lastScore.enabled = false;
    }

    private void OnEnable()
    {
        Actions.OnGravity += Gravity;
    }

    private void OnDisable()
    {
        Actions.OnGravity -= Gravity;
    }
    
    // Update is called once per frame
    void Update()
    {
        // Difficulty steps up once each time the score reaches a new multiple of 500.
        if (score % 500 == 0 && score / 500 != perviousDiffculty)
        {
            Diffculty();
        }

        bool grounded = isGround();
        jumpButton.interactable = grounded;


        if (!PauseMenu.isPaused && !isGameOver)
        {

            //checking for dash
            if (Input.GetKeyDown(KeyCode.E) && canDash)
            {
                StartCoroutine(Dash());
            }

            // Mouse clicks over UI elements, such as the on-screen buttons, are ignored, so
            // pressing a button does not also jump.
            if (Input.GetKeyDown(KeyCode.Space) || (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()))
            {
                if (grounded)
                {
                    Jumping();
                }
            }
            

            animator.SetBool("Jump", !grounded);

            // Sets the running velocity every frame, except while a dash keeps its own.
            if (!isDashing)
                rb.velocity = new Vector2(speed * diffculty, rb.velocity.y);
            // The score is the player's x position truncated to an int, so x=523.8 gives 523.
            score = (int)transform.position.x;
            scoreUI.text = score.ToString();

            scoreUI.color = Color.cyan;

            if (Input.GetMouseButton(1))//fast fall
            {
                rb.gravityScale = 5;
            }
            if (Input.GetMouseButtonUp(1))//stops fast fall
            {
                rb.gravityScale = 1;
            }
        }
    }

    private void Diffculty()
    {
        // Integer division gives the step number: score 1000 gives 2, so diffculty grows by 2 *
        // 0.005 = 0.01. Steps add up, reaching 1.015 after the 500 and 1000 steps.
        perviousDiffculty = score / 500;
        if (perviousDiffculty > 0)
        {
            diffculty += perviousDiffculty * 0.005f;
        }
    }

    private bool isGround()
    {
        return Physics2D.IsTouchingLayers(playerCollider, ground);
    }

    //detecting event for game over
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision != null && collision.CompareTag("Gameover"))
        {
            // Setting the static flag first stops movement input in Update and makes
            // PauseMenu.Unpause keep time frozen.
            isGameOver = true;
            StartCoroutine(Gameover());
        }
    }


    public  IEnumerator Gameover()
    {
        gameOverSound.Play();
        scoreUI.enabled =false;
        lastScore.enabled = true;
        gameOver.SetActive(true);
        lastScore.color = Color.magenta;
        lastScore.text = " Score:" + score.ToString();
        int highScore = PlayerPrefs.GetInt("HighScore");
        if (highScore < score)
        {
            particleHighScore.SetActive(true);
            PlayerPrefs.SetInt("HighScore", score);
            highScore = score;
            highScoreSound.Play();
        }
        // Appends to whatever text the label already holds.
        highScoreUI.text += highScore.ToString();
        StopRunning();
        yield return new WaitForSeconds(2);

        // Raised two seconds after the score display; CameraMovement stops its music on this
        // event.
        Actions.OnGameOver();
       
    }
    
    void Gravity()
    {
        animator.SetBool("gravity",true);
        Invoke("DisableGravity",10);
    }

    void DisableGravity()
    {
        animator.SetBool("gravity",false);
    }


    public void Jumping()
    {
        // Checks the ground again because the on-screen jump button can call this directly.
        if (isGround())
        {
            rb.velocity = new Vector2(rb.velocity.x, jump);
            jumpSound.Play();
        }
    }

    public void DashButton()
    {

        StartCoroutine(Dash());
    }

    IEnumerator Dash()
    {
        dashButton.interactable = false;
        canDash = false;
        isDashing = true;
        rb.gravityScale = 0;
        // Dash speed scales with the player's x scale: 24 at scale 1 and 72 at scale 3 after a
        // grow power-up. Vertical speed is zeroed and gravity is off for the 0.5 s dash.
        rb.velocity = new Vector2(transform.localScale.x * dashingPower, 0);
        trailRenderer.emitting = true;
        dashSound.Play();
        yield return new WaitForSeconds(dashingTime);
        trailRenderer.emitting = false;
        rb.gravityScale = 1;
        isDashing = false;
        // The cooldown starts when the dash ends, so the next dash is possible 1.5 s after the
        // previous one began.
        yield return new WaitForSeconds(dashingCooldown);
        canDash = true;
        dashButton.interactable = true;
        
    }
    private void StopRunning()
    {
        speed = 0;
        // speed is 0 here, so this zeroes velocity; disabling the component then stops Update from
        // restoring it.
        rb.velocity *= speed;
        this.enabled = false;
    }

    private void ResumeRunning()
    {
        this.enabled = true;
        speed = 10;
        // Velocity is still zero from StopRunning, and horizontal speed returns on the next
        // Update, which sets it from speed.
        rb.velocity *= speed;
        rb.gravityScale = 1;
    }

    void First()
    {
        this.enabled = true;
    }
}
