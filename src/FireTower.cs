/*
 * Turret logic run every frame. While TrackEnemy reports a closest enemy and TurnTower says the
 * aim is correct, it damages that enemy per second and swaps two flame objects every
 * delayBeforeChange seconds. It can also fire cosmetic bullets from the shared BulletPool at where
 * the enemy will be after bulletTravelTime. Starting fire calls playFireSound on the shared
 * SoundController, and stopping calls reduceFirers.
 */
using UnityEngine;

public class FireTower : MonoBehaviour
{

    public GameObject fire1;
    public GameObject fire2;

    public float delayBeforeChange;
    public bool displayBullets;
    public float initialBulletCooldown;
    public float bulletTravelTime;
    public float damage;

	private float animationCooldown;
    private bool isFiring;
    private SoundController soundController;
    private BulletPool bulletPool;
    private float bulletCooldown;

    // Use this for initialization
    void Start()
    {
        fire1.SetActive(false);
        fire2.SetActive(false);
        animationCooldown = delayBeforeChange;
        soundController = SoundController.theInstance;
        bulletPool = BulletPool.theInstance;
        // With no pool present, bullets are switched off for good, so later frames never touch a
        // null pool.
        if (bulletPool == null)
        {
            displayBullets = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        GameObject closestEnemy = gameObject.GetComponent<TrackEnemy>().getClosestEnemy();
        if (closestEnemy != null && gameObject.GetComponent<TurnTower>().getIsAimingCorrectly())
        {
            if (!isFiring)
			{
				fire1.SetActive(true);
				animationCooldown = delayBeforeChange;
				isFiring = true;
				if (soundController != null)
                {
                    soundController.playFireSound();
                }
			}
			animationCooldown -= Time.deltaTime;
            if (animationCooldown <= 0) {
                // Adding instead of assigning keeps the toggle period steady when a frame
                // overshoots.
                animationCooldown += delayBeforeChange;
                // fire1 takes fire2's state and fire2 takes the opposite, so exactly one flame
                // shows after each swap. For example, fire1 on and fire2 off becomes fire1 off and
                // fire2 on.
                fire1.SetActive(fire2.activeSelf);
                fire2.SetActive(!fire1.activeSelf);
            }
			// Scaling by deltaTime makes damage a per-second rate that does not depend on frame
			// rate.
			closestEnemy.GetComponent<Enemy>().takeDamage(damage * Time.deltaTime);

            // After each bullet the cooldown starts again from initialBulletCooldown.
            if (displayBullets && bulletCooldown <= 0)
            {
                bulletPool.generateBullet(this.transform.position, 
                                          closestEnemy.GetComponent<Enemy>().getPosition(bulletTravelTime));
                bulletCooldown = initialBulletCooldown;
            }
        }
        else if (isFiring)
        {
            isFiring = false;
            if (soundController != null)
            {
                soundController.reduceFirers();
            }
            fire1.SetActive(false);
            fire2.SetActive(false);
        }
        if (displayBullets)
        {
            // The cooldown keeps falling while idle and starts at 0, so the first bullet at a new
            // target can fire at once.
            bulletCooldown -= Time.deltaTime;
        }
    }

    // A turret destroyed while firing, as on a scene load, stops counting as a shooter.
    void OnDestroy()
    {
        if (isFiring && soundController != null)
        {
            soundController.reduceFirers();
        }
    }
}
