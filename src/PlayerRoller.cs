/*
 * Rolling character driven by horizontal force, with speeds clamped every frame and a jump only
 * while grounded. Restart, death screen, death sound and blood follow the same pattern as the
 * other characters. Start places it through GameManager.LoadPosition and needs LevelUI.instance to
 * exist.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerRoller : MonoBehaviour
{
    [SerializeField]
    private LayerMask groundMask;
    [SerializeField]
    private GameObject bloodSpawner;

    // Movement related
    private float speed = 575f;
    private float jumpForce = 315f;
    private float maxX = 20.25f;
    private float maxY = 20.45f;
    public Vector3 groundOffset = new Vector3(0f, -1.13f);
    private Vector2 groundCheckerScale = new Vector2(0.65f, 0.075f);

    [HideInInspector]
    public bool freeze;

    // Reference to components
    private Rigidbody2D rb;
    private AudioSource audioSource;
    private GameObject deathScreen;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();

        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.volume = PlayerPrefs.GetFloat("volume");
        deathScreen = LevelUI.instance.deathScreen;

        transform.position = GameManager.instance.LoadPosition(transform.position);
    }

    private void FixedUpdate()
    {
        float horizontal = Input.GetAxisRaw("Horizontal");
        // Force is scaled by deltaTime, which here is the fixed step: at 0.02 s and full input
        // that is 575 × 0.02 = 11.5 per step.
        rb.AddForce(new Vector2(horizontal * speed * Time.deltaTime, 0f));
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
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

        // Horizontal speed is clamped both ways to 20.25, but only upward speed is capped at
        // 20.45, so falling has no limit.
        rb.velocity = new Vector2(Mathf.Clamp(rb.velocity.x, -maxX, maxX), rb.velocity.y);
        rb.velocity = new Vector2(rb.velocity.x, Mathf.Min(rb.velocity.y, maxY));

        // The box sits at groundOffset from the centre with angle 0, so it does not tilt as the
        // body rolls.
        bool isGrounded = Physics2D.OverlapBox(transform.position + groundOffset, groundCheckerScale, 0f, groundMask);
        if (Input.GetKeyDown(KeyCode.Space) && isGrounded)
            rb.AddForce(Vector2.up * jumpForce);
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
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position + groundOffset, groundCheckerScale);
    }
}
