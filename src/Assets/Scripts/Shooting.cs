/*
 * Turns held fire input into hitscan shots with a minimum gap, counts down a magazine with a timed
 * reload, and builds up recoil that a caller collects through GetRecoilOffset. Update does nothing
 * until the game has started and while an overlay is open, then handles reload, then firing. Each
 * shot raycasts from the camera, damages any Target it hits and leaves a quad decal that a
 * once-per-second sweep expires.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Shooting : MonoBehaviour
{
    public Camera playerCamera;
    public float range = 100f;
    public float damage = 10f;
    public float fireInterval = 0.1f;
    public AudioSource shotSound;
    public Material bulletHoleMaterial;
    public float bulletHoleLifetime = 20f;
    public float bulletHoleSize = 0.2f;

    public float recoilVertical = 1.2f;
    public float recoilHorizontal = 0.3f;
    public float recoilRecovery = 5f;

    [Header("Ammo")]
    public int magazineSize = 30;
    public int currentAmmo;
    public float reloadTime = 2f;
    public Text ammoText;

    /// <summary>
    /// Parallel lists: bulletHoleTimes[i] is the spawn time of bulletHoles[i], so every add and
    /// remove must touch both at the same index.
    /// </summary>
    private List<GameObject> bulletHoles = new List<GameObject>();
    private List<float> bulletHoleTimes = new List<float>();

    private float lastFireTime;
    private Vector2 recoilOffset;
    private float lastCleanupTime;
    private bool isReloading;
    private float reloadEndTime;

    void Start()
    {
        if (playerCamera == null)
            playerCamera = GetComponent<Camera>();
        currentAmmo = magazineSize;
        UpdateAmmoText();
    }

    /// <summary>
    /// Hands out the recoil built up so far and zeroes it, so each kick is delivered once.
    /// </summary>
    public Vector2 GetRecoilOffset()
    {
        Vector2 offset = recoilOffset;
        recoilOffset = Vector2.zero;
        return offset;
    }

    void Update()
    {
        if (!StartMenu.IsGameStarted) return;

        if (PlayerController.IsUIOverlayOpen) return;

        if (MobileInput.reloadDown && !isReloading && currentAmmo < magazineSize)
        {
            StartReload();
        }

        // Reload ends by checking the clock each frame, and the magazine is refilled in one step.
        if (isReloading && Time.time >= reloadEndTime)
        {
            isReloading = false;
            currentAmmo = magazineSize;
            UpdateAmmoText();
        }

        // While reloading, firing, recoil recovery and decal cleanup are all skipped for the
        // frame.
        if (isReloading) return;

        // Fire rate is checked once per frame: with fireInterval 0.1 at 30 fps (frames about 0.033
        // s apart), a shot lands every fourth frame, about 0.133 s apart.
        if (MobileInput.fireHeld && currentAmmo > 0 && Time.time - lastFireTime >= fireInterval)
        {
            lastFireTime = Time.time;
            currentAmmo--;
            Shoot();
            UpdateAmmoText();
            if (shotSound != null)
                shotSound.PlayOneShot(shotSound.clip);
            recoilOffset.y += recoilVertical;
            recoilOffset.x += Random.Range(-recoilHorizontal, recoilHorizontal);
        }
        // Eases leftover recoil toward zero; with recoilRecovery 5 and a 0.02 s frame the offset
        // loses 10% that frame.
        recoilOffset = Vector2.Lerp(recoilOffset, Vector2.zero, recoilRecovery * Time.deltaTime);

        CleanupBulletHoles();
    }

    void StartReload()
    {
        isReloading = true;
        reloadEndTime = Time.time + reloadTime;
        UpdateAmmoText();
    }

    void UpdateAmmoText()
    {
        if (ammoText != null)
        {
            if (isReloading)
                ammoText.text = "换弹中...";
            else
                ammoText.text = currentAmmo + " / " + magazineSize;
        }
    }

    void Shoot()
    {
        RaycastHit hit;
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, range))
        {
            Target target = hit.collider.GetComponent<Target>();
            if (target != null)
            {
                target.TakeDamage(damage);
            }

            CreateBulletHole(hit);
        }
    }

    void CreateBulletHole(RaycastHit hit)
    {
        if (bulletHoleMaterial == null) return;

        GameObject holeObj = GameObject.CreatePrimitive(PrimitiveType.Quad);
        holeObj.name = "BulletHole";
        // Lifting the quad 0.01 along the normal keeps it from z-fighting with the surface.
        holeObj.transform.position = hit.point + hit.normal * 0.01f;
        // A Unity quad shows its front toward -Z, so pointing forward into the surface makes the
        // visible side face out.
        holeObj.transform.rotation = Quaternion.LookRotation(-hit.normal);
        holeObj.transform.localScale = Vector3.one * bulletHoleSize;
        // Keeping world position while parenting lets the decal move with the hit object and die
        // with it, and cleanup then sees it as null.
        holeObj.transform.SetParent(hit.collider.transform, true);

        // Removing the collider lets later raycasts pass through decals.
        Collider col = holeObj.GetComponent<Collider>();
        if (col != null) Destroy(col);

        MeshRenderer mr = holeObj.GetComponent<MeshRenderer>();
        mr.sharedMaterial = bulletHoleMaterial;

        bulletHoles.Add(holeObj);
        bulletHoleTimes.Add(Time.time);
    }

    void CleanupBulletHoles()
    {
        // The sweep runs at most once a second, so a decal can outlive bulletHoleLifetime by up to
        // about a second.
        if (Time.time - lastCleanupTime < 1f) return;
        lastCleanupTime = Time.time;

        // Walking backward keeps indices valid while RemoveAt shifts the later entries.
        for (int i = bulletHoles.Count - 1; i >= 0; i--)
        {
            if (bulletHoles[i] == null)
            {
                bulletHoles.RemoveAt(i);
                bulletHoleTimes.RemoveAt(i);
                continue;
            }
            if (Time.time - bulletHoleTimes[i] >= bulletHoleLifetime)
            {
                Destroy(bulletHoles[i]);
                bulletHoles.RemoveAt(i);
                bulletHoleTimes.RemoveAt(i);
            }
        }
    }
}
