/*
 * Charge-jump character whose launch strength grows while Space or W is held on ground. Two
 * physics materials mark a normal grounded state and a jump state. FixedUpdate caps fall speed,
 * refreshes the ground checks that Update then reads, and allows walking only in the normal state.
 * Update handles restart, the material swaps, the charge and launch, and a cooldown gun.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerJumper : MonoBehaviour
{
    [SerializeField]
    private bool enableGun = true;
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private GameObject bloodSpawner;
    [SerializeField]
    private LayerMask groundMask;

    [SerializeField]
    private Transform groundCheckerMovement, groundCheckerFall, groundCheckerAngleStart, groundCheckerAngleEnd, gunPosition;
    [SerializeField]
    private PhysicsMaterial2D normalPlayer, jumperPlayer;

    [HideInInspector]
    public bool freeze;

    private float speed = 4.5f;
    private float gunCoolDown = 0.15f;

    private bool isGroundedMovement, isGroundedFall, facingRight = true;
    private float jumpForce, gunTime, jumpTimer, jumpHorizontal;

    private Rigidbody2D rb;
    private Animator animator;
    private AudioSource audioSource;
    private GameObject deathScreen;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        animator = transform.Find("Body").GetComponent<Animator>();

        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.volume = PlayerPrefs.GetFloat("volume");
        deathScreen = LevelUI.instance.deathScreen;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.None;
    }

    private void FixedUpdate()
    {
        // Falling speed is clamped at 21.5, while upward speed is left unchanged.
        rb.velocity = new Vector2(rb.velocity.x, Mathf.Max(-21.5f, rb.velocity.y));

        isGroundedMovement = Physics2D.OverlapBox(groundCheckerMovement.position, groundCheckerMovement.localScale, 0f, groundMask);
        isGroundedFall = Physics2D.OverlapBox(groundCheckerFall.position, groundCheckerFall.localScale, 0f, groundMask);
        // Any groundMask hit on the line between the angle markers blocks walking input below.
        bool isGroundedAngle = Physics2D.Linecast(groundCheckerAngleStart.position, groundCheckerAngleEnd.position, groundMask);

        if (freeze)
            return;

        // Walking applies only with no charge held (jumpForce 0), no angle-line hit and the normal
        // material, so a charge or an airborne arc keeps its own velocity.
        if (jumpForce == 0f && !isGroundedAngle && rb.sharedMaterial == normalPlayer)
        {
            float horizontal = Input.GetAxisRaw("Horizontal");
            rb.velocity = new Vector2(horizontal * speed, rb.velocity.y);

            animator.SetBool("isWalking", horizontal != 0);
            RotatePlayer(horizontal);
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Application.targetFrameRate = 0;

            audioSource.Stop();
            Time.timeScale = 1f;

            if (GameManager.instance != null)
            {
                GameManager.instance.numberOfDeaths++;
                GameManager.instance.Save();
                SceneManager.LoadScene(GameManager.instance.currentLevel);
            }
            else
                SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        if (freeze)
            return;

        jumpTimer += Time.deltaTime;

        // After a launch, jumpTimer keeps the jump material for at least 0.15 s and blocks a new
        // charge for 0.05 s, even while the ground boxes still overlap.
        if (isGroundedFall && jumpTimer >= 0.15f)
        {
            // On landing the normal material is set once and velocity is zeroed at that moment;
            // off ground the jump material is reapplied every frame.
            if (rb.sharedMaterial != normalPlayer)
            {
                rb.sharedMaterial = normalPlayer;
                rb.velocity = Vector2.zero;
            }
        }
        else
        {
            rb.sharedMaterial = jumperPlayer;
        }

        if (isGroundedMovement && jumpTimer >= 0.05f)
        {
            if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.W))
            {
                // The body is held still while charging, and the last nonzero horizontal input is
                // kept as the launch direction.
                rb.velocity = Vector2.zero;

                float horizontal = Input.GetAxisRaw("Horizontal");
                if (horizontal != 0f)
                    jumpHorizontal = horizontal;

                // The charge grows by 20 per second, so the cap of 9 is reached after 0.45 s; a
                // 0.2 s hold launches at about 4 upward.
                jumpForce += Time.deltaTime * 20f;
            }

            if (Input.GetKeyUp(KeyCode.Space) || Input.GetKeyUp(KeyCode.W) || jumpForce >= 9f)
            {
                rb.sharedMaterial = jumperPlayer;
                // Horizontal launch speed is jumpHorizontal × 4.5, so a charge with no sideways
                // input goes straight up. All three values reset for the next charge.
                rb.velocity = new Vector2(jumpHorizontal * speed, jumpForce);
                RotatePlayer(jumpHorizontal);

                jumpHorizontal = 0f;
                jumpTimer = 0f;
                jumpForce = 0f;
            }
        }

        gunTime += Time.deltaTime;

        if (enableGun)
        {
            // A shot needs 0.15 s since the previous one, and the bullet moves right or left
            // according to the facing flag that RotatePlayer keeps.
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.F))
            {
                if (gunTime >= gunCoolDown)
                {
                    gunTime = 0f;
                    GameObject bul = Instantiate(bullet, gunPosition.position, Quaternion.identity);
                    bul.GetComponent<Bullet>().direction = (facingRight) ? Vector3.right : Vector3.left;
                }
            }
        }
    }

    private void RotatePlayer(float horizontal)
    {
        // Zero input leaves the facing unchanged.
        if ((!facingRight && horizontal > 0) || (facingRight && horizontal < 0))
        {
            facingRight = !facingRight;

            Vector3 scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;
        }
    }

    private void OnCollisionEnter2D(Collision2D _collision)
    {
        if (_collision.gameObject.tag == "DeathObject")
            Death();
    }

    public void Death()
    {
        if (deathScreen.activeSelf)
            return;

        AudioClip clip = Resources.Load<AudioClip>("DeathSounds/" + Random.Range(1, 6).ToString());
        audioSource.clip = clip;
        audioSource.Play();

        freeze = true;
        deathScreen.SetActive(true);
        rb.velocity = Vector3.zero;
        rb.constraints = RigidbodyConstraints2D.FreezeAll;

        Instantiate(bloodSpawner, transform.position, Quaternion.identity);
    }

    private void OnDrawGizmos()
    {
        if (!groundCheckerMovement || !groundCheckerFall)
            return;

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(groundCheckerMovement.position, groundCheckerMovement.localScale);

        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(groundCheckerFall.position, groundCheckerFall.localScale);
    }
}
