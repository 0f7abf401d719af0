using UnityEngine;

/// <summary>
/// Drives one car along its waypoint line once StartEngine arrives. The player's car runs on the
/// Vertical axis and drifts across the line on the Horizontal axis; the others run at the
/// opponent acceleration. Reaching the first waypoint (Waypoint) crosses the start line.
/// </summary>
public class acelera : MonoBehaviour {
	
	public bool active = false;
	public bool finished = false;
	public bool player = false;
	public bool onlinemode = false;
	public bool mostrarSombra = true;
	
	public int carenagem;
	public int slotNumber;
	public int pneuR;
	
	public GameObject Waypoint;
	
	public float distancia;
	public int Wayspassed = 0;
	public int Wayspassedlap = 0;
	public int voltas = 0;
	public bool Lapcomplete = false;
	
	// Units per second at full throttle. Opponents run at CalculaAceleracaoIA()/1000 of it.
	public float velocidadeMaxima = 60f;
	public float velocidade;
	public float larguraPista = 3f;
	public float velocidadeLateral = 4f;
	
	private GameObject alvo;
	private Vector3 anterior;
	private float desvio;
	private float aceleracaoIA = 1000f;
	
	void Awake () {
		pneuR = MainScript.Equipamentos[(int)MainScript.Partes.Roda];
	}
	
	public void StartEngine () {
		if(active)
			return;
		
		if(!player)
			aceleracaoIA = MainScript.CalculaAceleracaoIA();
		
		alvo = Waypoint;
		anterior = transform.position;
		active = true;
	}
	
	void Update () {
		
		if(!active || onlinemode || alvo == null)
			return;
		
		if(player)
		{
			velocidade = velocidadeMaxima * Mathf.Clamp01(Input.GetAxis("Vertical"));
			desvio = Mathf.Clamp(desvio + Input.GetAxis("Horizontal") * velocidadeLateral * Time.deltaTime, -larguraPista, larguraPista);
		}
		else
		{
			velocidade = velocidadeMaxima * aceleracaoIA / 1000f;
		}
		
		Vector3 lado = Vector3.Cross(Vector3.up, alvo.transform.position - anterior).normalized;
		Vector3 destino = alvo.transform.position + lado * desvio;
		Vector3 caminho = destino - transform.position;
		float passo = velocidade * Time.deltaTime;
		
		if(caminho.magnitude > 0.0001f)
			transform.rotation = Quaternion.LookRotation(caminho);
		
		// At most one waypoint is passed per frame.
		if(caminho.magnitude <= passo)
		{
			transform.position = destino;
			PassaWaypoint();
		}
		else
		{
			transform.position = transform.position + caminho.normalized * passo;
		}
		
		if(alvo != null)
			distancia = Vector3.Distance(transform.position, alvo.transform.position);
	}
	
	private void PassaWaypoint () {
		
		Wayspassed++;
		
		if(alvo == Waypoint)
		{
			voltas++;
			Wayspassedlap = 0;
			Lapcomplete = true;
		}
		else
		{
			Wayspassedlap++;
		}
		
		anterior = alvo.transform.position;
		
		nextWay proximo = (nextWay)alvo.GetComponent("nextWay");
		alvo = proximo != null ? proximo.Proximo : null;
	}
}
