/*
 * Holds an array of comment strings set on the component.
 */
using UnityEngine;

public class Comentario : MonoBehaviour
{
    public string[] Coments;

    private void Start()
    {
        foreach (string str in Coments)
        {
        }
    }
}
