/*
 * Plays spark particles on the left or right side while this body scrapes a collider that uses
 * wallMaterial. Entering a collision marks a side from where the first contact lies in local
 * space. Each stay on a wall then plays or stops the sparks by strength, and exiting a wall stops
 * both sides and clears the marks.
 */
using UnityEngine;

public class SparkManager : MonoBehaviour {

    public ParticleSystem leftSparkles;
    public ParticleSystem rightSparkles;

    /// <summary>
    /// Set only on collision entry and cleared only on exit from a wall. PlaySparkles starts only
    /// the sides marked true.
    /// </summary>
    private bool leftSparklesOn;
    private bool rightSparklesOn;

    public PhysicMaterial wallMaterial;

    void Start () {
        
        StopSparkles();
    }

    void PlaySparkles()
    {
        if (rightSparklesOn)
        {
            rightSparkles.Play();
        }

        if (leftSparklesOn)
        {
            leftSparkles.Play();
        }
    }

    void StopSparkles()
    {
        rightSparkles.Stop();
        leftSparkles.Stop();
    }

    void OnCollisionEnter(Collision collInfo)
    {
        Vector3 point = transform.InverseTransformPoint(collInfo.contacts[0].point);

        // A local x above 0.5 counts as the right side and one at or below -0.5 as the left.
        // Contacts between these values mark neither side.
        if (point.x > 0.5f)
        {
            rightSparklesOn = true;
        } else if (collInfo.contacts.Length > 0 && collInfo.collider.sharedMaterial == wallMaterial && point.x <= -0.5f)
        {
            leftSparklesOn = true;
        }
    }

    void OnCollisionExit(Collision collInfo)
    {
        if (collInfo.collider != null && collInfo.collider.sharedMaterial == wallMaterial)
        {
            StopSparkles();
            
            rightSparklesOn = false;
            leftSparklesOn = false;
        }
    }

    void OnCollisionStay(Collision collInfo)
    {
        if (collInfo.collider != null && collInfo.collider.sharedMaterial == wallMaterial)
        {
            UpdateSparkles(collInfo, 10f);
        }
    }

    float UpdateSparkles(Collision collInfo, float factor)
    {
        float sideFactor = 0;

        if (collInfo.contacts.Length > 0)
        {
            // This is 1 minus the absolute cosine between the contact normal and the direction of
            // motion: near 1 when sliding along the wall, near 0 for a head-on hit.
            sideFactor = 1 - Mathf.Abs(Vector3.Dot(collInfo.contacts[0].normal, collInfo.relativeVelocity.normalized));
        }

        // For example, a relative speed of 8 with a sideFactor of 0.5 gives 8/10*0.5 = 0.4, which
        // is above 0.3, so the marked sides play.
        float sparkle = Mathf.Clamp01(collInfo.relativeVelocity.magnitude / factor * sideFactor);

        if (sparkle > 0.3f)
        {
            PlaySparkles();
        } else 
        {
            StopSparkles();
        }

        return sparkle;
    }
}
