/*
 * First-person controller: it turns the camera and moves a CharacterController using keyboard and
 * mouse on PC, or the MobileInput buffer on touch devices. It also tracks health, death and
 * footstep audio. Its late execution order lets it read MobileInput after a writer with an earlier
 * order has filled it. Start binds health, death and ammo UI on the active platform canvas by
 * child path. Death unlocks the cursor and shows a panel whose button reloads SampleScene. A
 * static flag freezes movement and look while overlays are open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[DefaultExecutionOrder(100)]
public class PlayerController : MonoBehaviour
{
    public float moveSpeed = 5f;
    public float sprintSpeed = 9f;
    public float mouseSensitivity = 2f;
    public float touchSensitivity = 2f;
    public float gravity = -20f;
    public float jumpHeight = 2f;

    CharacterController controller;
    Camera playerCamera;
    float xRotation = 0f;
    Vector3 velocity;
    bool wasSprinting; // 起跳时是否在冲刺，决定空中移速

    public float maxHealth = 100f;
    public float health;

    public Image healthBarFill;
    public Text healthText;
    public GameObject deathPanel;
    public Button respawnButton;

    public GameObject mobileControls;

    /// <summary>背包/容器面板打开时为真，冻结移动与视角</summary>
    public static bool IsUIOverlayOpen;

    bool isDead = false;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        playerCamera = GetComponentInChildren<Camera>();
        health = maxHealth;

        // On PC this field is dropped so that Die and ReturnToMenu do not toggle the mobile
        // controls.
        if (!PlatformUIManager.IsMobile) mobileControls = null;

        GameObject canvasObj = PlatformUIManager.GetActiveCanvasObject();
        if (canvasObj != null)
        {
            Transform canvasT = canvasObj.transform;
            // UI is found by exact child names under the active canvas. A missing piece leaves its
            // field null, and the null checks further down skip it.
            Transform barT = canvasT.Find("PlayerHealthBar");
            healthBarFill = barT?.Find("Fill")?.GetComponent<Image>();
            healthText = barT?.Find("HealthText")?.GetComponent<Text>();
            deathPanel = canvasT.Find("DeathPanel")?.gameObject;
            respawnButton = canvasT.Find("DeathPanel/RespawnButton")?.GetComponent<Button>();

            // Find placed shooting UI
            Shooting shoot = GetComponentInChildren<Shooting>();
            if (shoot != null)
            {
                shoot.ammoText = canvasT.Find("AmmoText")?.GetComponent<Text>();
            }
        }

        UpdateHealthBar();

        if (deathPanel != null) deathPanel.SetActive(false);
        if (respawnButton != null)
        {
            respawnButton.onClick.AddListener(ReturnToMenu);
        }
    }

    void Update()
    {
        if (!StartMenu.IsGameStarted || isDead) return;

        HandleFootsteps();

        // Footsteps run before this check and stop themselves while an overlay is open.
        if (IsUIOverlayOpen) return; // 面板打开时冻结移动/视角

        HandleLook();
        HandleMovement();
    }

    void LateUpdate()
    {
        // 已在 Update 中处理摄像机朝向，保留空方法保持脚本引用不变。
    }

    public void TakeDamage(float damage)
    {
        if (isDead) return;
        // Health may drop below zero here; Die sets it back to 0.
        health -= damage;
        UpdateHealthBar();
        if (health <= 0f) Die();
    }

    public void UpdateHealthBar()
    {
        if (healthBarFill != null)
            healthBarFill.fillAmount = Mathf.Clamp01(health / maxHealth);
        if (healthText != null)
            healthText.text = Mathf.CeilToInt(health) + " / " + Mathf.CeilToInt(maxHealth);
    }

    void Die()
    {
        isDead = true;
        health = 0f;
        UpdateHealthBar();
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        if (mobileControls != null) mobileControls.SetActive(false);
        if (deathPanel != null) deathPanel.SetActive(true);
        // 重置按钮监听，防多次累加/悬空引用
        if (respawnButton != null)
        {
            respawnButton.onClick.RemoveAllListeners();
            respawnButton.onClick.AddListener(ReturnToMenu);
        }
    }

    void ReturnToMenu()
    {
        // Restores health, the panel and the controls before reloading SampleScene.
        isDead = false;
        health = maxHealth;
        UpdateHealthBar();
        if (deathPanel != null) deathPanel.SetActive(false);
        if (mobileControls != null) mobileControls.SetActive(true);
        SceneManager.LoadScene("SampleScene");
    }

    void HandleLook()
    {
        float mouseX = 0f;
        float mouseY = 0f;

        if (PlatformUIManager.IsMobile)
        {
            mouseX = MobileInput.lookDelta.x * touchSensitivity;
            mouseY = MobileInput.lookDelta.y * touchSensitivity;
        }
        else
        {
            mouseX = Input.GetAxis("Mouse X") * mouseSensitivity;
            mouseY = Input.GetAxis("Mouse Y") * mouseSensitivity;
        }

        // Recoil from the child Shooting component is added on top of the input, using y for pitch
        // and x for yaw.
        Shooting shooting = GetComponentInChildren<Shooting>();
        Vector2 recoil = Vector2.zero;
        if (shooting != null)
            recoil = shooting.GetRecoilOffset();

        // Subtracting makes a positive mouse or drag Y tilt the camera up, since a positive X
        // Euler angle pitches down.
        xRotation -= (mouseY + recoil.y);
        // Pitch is limited to straight up or straight down; yaw on the body below has no limit.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        playerCamera.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        transform.Rotate(Vector3.up * (mouseX + recoil.x));
    }

    void HandleMovement()
    {
        float x = 0f;
        float z = 0f;

        if (PlatformUIManager.IsMobile)
        {
            x = MobileInput.moveAxis.x;
            z = MobileInput.moveAxis.y;
        }
        else
        {
            x = Input.GetAxis("Horizontal");
            z = Input.GetAxis("Vertical");
        }

        // Sprinting needs both the sprint input and forward movement; strafing or backing up uses
        // moveSpeed.
        bool isSprinting = MobileInput.sprintHeld && z > 0f;
        float speed = isSprinting ? sprintSpeed : moveSpeed;
        // Airborne speed depends on how the last jump began. A sprint jump keeps 70 percent (9
        // becomes 6.3); any other jump keeps 30 percent (5 becomes 1.5). Walking off a ledge
        // reuses the value from the last jump.
        if (!controller.isGrounded) speed *= wasSprinting ? 0.7f : 0.3f;

        Vector3 move = transform.right * x + transform.forward * z;
        controller.Move(move * speed * Time.deltaTime);
        // Gravity builds up in velocity and is applied in a second Move call.
        velocity.y += gravity * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);
        // A small downward speed keeps the controller pressed to the ground instead of letting
        // fall speed keep growing while standing.
        if (controller.isGrounded && velocity.y < 0) velocity.y = -2f;

        // Space is checked here as well as through MobileInput.jumpDown.
        bool jumpPressed = MobileInput.jumpDown || Input.GetKeyDown(KeyCode.Space);
        if (controller.isGrounded && jumpPressed)
        {
            wasSprinting = isSprinting;
            // Launch speed comes from v = sqrt(2gh): a height of 2 with gravity of -20 gives
            // sqrt(80), about 8.94.
            velocity.y = Mathf.Sqrt(jumpHeight * -2f * gravity);
        }
    }

    // -------------------------------------------------------
    //  脚步声
    // -------------------------------------------------------
    [Header("Footstep Audio")]
    public AudioSource walkAudio;
    public AudioSource runAudio;

    void HandleFootsteps()
    {
        // Update has already returned when the game has not started or the player is dead, so in
        // practice this guard stops the audio while an overlay is open.
        if (IsUIOverlayOpen || !StartMenu.IsGameStarted || isDead)
        {
            if (walkAudio != null && walkAudio.isPlaying) walkAudio.Stop();
            if (runAudio != null && runAudio.isPlaying) runAudio.Stop();
            return;
        }

        float x = 0f;
        float z = 0f;
        if (PlatformUIManager.IsMobile)
        {
            x = MobileInput.moveAxis.x;
            z = MobileInput.moveAxis.y;
        }
        else
        {
            x = Input.GetAxis("Horizontal");
            z = Input.GetAxis("Vertical");
        }

        bool isSprinting = MobileInput.sprintHeld && z > 0f;

        // Footsteps need input above a 0.1 dead zone on either axis and contact with the ground.
        // Only one of the walk and run sounds plays at a time.
        if ((Mathf.Abs(x) > 0.1f || Mathf.Abs(z) > 0.1f) && controller.isGrounded)
        {
            if (isSprinting)
            {
                if (walkAudio != null && walkAudio.isPlaying) walkAudio.Stop();
                if (runAudio != null && !runAudio.isPlaying) runAudio.Play();
            }
            else
            {
                if (runAudio != null && runAudio.isPlaying) runAudio.Stop();
                if (walkAudio != null && !walkAudio.isPlaying) walkAudio.Play();
            }
        }
        else
        {
            if (walkAudio != null && walkAudio.isPlaying) walkAudio.Stop();
            if (runAudio != null && runAudio.isPlaying) runAudio.Stop();
        }
    }
}
