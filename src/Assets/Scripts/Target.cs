/*
 * Gives an object health, a floating health number and simple melee behaviour against the object
 * named Player. Update chases the player on the horizontal plane while they are inside detectRange
 * but outside attackRange. Inside attackRange it strikes on a cooldown. TakeDamage lowers health
 * and refreshes the number; at zero it reports the kill to GameManager and destroys the object.
 */
using UnityEngine;

public class Target : MonoBehaviour
{
    public float health;
    public float maxHealth = 100f;
    public float detectRange = 15f;
    public float attackRange = 2f;
    public float moveSpeed = 3f;
    public float attackDamage = 5f;
    public float attackInterval = 1f;

    private TextMesh healthText;
    private Transform player;
    private float lastAttackTime;
    private CharacterController controller;

    void Start()
    {
        health = maxHealth;
        GameObject playerObj = GameObject.Find("Player");
        if (playerObj != null)
        {
            player = playerObj.transform;
        }
        controller = GetComponent<CharacterController>();
        // When missing, a CharacterController is added, 2 tall with its center raised 1, so the
        // capsule runs from the pivot upward.
        if (controller == null)
        {
            controller = gameObject.AddComponent<CharacterController>();
            controller.radius = 0.5f;
            controller.height = 2f;
            controller.center = new Vector3(0, 1f, 0);
        }
        CreateHealthText();
    }

    void CreateHealthText()
    {
        GameObject textObj = new GameObject("HealthText");
        textObj.transform.SetParent(transform, false);
        Vector3 parentScale = transform.lossyScale;
        // Dividing by the parent's world scale cancels it, so the text sits about 0.8 world units
        // up at 0.2 world scale; with a parent scaled 2 on y, the local offset is 0.4.
        textObj.transform.localPosition = new Vector3(0, 0.8f / parentScale.y, 0);
        textObj.transform.localScale = new Vector3(
            0.2f / parentScale.x,
            0.2f / parentScale.y,
            0.2f / parentScale.z
        );
        healthText = textObj.AddComponent<TextMesh>();
        healthText.text = Mathf.CeilToInt(health).ToString();
        healthText.fontSize = 100;
        healthText.anchor = TextAnchor.MiddleCenter;
        healthText.color = Color.white;
        MeshRenderer meshRenderer = textObj.GetComponent<MeshRenderer>();
        meshRenderer.sortingOrder = 100;
    }

    void LateUpdate()
    {
        if (healthText != null && Camera.main != null)
        {
            // Pointing the text's forward away from the camera keeps the TextMesh readable from
            // any angle.
            healthText.transform.rotation = Quaternion.LookRotation(healthText.transform.position - Camera.main.transform.position);
        }
    }

    void Update()
    {
        if (!StartMenu.IsGameStarted) return;
        if (player == null) return;

        float distance = Vector3.Distance(transform.position, player.position);

        if (distance <= detectRange && distance > attackRange)
        {
            Vector3 direction = (player.position - transform.position).normalized;
            // Height is dropped after normalizing, so when the player is above or below, the
            // horizontal step is shorter than moveSpeed allows.
            direction.y = 0;
            if (controller != null)
            {
                Vector3 motion = direction * moveSpeed * Time.deltaTime;
                CollisionFlags flags = controller.Move(motion);
                // Gravity is a fixed step of Physics.gravity per second with no fall speed built
                // up, and it applies only while chasing and not grounded.
                if ((flags & CollisionFlags.CollidedBelow) == 0)
                {
                    controller.Move(Physics.gravity * Time.deltaTime);
                }
            }
            else
            {
                transform.position += direction * moveSpeed * Time.deltaTime;
            }
        }
        else if (distance <= attackRange && Time.time - lastAttackTime >= attackInterval)
        {
            // lastAttackTime starts at 0, so once attackInterval seconds of game time have passed,
            // the first strike comes as soon as the player is in range.
            lastAttackTime = Time.time;
            PlayerController playerController = player.GetComponent<PlayerController>();
            if (playerController != null)
            {
                playerController.TakeDamage(attackDamage);
            }
        }
    }

    public void TakeDamage(float damage)
    {
        health -= damage;
        if (health <= 0)
        {
            Die();
            return;
        }
        if (healthText != null)
        {
            healthText.text = Mathf.CeilToInt(health).ToString();
        }
    }

    void Die()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.EnemyKilled();
        }
        Destroy(gameObject);
    }
}
