/*
 * Scrolls two background objects left by a fixed step every physics tick and moves each back to x
 * 4290 once it drops below x 3680, so the pair loops as an endless backdrop.
 */
using UnityEngine;

public class AnimFundo : MonoBehaviour
{
    public GameObject fundo1;
    public GameObject fundo2;
    private float posicaoInicial;
    public float velocidade;

    private void Start()
    {
        this.posicaoInicial = 4290f;
    }

    private void FixedUpdate()
    {
        this.UpdatePosition(this.fundo1);
        this.UpdatePosition(this.fundo2);
    }

    private void UpdatePosition(GameObject obj)
    {
        if (obj.transform.position.x < 3680f)
        {
            obj.transform.position = new Vector3(this.posicaoInicial, obj.transform.position.y, obj.transform.position.z);
        }
        else
        {
            // velocidade is a distance per fixed tick, not per second, so the scroll speed follows
            // the physics rate.
            obj.transform.position = new Vector3(obj.transform.position.x - this.velocidade, obj.transform.position.y, obj.transform.position.z);
        }
    }
}
