/*
 * Counts elapsed frame time and destroys its own game object once the total exceeds temp seconds.
 */
using UnityEngine;

public class DieAfter : MonoBehaviour
{
    float count = 0f;
    public float temp = 1f;

    void Update()
    {
        count += Time.deltaTime;
        if (count > temp)
        {
            Destroy(gameObject);
        }
    }
}
