/*
 * Groups the title, username, comment text and star-rating slider of one comment entry.
 */
using UnityEngine;

public class CommentPrefab : MonoBehaviour
{
    public SpriteText title;
    public SpriteText username;
    public SpriteText comment;
    public UISlider estrelas;

    private void Start()
    {
    }

    private void Update()
    {
    }
}
