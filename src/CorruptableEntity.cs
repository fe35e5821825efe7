/*
 * Entity whose health drops by one whenever one of its area cells becomes more corrupted than it
 * was at Start. While health remains, each hit resets that cell's CORRUPTED value to the baseline,
 * so the same corruption is not counted twice. When health reaches zero, the text is cleared,
 * destroy notifications run and, if destroyOnDeath is set, the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class CorruptableEntity : MonoBehaviour
{
    public int health;
    public Vector3Int[] area;
    public bool destroyOnDeath;
    public GridInformation gridInformation;
    public GameObject textObject;
    public delegate void destroyNotification(GameObject who);
    public List<destroyNotification> callbacks;

    /// <summary>
    /// Baseline CORRUPTED value for each area cell, read in Start. Indexes match area, so area must
    /// keep its length after Start.
    /// </summary>
    private int[] originalCorruptionScore;

    void Awake()
    {
        callbacks = new List<destroyNotification>();
    }

    void Start()
    {
        originalCorruptionScore = new int[area.Length];
        for (int i = 0; i < area.Length; i++)
        {
            originalCorruptionScore[i] = gridInformation.GetPositionProperty(area[i], BackgroundTile.CORRUPTED, 0);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (health > 0)
        {
            // The loop stops as soon as health reaches 0, so a frame can cost several points but
            // never goes below zero. For example, with health 2 and three newly corrupted cells,
            // the first two cells each take a point and the third is left untouched.
            for (int i = 0; i < area.Length && health > 0; i++)
            {
                if (gridInformation.GetPositionProperty(area[i], BackgroundTile.CORRUPTED, 0) > originalCorruptionScore[i])
                {
                    health--;
					// On the killing hit the cell keeps its raised corruption.
					if (health > 0)
						gridInformation.SetPositionProperty(area[i], BackgroundTile.CORRUPTED, 
                                                            originalCorruptionScore[i]);
                    updateHealth();
                }
            }
        }
    }

    private void updateHealth()
    {
        if (textObject != null)
        {
            if (health <= 0)
            {
                textObject.GetComponent<TextMesh>().text = string.Empty;
            } else 
            {
                textObject.GetComponent<TextMesh>().text = health + " ❤";
            }
        }
        // Update runs only while health is above 0, so these notifications fire once. They run
        // before Destroy, whose removal takes effect later in the frame.
        if (health <= 0)
		{
			for (int i = 0; i < callbacks.Count; i++)
			{
				callbacks[i](this.gameObject);
			}
			if (destroyOnDeath)
			{
                Debug.Log("Destroying...");
				Destroy(this.gameObject);
			}
        }
    }

    public void addDestroyNotification(destroyNotification dn)
    {
        callbacks.Add(dn);
    }

}
