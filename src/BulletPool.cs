/*
 * Pool of cosmetic bullets, shared through the static theInstance set in Awake. generateBullet
 * reuses a parked bullet or instantiates one kept across scene loads, aims it at the target and
 * registers onBulletDestroy with its MoveAndDestroy component. onBulletDestroy deactivates a
 * returned bullet and queues it for reuse.
 */
using System.Collections.Generic;
using UnityEngine;

public class BulletPool : MonoBehaviour
{

	public GameObject bulletPrefab;

	public static BulletPool theInstance;

	public List<GameObject> genreatedBullets;

	private void Awake()
	{
		theInstance = this;
		genreatedBullets = new List<GameObject>();
	}

	public void generateBullet(Vector3 start, Vector3 end)
    {
		GameObject bullet;
		if (genreatedBullets.Count > 0) {
			bullet = genreatedBullets[0];
            bullet.transform.position = start;
            // The oldest parked bullet is taken first, and reset clears its previous flight before
            // the new destination is set.
            genreatedBullets.RemoveAt(0);
            bullet.SetActive(true);
            bullet.GetComponent<MoveAndDestroy>().reset();
		} else {
            bullet = Instantiate(bulletPrefab, start, Quaternion.identity);
            DontDestroyOnLoad(bullet);
		}
        bullet.GetComponent<MoveAndDestroy>().setDestination(end);
        bullet.GetComponent<MoveAndDestroy>().setCallback(new MoveAndDestroy.destroyCallback(onBulletDestroy));
        Vector3 dir = end - start;
        // Atan2 gives the angle from the +x axis. Subtracting 90 degrees turns the sprite so its
        // up axis points along dir; for example, a target straight above gives 90, so rotation 0.
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        bullet.transform.rotation = Quaternion.AngleAxis(angle - 90, Vector3.forward);
	}

	public void onBulletDestroy(GameObject o)
    {
        genreatedBullets.Add(o);
        o.SetActive(false);
    }
}
