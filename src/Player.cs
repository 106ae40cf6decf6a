/*
 * Gravity-switching platform character. FixedUpdate moves it along the axis parallel to its
 * current floor. Update handles restart, eases the rotation, refreshes jumps, and on Space either
 * switches orientation over a Rotator or jumps away from the floor. ChangeOrientation redirects
 * gravity through the ConstantForce2D and sets the rotation that Update lerps toward. Death
 * freezes the body, shows the level's death screen, removes every Bullet and spawns blood.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Names the side that acts as floor; ChangeOrientation maps Down, Right, Up and Left to z
/// rotations of 0, 90, 180 and -90 degrees.
/// </summary>
public enum Orientation
{
    Down,
    Right,
    Up,
    Left
}

public class Player : MonoBehaviour
{
    [SerializeField]
    private GameObject bullet;
    [SerializeField]
    private GameObject bloodSpawner;
    [SerializeField]
    private float jumpMultiplier = 1.0f;

    [SerializeField]
    private Transform groundChecker;

    [HideInInspector]
    public bool freeze;

    // Movement related
    private const float speed = 6.0f;
    private const float jumpForce = 5.0f;

    // Rotation related
    private const float rotationSpeed = 8.0f;
    private const float orientationForce = 180.0f;
    private float gravity;
    private LayerMask levelLayer;
    private LayerMask rotatorLayer;
    private Vector2 groundCheckerScale = new Vector2(0.35f, 0.03f);
    private Quaternion targetRotation;
    private bool facingRight = true;

    // Reference to components
    private Orientation orientation;
    /// <summary>
    /// Jumps left: held at 2 while touching Level ground, with an unused 2 dropping to 1 once the
    /// body is off ground.
    /// </summary>
    private int jumps;
    private Rigidbody2D rb;
    private Animator animator;
    private AudioSource audioSource;
    private ConstantForce2D constantForce2D;
    private GameObject deathScreen;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        constantForce2D = GetComponent<ConstantForce2D>();
        animator = transform.Find("Body").GetComponent<Animator>();
        audioSource = gameObject.GetComponent<AudioSource>();
        audioSource.volume = PlayerPrefs.GetFloat("volume");

        deathScreen = LevelUI.instance.deathScreen;

        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.None;
        targetRotation = Quaternion.identity;

        gravity = Physics.gravity.y;
        // NameToLayer gives a layer index, and the shift turns it into the single-bit mask that
        // OverlapBox expects.
        levelLayer = 1 << LayerMask.NameToLayer("Level");
        rotatorLayer = 1 << LayerMask.NameToLayer("Rotator");

        transform.position = GameManager.instance.LoadPosition(transform.position);
    }

    private void FixedUpdate()
    {
        if (freeze)
            return;

        float horizontal = Input.GetAxisRaw("Horizontal");
        float vertical = Input.GetAxisRaw("Vertical");

        Vector2 velocity = Vector2.zero;
        bool isRunning = false, updateOrientation = false;

        // On Right and Left the input drives y and on Down and Up it drives x. The other component
        // keeps its physics value so that gravity and jumps still act.
        switch (orientation)
        {
            case Orientation.Down:
            case Orientation.Up:
                velocity = new Vector2(horizontal * speed, rb.velocity.y);
                isRunning = horizontal != 0;
                // Down and Right flip the sprite when input opposes facing. Up and Left use the
                // inverted rule, because at 180 and -90 degrees the body's local right points
                // along negative world x or y.
                updateOrientation = ((orientation == Orientation.Down) && ((!facingRight && horizontal > 0) || (facingRight && horizontal < 0))) ||
                    (orientation == Orientation.Up && ((facingRight && horizontal > 0) || (!facingRight && horizontal < 0)));
                break;
            case Orientation.Right:
            case Orientation.Left:
                velocity = new Vector2(rb.velocity.x, vertical * speed);
                isRunning = vertical != 0;
                updateOrientation = (orientation == Orientation.Right && ((!facingRight && vertical > 0) || (facingRight && vertical < 0))) ||
                    (orientation == Orientation.Left && ((facingRight && vertical > 0) || (!facingRight && vertical < 0)));
                break;
        }

        rb.velocity = velocity;
        animator.SetBool("isWalking", isRunning);

        if (updateOrientation)
            RotatePlayer();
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

        if (freeze)
            return;

        // Each frame closes a fixed share of the remaining angle: at 60 fps, 8/60 is about 13% per
        // frame, so the turn slows as it nears the target.
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, Time.deltaTime * rotationSpeed);
        CheckGround();

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Uses the same box as CheckGround, rotated with the body; over a Rotator, Space
            // changes orientation instead of jumping.
            Collider2D col = Physics2D.OverlapBox(groundChecker.position, groundCheckerScale, transform.rotation.eulerAngles.z, rotatorLayer);
            if (col)
            {
                ChangeOrientation(col.transform.GetComponent<Rotator>().orientation);
            }
            else if (jumps > 0)
            {
                Vector2 direction = Vector2.zero;

                // The jump direction points away from the side the orientation names, so Right
                // jumps left and Up jumps down.
                switch (orientation)
                {
                    case Orientation.Down:
                        direction = Vector3.up;
                        break;
                    case Orientation.Right:
                        direction = Vector3.left;
                        break;
                    case Orientation.Up:
                        direction = Vector3.down;
                        break;
                    case Orientation.Left:
                        direction = Vector3.right;
                        break;
                }

                // Velocity is overwritten rather than added to, so an air jump gets the full 5 ×
                // jumpMultiplier and loses any speed it had.
                rb.velocity = direction * jumpForce * jumpMultiplier;
                jumps--;
            }
        }
    }

    private void CheckGround()
    {
        Collider2D result = Physics2D.OverlapBox(groundChecker.position, groundCheckerScale, transform.rotation.eulerAngles.z, levelLayer);

        if (result)
        {
            // While the box overlaps Level ground, jumps stay at 2. The first check off ground
            // drops an unused 2 to 1, and counts of 1 or 0 are left as they are.
            jumps = 2;
            return;
        }
        else if (jumps == 2)
            jumps = 1;
    }

    private void RotatePlayer()
    {
        facingRight = !facingRight;

        Vector3 scale = transform.localScale;
        scale.x *= -1;
        transform.localScale = scale;
    }

    private void ChangeOrientation(Orientation _orientation)
    {
        // Returning early here means the velocity reset and the push below happen only on a real
        // change.
        if (orientation == _orientation)
            return;

        orientation = _orientation;

        switch (orientation)
        {
            case Orientation.Down:
                constantForce2D.force = Vector2.zero;
                targetRotation = Quaternion.identity;
                break;
            case Orientation.Right:
                // With g = -9.81, Right gives (9.81, 9.81) and Left gives (-9.81, 9.81): the y
                // part offsets a downward pull of that size and the x part pulls sideways. Up
                // gives (0, 19.62), and Down clears the force.
                constantForce2D.force = new Vector2(-gravity, -gravity);
                targetRotation = Quaternion.Euler(0f, 0f, 90f);
                break;
            case Orientation.Up:
                constantForce2D.force = new Vector2(0, -gravity * 2f);
                targetRotation = Quaternion.Euler(0f, 0f, 180f);
                break;
            case Orientation.Left:
                constantForce2D.force = new Vector2(gravity, -gravity);
                targetRotation = Quaternion.Euler(0f, 0f, -90f);
                break;
        }

        rb.velocity = Vector3.zero;
        // Velocity is zeroed, then the body is pushed by 180 along its local up; the rotation has
        // not changed yet, so this is away from the old floor.
        rb.AddRelativeForce(Vector3.up * orientationForce);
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

        // Integer Random.Range excludes its maximum, so one of clips 1 to 5 is loaded.
        AudioClip clip = Resources.Load<AudioClip>("DeathSounds/" + Random.Range(1, 6).ToString());

        audioSource.clip = clip;
        audioSource.Play();

        freeze = true;
        deathScreen.SetActive(true);
        rb.velocity = Vector3.zero;
        rb.constraints = RigidbodyConstraints2D.FreezeAll;

        Bullet[] bullets = FindObjectsOfType<Bullet>();
        foreach (var bullet in bullets)
            Destroy(bullet.gameObject);

        Instantiate(bloodSpawner, transform.position, Quaternion.identity);
    }

    private void OnDrawGizmos()
    {
        if (!groundChecker)
            return;

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(groundChecker.position, groundCheckerScale);
    }
}
