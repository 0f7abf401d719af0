/*
 * Sets the playback speed of the named animation clip once at start.
 */
using UnityEngine;

public class AnimationTime : MonoBehaviour
{
    public string name;
    public float speedy = 0.1f;

    private void Start()
    {
        base.animation[name].speed = speedy;
    }
}
