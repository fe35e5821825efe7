/*
 * Each frame, turns itemToRotate toward the closest enemy reported by the TrackEnemy on this
 * object, at most turnSpeed degrees per second, keeping the applied angle in currAngle and
 * flagging when a step reaches the target.
 */
using UnityEngine;

public class TurnTower : MonoBehaviour
{

    public float turnSpeed;
    public float currAngle;
    public GameObject itemToRotate;
    private bool isAimingCorrectly;

    private void Start() {
        isAimingCorrectly = false;
    }

    public bool getIsAimingCorrectly() {
        return isAimingCorrectly;
    }

    void Update()
    {
        GameObject enemy = gameObject.GetComponent<TrackEnemy>().getClosestEnemy();

        if (enemy != null) {
            Vector3 relPos = enemy.transform.position - transform.position;
            float angle = Mathf.Atan2(relPos.y, relPos.x) * Mathf.Rad2Deg;

            // Fix turn snapping issue by normalizing target and current angle
            float val = Mathf.Abs(angle - currAngle);
			// Shifting currAngle by 360 makes the turn take the short way: target 170 and current
			// -170 differ by 340, so current becomes 190 and the gap is 20.
			if (val > 180.0f) {
				if (angle > currAngle) {
					currAngle += 360;
				} else {
					currAngle -= 360;
				}
                val = Mathf.Abs(angle - currAngle);
			}

            if (Mathf.Abs(angle - currAngle) > turnSpeed * Time.deltaTime) {
                if ((angle - currAngle) > 0) {
                    angle = currAngle + turnSpeed * Time.deltaTime;
                } else {
                    angle = currAngle - turnSpeed * Time.deltaTime;
                }
                this.isAimingCorrectly = false;
            } else {
                this.isAimingCorrectly = true; 
            }

            
            // The -90 means an enemy straight above (90 degrees) gives no rotation.
            itemToRotate.transform.rotation = Quaternion.AngleAxis(angle - 90, Vector3.forward);

            currAngle = angle;            
        }
    }
}
