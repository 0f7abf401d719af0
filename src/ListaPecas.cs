/*
 * Wraps a public GameObject array so callers index the component directly.
 */
using UnityEngine;

public class ListaPecas : MonoBehaviour
{
	public GameObject[] pecas;
  	public GameObject this[int i]
	{
	  get { return pecas[i]; }
	  set { pecas[i] = value; }
	}

}
