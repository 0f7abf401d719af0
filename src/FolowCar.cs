using UnityEngine;

/// <summary>
/// Race camera. Each cameran mode is an offset in the car's own frame: 0 chase, 1 far chase,
/// 2 bonnet, 3 and 4 the podium view from in front of the car. Chase views pull back with speed.
/// </summary>
public class FolowCar : MonoBehaviour {
	
	public GameObject target;
	public Transform targetfront;
	public acelera targetacel;
	public int cameran = 0;
	
	public Vector3[] posicoes = {
		new Vector3(0f, 3f, -8f),
		new Vector3(0f, 6f, -16f),
		new Vector3(0f, 1.5f, 1f),
		new Vector3(0f, 2f, 10f),
		new Vector3(0f, 2f, 10f)
	};
	
	public float recuoPorVelocidade = 0.05f;
	public float recuoMaximo = 4f;
	
	void LateUpdate () {
		
		if(target == null)
			return;
		
		Transform carro = target.transform;
		Vector3 offset = posicoes[Mathf.Clamp(cameran, 0, posicoes.Length - 1)];
		
		if(cameran < 2 && targetacel != null)
			offset.z -= Mathf.Min(targetacel.velocidade * recuoPorVelocidade, recuoMaximo);
		
		transform.position = carro.TransformPoint(offset);
		
		if(cameran == 2)
			transform.rotation = carro.rotation;
		else if(cameran < 2 && targetfront != null)
			transform.LookAt(targetfront.position);
		else
			transform.LookAt(carro.position);
	}
}
