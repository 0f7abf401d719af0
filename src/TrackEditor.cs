using System;
using UnityEngine;

public class TrackEditor : MonoBehaviour
{
    // controle de eventos do "teclado" e "mouse"
    public Transform mainCam;

    /**************************************CONTROLE DE PROCESSO DE GERA/FECHA/GRAVA/detECTA PISTA******************************************
    *****************************************************************************************************************************/
    //sistema em geral
    public bool GeraPista;   // ativa a geração de uma pista
    public bool entraDel;    // solved:ajustar tracemarks
    public bool MataPista;   // desativa(mata) o modelo selecionado da pista
    public bool GravaPista;  // salva a pista concluida para o jogador
    public bool CarregaPista;// carrega a pista ultima caso tenha alguma pista gravada / modificada
    public bool varrerTodoArray;
    public bool abrindoPista;
    public bool modificandoPeca;
    public bool entraLabelPeca;
    public bool deletando;

	public GameObject Paidetodos; //local para onde os referencials de ultima peca irao
	public GameObject Farol_Spotlight; //descrição das variaveis na seção "GGGGGGGGGGengine GI"
	public GameObject Farol_esq;
	public GameObject Farol_dir;
	public GameObject Farol_freio_esq;
	public GameObject Farol_freio_dir;
    public GameObject Marcador0;
    public GameObject Marcador1;
    public GameObject Marcador2;
    public GameObject SetaDireitaFim;
    public GameObject SetaEsquerdaFim;
    public GameObject SetaDireita;
    public GameObject SetaEsquerda;
	public GameObject OrganizadorPecas;
    public GameObject SetaDirectPista;
    public GameObject SetaLastPiece;
	public GameObject LastPieceObject;
	public GameObject LastPieceTampa;
	public GameObject mainTampa;
	public GameObject deleteTampa;
	public GameObject buttonsTampa;
	public GameObject pecasTampa;
	public GameObject Pos1;
	public GameObject Pos2;
	public GameObject OrganizarBotoes;
	public GameObject DeadPiece; //peça que e selecionada afim de ser deletada serve como referencia
	public GameObject wayprimeiro1;
	public GameObject wayultimo1;
	public GameObject wayprimeiro2;
	public GameObject wayultimo2;
	public GameObject wayprimeiro3;
	public GameObject wayultimo3;
	public GameObject wayprimeiro4;
	public GameObject wayultimo4;
	          GameObject wayatual1;
	          GameObject wayatual2;
	          GameObject wayatual3;
	          GameObject wayatual4;

	public GameObject PanelTest; // se nao nao mudar, mudar agora, vai dar para ver como tudo funciona (n
    //guarda informação dos modelos de pista (modelo/index da pista) solved: virar private mesmo
    public int[] pistavec;
    //guarda referencia dos modelo de pista que serão instanciados. config delete by index solved:mudar de local (level editor)
    public GameObject[] pecas;
	public GameObject[] pecascolocadas; //guarda referencia das pecas instanciadas solved: mudar de local (level editor)
    public int guardaIndexRevisao;
    public int guardaIdPeca;
    public int guardaUltimoIndexPeca;
    public int pecaEscolhida;
    public int pecaOver;
    public int activePeca;
    public int indexAnterior;
    public int W1P = 0;
    public int W2P = 1;
    public int W3P = 2;
    public int W4P = 3;
    public int W1U = 4;
    public int W2U = 5;
    public int W3U = 6;
    public int W4U = 7;
    
    
    
    
    //configuração de instancia de modelo 3D 
    private Quaternion rotatione;
    private Vector3 positione; //dimenção da peça atual para calculos de instancia atual

    /// <summary> BOTOES PECA SURGE</summary>
    public UIButton[] botoesPecasOver;//array que guarda 


    //auxiliar diversos
    private int proximapeca;	//referencia a proxima peça a ser gerada
    private int index; // guarda qual o inde atual de edição da pista, serve também como auxiliar push pop;
    private int tamanhoVetor;
    private Vector3 angulo = Vector3.zero; // angulo das proximas peças, tem q ser zero pq so lida com angulos em "Y"
    private Vector3 rotacaoinicial = new Vector3(0,0,0); // se nao me engano eh a rota especial para jogo/ level editor
	public Transform largada; //referencia a uma das peças do jogo a meta/chegada onde todas as pistas serão fechadas
    public Transform largadapivo; //referencia a peça atual para que o gerador de pista considere como sendo a ultima para transplantar outra (macete)
    private Transform child; //elemento de ligação
    private Vector3 lastTouchWorldPos = Vector3.zero;
	private Vector3 curTouchWorldPos = Vector3.zero;
    private bool pistaFechada;

    private float blinkTimer = 0.0f;

    //dialogos Editor
    public SpriteText quitDialog;
    public SpriteText overwriteConfirmDialog;
    public SpriteText loadConfirmDialog;

    //dialogo com pop up Saver Nome da pista
    public UITextField pistalabel;

    //references to panels 
    public UIPanelManager panelManager;
    public UIPanelManager panelManagerPopUp;
	public UIPanelManager pecasPanelManager;

	public GameObject[] BotaoPecas;
	
	private int[,] setDePecas;

	// botoes de direção da camera
	public UIButton botaoCloseTrack;
	public UIButton botaoReopenTrack;
	public UIButton botaoTestTrack;
	public UIButton botaoBackTest;
	public UIButton botaoNewTrack;
	public UIButton DeleteButton;
	public UIButton DeleteFromHereButton;
	
	//editor de pistas
	public UIScrollList listaDePistas;
	public GameObject itemDaLista;


	public OrbitCam orbitCamScript;
    Vector3 lastTouchPos;
	bool isTouching;
	Touch touchStart;
	
    public bool AllTrackLocal = true;
    public bool goToCenterTrack;

    TrackData tdata;
    private bool dragScreen;
    public bool modificando = false;
    Vector3 minTrackPos;
    Vector3 maxTrackPos;
    Vector3 centerTrackPos;
    public Transform chao;
    Vector3 newTargetCamPos;
    float timeSetas;
    int ultimo;

    public MenuStore editorStore;

    public GameObject[] locks;
    public bool notStart = true;
    public bool clickPeca = true;

    public void NewTrack()
    {
        // Only slots up to the last used index are cleared. This relies on every later slot
        // already being -1.
        for (var i = 0; i <= guardaUltimoIndexPeca; i++ )
            pistavec[i] = -1;

        MataTodaPista();

        // A new track always starts with a single piece 0 in the current slot.
        pistavec[index] = 0;
        GeraPistaM(index);

        panelManagerPopUp.BringIn("EMPTY");
        reopenTrack();
		
		maxTrackPos = Vector3.zero;
		minTrackPos = Vector3.zero;
    }
	public void PecaInicio()
	{
      SetaDireita.gameObject.SetActiveRecursively(true);
      SetaDireitaFim.gameObject.SetActiveRecursively(false);
      SetaEsquerda.gameObject.SetActiveRecursively(false);
      SetaEsquerdaFim.gameObject.SetActiveRecursively(true);
      Marcador0.gameObject.SetActiveRecursively(true);
      Marcador1.gameObject.SetActiveRecursively(false);
      Marcador2.gameObject.SetActiveRecursively(false);
	}
	void Start()
	{
        PecaInicio();

		mainCam.gameObject.audio.volume = MainScript.volumemusic;
		
		maxTrackPos = Vector3.zero;
		minTrackPos = Vector3.zero;

		//vai guardar a orientação da ultima peça e se for a primeira, tem o objeto target arrumado
		          wayatual1 = wayprimeiro1;
		          wayatual2 = wayprimeiro2;
		          wayatual3 = wayprimeiro3;
		          wayatual4 = wayprimeiro4;

		// At startup every slot is marked empty. Here -1 means no piece and ends the design.
		for(int i=0;i<pistavec.Length;i++) // freamework da pista ficar "sem nada"
		{
			pistavec[i]=-1;
		}
        quitDialog.Text = "QUIT TO MAIN MENU?\nANY UNSAVED ACTIONS\nWILL BE LOST.";
        overwriteConfirmDialog.Text = "NAME ALREADY EXISTS.\nDO YOU WANT\nTO OVERWRITE?";

        botaoBackTest.gameObject.SetActiveRecursively(false);
        botaoCloseTrack.gameObject.SetActiveRecursively(false);

        botaoReopenTrack.gameObject.SetActiveRecursively(false);
        botaoTestTrack.gameObject.SetActiveRecursively(false);
		
		maxTrackPos = Vector3.zero;
		minTrackPos = Vector3.zero;
        newTargetCamPos = Vector3.zero;

        //setDePecas
        setDePecas = new[,] { 
            {1, 2, 12, 21}, 
            
            {3, 4, 13, 20}, 
            
            {0, 7, 6, 5},
            
            {9, 11, 16, 17},
            
            {22, 23, 24, 25}
        };

        // primeira peça da pista
        proximapeca = 0;

        // Returning with a name or info set from elsewhere loads that track on the first Update.
        // Otherwise a single starting piece is generated and a blank info record is created.
        if (Pistanome != null || PistaInfo != null)
		{
			index = 0;
            CarregaPista = true; // solved: por inicio mas não no update, mudar de local 
            panelManager.BringIn("EDITOR");
		}
		else
		{	
            EscolhePeca();

            PistaInfo = ScriptableObject.CreateInstance<CustomTrackInfo>();
            Pistanome = PistaInfo.TrackName; //no editor isso eh invertido do Menu_Plus
		}
        
        // Only the first extra set is checked, and it counts as unlocked if its key exists at all,
        // whatever value the key holds.
        extraSetUnlocked[0] = PlayerPrefs.HasKey("editorExtraSet1");
        for (var i = 0; i < extraSetUnlocked.Length; i++)
        {
            if (extraSetUnlocked[i])
            {
                locks[i].SetActiveRecursively(false);
            }
        }
	}
    public static bool[] extraSetUnlocked = new bool[1];
	public static string Pistanome = null; // solved: vai ser necessario, nem que seja so para abrir a pista do editor ja criada pelo jogador
	public static CustomTrackInfo PistaInfo = null;
	public static string GoBackScene = "Menu_Plus";
	
		void Update()
	{
		// The blocker panels are switched off every frame, then re-enabled by the mouse handlers
		// while a button is held.
		mainTampa.gameObject.SetActiveRecursively(false);
		pecasTampa.gameObject.SetActiveRecursively(false);

		if (Input.GetKeyDown(KeyCode.Escape))
			HandleEscapeKey();
        
        /***************BOTOES DINAMICOS***********************/
        if (pistaFechada)
        {
            botaoNewTrack.gameObject.SetActiveRecursively(true);
            DeleteButton.gameObject.SetActiveRecursively(false);
            DeleteFromHereButton.gameObject.SetActiveRecursively(false);

            OrganizarBotoes.transform.position = Pos1.transform.position;
        }
        else
        {
            botaoNewTrack.gameObject.SetActiveRecursively(false);
            DeleteButton.gameObject.SetActiveRecursively(true);
            DeleteFromHereButton.gameObject.SetActiveRecursively(true);

            OrganizarBotoes.transform.position = Pos2.transform.position;
        }
        /******************************************************/
        
        /*DAQUI PARA BAIXO ACONTECE QUANDO TEM UMA EDIÇÃO NA PISTA, NÃO INSTÂNCIAS INICIAIS*/
        if (index < 0)
        { 
            Voltar();
        }
        
        MovimentaTela2D();
        MovimentaTelaOrbit();
        
        // new target cam pos tem a inf. de o lugar onde a câmera vai estar olhando
        orbitCamScript.target = newTargetCamPos;
        
       // esse bloco faz a seleção das imagens no menu do editor, mostra qual peça vai ser selecionada, selecionada essa que vai aparecer do lado da camera na tela.
        if (botoesPecasOver[0].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 0)
        {
            SelecionaPeca_reta();
            pecaOver = 0;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[1].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 1)
        {
            SelecionaPeca_funil();
            pecaOver = 1;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[2].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 2)
        {
            SelecionaPeca_Decida2();
            pecaOver = 2;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[3].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 3)
        {
            SelecionaPeca_Subida2();
            pecaOver = 3;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[4].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 4)
        {
            SelecionaPeca_decidaPonte();
            pecaOver = 4;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[5].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 5)
        {
            SelecionaPeca_subidaPonte();
            pecaOver = 5;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[6].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 6)
        {
            SelecionaPeca_loop();
            pecaOver = 6;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[7].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 7)
        {
            SelecionaPeca_rampa();
            pecaOver = 7;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[8].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 8)
        {
            SelecionaPeca_curva_funil_esq();
            pecaOver = 8;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[9].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 9)
        {
            SelecionaPeca_curva_funil_dir();
            pecaOver = 9;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[10].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 10)
        {
            SelecionaPeca_45R3_esq();
            pecaOver = 10;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[11].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 11)
        {
            SelecionaPeca_45R3_dir();
            pecaOver = 11;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[12].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 12)
        {
            SelecionaPeca_45R2_esq();
            pecaOver = 12;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[13].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 13)
        {
            SelecionaPeca_45R2_dir();
            pecaOver = 13;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[14].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 14)
        {
            SelecionaPeca_45R1_esq();
            pecaOver = 14;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[15].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 15)
        {
            SelecionaPeca_45R1_dir();
            pecaOver = 15;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[16].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 16)
        {
            SelecionaPeca_reta_S();
            pecaOver = 16;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[17].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 17)
        {
            SelecionaPeca_reta_lombada();
            pecaOver = 17;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[18].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 18)
        {
            SelecionaPeca_reta_juncao();
            pecaOver = 18;
            modificandoPeca = false;
        }
        else if (botoesPecasOver[19].controlState == UIButton.CONTROL_STATE.OVER && pecaOver != 19)
        {
            SelecionaPeca_reta_cruzante();
            pecaOver = 19;
            modificandoPeca = false;
        }
		// Generating has priority, then saving, then loading, then deleting. All but loading
		// return early and skip the rest of Update, so a delete can follow a load in one frame.
		if(GeraPista)
        {
			// The new instance is built before the old one is destroyed. GeraPistaM stores the
			// previous object in DeadPiece, which MataPistaF then removes.
			GeraPistaM(index);
			MataPistaF(index);
			return;
		}
		
		if(GravaPista)
		{
			GravaPistaF(); //solved: muda grava pista de local e começa por aqui
			return;
		}
		
		if(CarregaPista)
		{
			MataTodaPista();
			
			CarregaPistaF();
			
			
			for (int i = 0; i < tamanhoVetor; i++)
			{

                guardaUltimoIndexPeca = i;
                GeraPistaM(i);
			}

            pistaFechada = false;
            for (var i = 0; i < pistavec.Length; i++)
            {
                // The closed state is rebuilt from the data. The scan stops at the first 10, which
                // means closed, or at the first -1, which means the track is still open.
                if (pistavec[i] == 10)
                {
                    botaoCloseTrack.gameObject.SetActiveRecursively(false);
                    botaoReopenTrack.gameObject.SetActiveRecursively(true);
                    botaoTestTrack.gameObject.SetActiveRecursively(true);
                    pistaFechada = true;
                    break;
                }
                else if (pistavec[i] == -1)
                {
                    OrganizadorPecas.gameObject.SetActiveRecursively(true);
                    botaoCloseTrack.gameObject.SetActiveRecursively(false);
                    botaoReopenTrack.gameObject.SetActiveRecursively(false);
                    botaoTestTrack.gameObject.SetActiveRecursively(false);
                    break;
                }
            }

			// The camera centre is the midpoint of the x/z bounding box of placed pieces. For
			// example, max x 200 and min x -100 give a centre x of 50.
			centerTrackPos.x = (maxTrackPos.x + minTrackPos.x)/2;
			centerTrackPos.z = (maxTrackPos.z + minTrackPos.z)/2;
		}
		if(MataPista)
		{
			MataPistaF(index);
			return;
		}


        // timeSetas grows at one tenth of real time. Avancar and Voltar reset it to zero.
        timeSetas += Time.deltaTime / 10;

		// The cursor's current id becomes the default for the next piece placed.
		proximapeca = pistavec[index]; //após jogar a peça para tela agora passa a variavel proxima peca para ser instanciada(posterior), que e atual em nivel de aparição no menu

        if (goToCenterTrack)
		{
			
			centerTrackPos.x = (maxTrackPos.x + minTrackPos.x)/2; // solved:conferir se max e min estao certos, tem algo de bizarro ao redor.
			centerTrackPos.z = (maxTrackPos.z + minTrackPos.z)/2;
			
			if (orbitCamScript.target != targetPos2)
			{
				orbitCamScript.atualZoomCam = 1100;
                
				Vector3 posTemp = new Vector3(centerTrackPos.x, orbitCamScript.atualZoomCam, centerTrackPos.z);
				newTargetCamPos = Vector3.Lerp(newTargetCamPos,posTemp,0.6f);
				
				// The blend step is kept only when it lands within 1.7 units of the target.
				// Otherwise the camera snaps straight to the target.
				if (Vector3.Distance(newTargetCamPos,targetPos2) > 1.7f) 
					newTargetCamPos = targetPos2;
			}
			
			goToCenterTrack = false;

		}
		
		if (centralizarCam)
		{
            if (index < pecascolocadas.Length && index >= 0 && pecascolocadas[index])
            {

                proximapeca = pistavec[index];
                Vector3 posTemp = pecascolocadas[index].transform.position;
                newTargetCamPos = Vector3.Lerp(newTargetCamPos, posTemp, 0.6f);

                // The same snap rule applies: more than 1.7 units away from the piece means the
                // camera jumps to it directly.
                if (Vector3.Distance(newTargetCamPos, posTemp) > 1.7f)
                    newTargetCamPos = posTemp;
            }
			
			centralizarCam = false; // essa variavel faz a camera ajustar a distancia/enquadrar e olhar para a peça atual em edição, ou para uma peça que você acabou de clickar em cima
		}
		
		// Cada peça tem pai e mãe, o locator é o topo daquela peça, aonde a proxima encaixará, esse bloco faz a seta que empina la em cima identificar onde a proxima peça vai encaixar se for "fechar" a pista ou "continuar a pista"
        if (SetaDirectPista.transform.position != pecascolocadas[ultimo].transform.Find("locator1").transform.position
        || SetaDirectPista.transform.rotation != pecascolocadas[ultimo].transform.Find("locator1").transform.rotation)
		{
			SetaDirectPista.transform.position = pecascolocadas[ultimo].transform.Find("locator1").transform.position;
			SetaDirectPista.transform.rotation = pecascolocadas[ultimo].transform.Find("locator1").transform.rotation;
		}
		
		// esse bloco faz aparecer no lado direito inferior da tela, com uma ressalva, não aparece se for a ultima peça, outra ressalva você visualiza a ultima peça editada, independente qual seja ela
		if(index != guardaUltimoIndexPeca) LastPieceObject.gameObject.SetActiveRecursively(true);
		else LastPieceObject.gameObject.SetActiveRecursively(false);
		if(pistaFechada == true)
		{
			SetaDirectPista.gameObject.SetActiveRecursively(false);
			LastPieceObject.gameObject.SetActiveRecursively(false);
			LastPieceTampa.gameObject.SetActiveRecursively(false);
		}
		else SetaDirectPista.gameObject.SetActiveRecursively(true);
		
		//esse bloco faz o efeito de sangue/ piscar na peça reposta para edição (mesma que aparece la em cima)
        if (blinkTimer > 0.6f && !pistaFechada && !modificandoPeca) //solved: resolver esse problema de animação piscante
        {
			blinkTimer = 0.0f;
			TrackData dataBlip = pecascolocadas[index].GetComponent<TrackData>();
			for(int i=0; i<dataBlip.wayPoints.Length; i++)
			{ //30 wp possiveis por referencia, esses setados são os que realmente existem
				if(dataBlip.wayPoints[i] == null)
                {
					i+=4;
				}
				dataBlip.wayPoints[i].active = !dataBlip.wayPoints[i].active;
			}
        }
        else
            blinkTimer += Time.deltaTime;

        // The close button's visibility follows closeAtivo every frame. It changes only when the
        // two disagree, to avoid reactivating it each frame.
        if (!botaoCloseTrack.gameObject.active && closeAtivo())
        {
            botaoCloseTrack.gameObject.SetActiveRecursively(true);
        }
        else if (botaoCloseTrack.gameObject.active && !closeAtivo())
        {
            botaoCloseTrack.gameObject.SetActiveRecursively(false);
        }
    }
    public Vector3 targetPos2 = new Vector3();
    bool centralizarCam = true;

    void GoToCenterTrackPos()
    {
        goToCenterTrack = false;
        if (!goToCenterTrack)
        {
            orbitCamScript.AllTrack = false;
            AllTrackLocal = orbitCamScript.AllTrack;
            centralizarCam = true;
        }
    }

    public void ApagarFarol()
    {
        if (GameObject.Find("farol_orient-dir"))
        {
            Farol_dir = GameObject.Find("farol_orient-dir");
            Farol_dir.gameObject.SetActiveRecursively(false);
        }
        if (GameObject.Find("farol_orient_esq"))
        {
            Farol_esq = GameObject.Find("farol_orient_esq");
            Farol_esq.gameObject.SetActiveRecursively(false);
        }
        if (GameObject.Find("Spotlight"))
        {
            Farol_Spotlight = GameObject.Find("Spotlight");
            Farol_Spotlight.gameObject.SetActiveRecursively(false);
        }
        if (GameObject.Find("freio_orient_esq"))
        {
            Farol_freio_esq = GameObject.Find("freio_orient_esq");
            Farol_freio_esq.gameObject.SetActiveRecursively(false);
        }
        if (GameObject.Find("freio_orient_dir"))
        {
            Farol_freio_dir = GameObject.Find("freio_orient_dir");
            Farol_freio_dir.gameObject.SetActiveRecursively(false);
        }
    }

    // liga os waypoints de cada peça em sequencia, as 4 linhas de caminho da pista
    public void OrganizaWP()
    {
        wayatual1 = wayprimeiro1;
        wayatual2 = wayprimeiro2;
        wayatual3 = wayprimeiro3;
        wayatual4 = wayprimeiro4;

        // Each of the four waypoint lines is chained through every piece except the tail slot. A
        // piece's first waypoint is linked if present, otherwise its last. The line then continues
        // from the last waypoint.
        for (int i = 0; i < guardaUltimoIndexPeca; i++)
        {
            TrackData dadosPeca = pecascolocadas[i].GetComponent<TrackData>();

            nextWay ligacao1 = (nextWay)wayatual1.GetComponent("nextWay");
            if (dadosPeca.wayPoints[W1P])
            {
                wayatual1 = dadosPeca.wayPoints[W1P];
                ligacao1.Proximo = wayatual1;
            }
            else
            {
                wayatual1 = dadosPeca.wayPoints[W1U];
                ligacao1.Proximo = wayatual1;
                // At the closing piece the line loops back to its starting waypoint, so a closed
                // course forms a ring.
                if (pistavec[i] == 10)
                    ligacao1.Proximo = wayprimeiro1;
            }
            wayatual1 = dadosPeca.wayPoints[W1U];

            nextWay ligacao2 = (nextWay)wayatual2.GetComponent("nextWay");
            if (dadosPeca.wayPoints[W2P])
            {
                wayatual2 = dadosPeca.wayPoints[W2P];
                ligacao2.Proximo = wayatual2;
            }
            else
            {
                wayatual2 = dadosPeca.wayPoints[W2U];
                ligacao2.Proximo = wayatual2;
                if (pistavec[i] == 10)
                    ligacao2.Proximo = wayprimeiro2;
            }
            wayatual2 = dadosPeca.wayPoints[W2U];

            nextWay ligacao3 = (nextWay)wayatual3.GetComponent("nextWay");
            if (dadosPeca.wayPoints[W3P])
            {
                wayatual3 = dadosPeca.wayPoints[W3P];
                ligacao3.Proximo = wayatual3;
            }
            else
            {
                wayatual3 = dadosPeca.wayPoints[W3U];
                ligacao3.Proximo = wayatual3;
                if (pistavec[i] == 10)
                    ligacao3.Proximo = wayprimeiro3;
            }
            wayatual3 = dadosPeca.wayPoints[W3U];

            nextWay ligacao4 = (nextWay)wayatual4.GetComponent("nextWay");
            if (dadosPeca.wayPoints[W4P])
            {
                wayatual4 = dadosPeca.wayPoints[W4P];
                ligacao4.Proximo = wayatual4;
            }
            else
            {
                wayatual4 = dadosPeca.wayPoints[W4U];
                ligacao4.Proximo = wayatual4;
                if (pistavec[i] == 10)
                    ligacao4.Proximo = wayprimeiro4;
            }
            wayatual4 = dadosPeca.wayPoints[W4U];
        }

        ((nextWay)wayatual1.GetComponent("nextWay")).Proximo = wayultimo1;
        ((nextWay)wayatual2.GetComponent("nextWay")).Proximo = wayultimo2;
        ((nextWay)wayatual3.GetComponent("nextWay")).Proximo = wayultimo3;
        ((nextWay)wayatual4.GetComponent("nextWay")).Proximo = wayultimo4;
    }
	
	void GeraPistaM(int i)
	{
		bool condicaodeexist = true;
		GeraPista = false;
        
        // Coloca o pai das peças com outro emcima, isso n faz buga se vc n fizer merda, mas da pra tirar esse bloco que n vai influenciar!! eu tava tentado processar melhor as planificações
        if (i == 0) // é a mesma coisa que wayatual1 = wayprimeiro1; mas inseri aqui por medo de bug no dia a dia.
        {
            wayatual1 = wayprimeiro1;
            wayatual2 = wayprimeiro2;
            wayatual3 = wayprimeiro3;
            wayatual4 = wayprimeiro4;
			}
		if(Paidetodos)
		Paidetodos.transform.position = largadapivo.transform.position;
		if(pistavec[i] == -1) condicaodeexist = false;
		
		// The id must index a prefab in pecas. The old instance in this slot is kept in DeadPiece
		// before it is overwritten, so it can be destroyed afterwards.
		if(condicaodeexist && pecas[pistavec[i]])
		{
			DeadPiece = pecascolocadas[i];
			//nessa hora instancia
			pecascolocadas[i] = Instantiate(pecas[pistavec[i]],positione,rotatione) as GameObject;
       
	    // The bounding box only ever grows here. It is reset to zero only by Start and NewTrack,
	    // so it always contains the origin.
	    if(pecascolocadas[i].transform.position.x > maxTrackPos.x)
	        maxTrackPos.x = pecascolocadas[i].transform.position.x;
	    if(pecascolocadas[i].transform.position.z > maxTrackPos.z)
	        maxTrackPos.z = pecascolocadas[i].transform.position.z;
	    if(pecascolocadas[i].transform.position.x < minTrackPos.x) 
	        minTrackPos.x = pecascolocadas[i].transform.position.x;
	    if(pecascolocadas[i].transform.position.z < minTrackPos.z)
	        minTrackPos.z = pecascolocadas[i].transform.position.z;

	    // The slot index is appended to the name, so pieces of the same type get distinct names.
	    pecascolocadas[i].name = pecascolocadas[i].name +i;
					
		//pegar os locators da peça criada, que é o elemento ligador das pecas
			if(pistavec[i] == 10)
			{
			// The closing piece detaches its joint2 and pins it to the start line, so the loop
			// ends exactly at largada whatever the drift of the chain.
			child = pecascolocadas[i].transform.FindChild("joint2").transform;
			child.transform.parent = null;
            child.position = largada.transform.position;
			child.transform.rotation = Quaternion.Euler(rotacaoinicial);
			positione = pecascolocadas[i].transform.FindChild("locator1").transform.position;
			}
			OrganizaPista(i);
			tdata = pecascolocadas[i].GetComponent<TrackData>();
			tdata.DataIndex = i;
        }
        // Abaixo, Aqui na vdd tem uma bizarrice por existir, mas esse bloco faz o Padrao da peça seguir um ao outro, assim essa peça n possui tipo : locator1(que e onde a proxima peça se liga)
		if(!pecascolocadas[i+1])//o ultimo locator que seria o proximo te referencia da pra baixo como pai0, pai1, ...paiN
		{	
			if(pecascolocadas[i] && i > 0)
			pecascolocadas[i].transform.parent = pecascolocadas[i - 1].transform; // aqui eh definido o pai0
			// isso fazia o que? imagina que a ultima peça instanciada como sendo a atual é a N, essa peça n possuirá a estrutura do locator(não existe mais uma seguinte a ela pq n tem outra) assim ela faz de locator peça anterior N-1,
			// assim tendo os locators e os proprios padroes alinhados as peças conhecem o caminho fazendo o efeito da seta piscar lembra????? como descrito anteriormente "sangue piscante/ pulsar"
			else if(pecascolocadas[i] && i == 0)
			pecascolocadas[i].transform.parent = Paidetodos.transform;
			Paidetodos.transform.position = largadapivo.transform.position;
		}
	}
	
		void MataTodaPista()
		{
			// Destroyed Unity objects compare equal to null, so the check below always creates a
			// fresh root. All pieces were parented under the old root and go with it.
			DestroyImmediate(Paidetodos);
            if (!Paidetodos)
                Paidetodos = new GameObject("Paidetodos");

			// Clearing the track resets all three cursors to slot 0.
			guardaUltimoIndexPeca = ultimo = index = 0;

            SetaDirectPista.transform.position = Paidetodos.transform.position;
            SetaDirectPista.transform.rotation = Paidetodos.transform.rotation;
		}
	
		void MataPistaF(int i)
		{	bool condicaodeexist = true;
			// The very first call after startup only clears the flag and destroys nothing.
			if(notStart)// tentei igualar a array unic c/ updates ate rolar e convenhamos um if de espancar manec resolve melhor.
			{
				notStart = false;
				MataPista = false;
			return;
			}
			MataPista = false;
			if(pistavec[i] == -1) condicaodeexist = false;
				
			if(condicaodeexist && pecas[pistavec[i]])
			{
				// This is the delete path, used only when a following piece exists and deletando
				// is set. The follower is reattached to the deleted piece's predecessor at its
				// locator1, so the chain closes the gap.
				if(pecascolocadas[i+1]&& deletando == true)
				{
						                // When the first piece is deleted there is no predecessor,
						                // so the follower moves to the root's position and
						                // rotation.
						                if (index == 0)
						                {
                    if (pecascolocadas[i + 1])
                    {
						                	    			pecascolocadas[i + 1].transform.parent = Paidetodos.transform;
						                	    			pecascolocadas[i+1].transform.position = Paidetodos.transform.position; // com medo de falhar as transformações eu coloroco como iguais aos pais 
                            pecascolocadas[i + 1].transform.rotation = Paidetodos.transform.rotation;
						                }
                    DestroyImmediate(pecascolocadas[i]);
                    deletando = false;
						                	    return;
                }
                				pecascolocadas[i+1].transform.parent = pecascolocadas[i - 1].transform; // "renomeei" o pai de peça atual para anterior
                pecascolocadas[i + 1].transform.position = pecascolocadas[i - 1].transform.Find("locator1").transform.position; // e as transformações também para ficarem unicas, resumindo arrumar eh bom, mas a pista vai fechar os buracos automaticamente e identificar ultima peça.
                pecascolocadas[i + 1].transform.rotation = Quaternion.Euler(pecascolocadas[i - 1].transform.Find("locator1").transform.rotation.eulerAngles);
                deletando = false;
                DestroyImmediate(pecascolocadas[i]); //depois disso tudo é só esferas se empurrando ate bater no ultimo locator que sera descendo de acordo com algorotimo de organizar array
                return;
				                }
                                // In the ordinary replace path, only the previous instance of this
                                // slot is destroyed, and a pending delete ends here.
                                deletando = false;
                                DestroyImmediate(DeadPiece);
            }
        }
		
		/// <summary>
		/// OrganizaPista realigns a piece and its neighbours to the locator1 of the piece before
		/// them. The first piece is aligned to the Paidetodos root instead.
		/// </summary>
		void OrganizaPista(int i) 
										
		{	
			int contador = 0;
		bool doisindex = true;
			
			// The tail piece is placed directly and nothing after it is touched.
			if(i == guardaUltimoIndexPeca) //na pratica ele agora esta olhando de trás para frente o index guardaUltimoIndexPeca diminui a medida em que se volta nas peças, index é ref a referencia de selecionada
			{
				if(i > 0)
				{
				positione = pecascolocadas[i - 1].transform.Find("locator1").transform.position;
				angulo = pecascolocadas[i - 1].transform.Find("locator1").transform.rotation.eulerAngles;
				rotatione = Quaternion.Euler(angulo);
				}
				else
				{
					positione = Paidetodos.transform.position;
					rotatione = Paidetodos.transform.rotation;
				}
				//do const final
				pecascolocadas[i].transform.position = positione;
				pecascolocadas[i].transform.rotation = rotatione;
				return;
			}
			// For the third-to-last slot, the last two pieces are re-chained as well.
			if(i == guardaUltimoIndexPeca - 2) //aqui devido a sequencia do bloco de fechar pista eu chequei q tem algo fora do array da proxima peça que ele olha, essa condicao nao dá problema e conflita a anterior // aqui olha o penultimo
			{
				int ultimo_local = guardaUltimoIndexPeca;
				// uma chamada q funcione corretamente para definição de pai em caso de pista fechada
				pecascolocadas[ultimo_local - 1].transform.parent = pecascolocadas[ultimo_local - 2].transform;
				
				//chamada padrão é o bloco q organiza os conflitos dela c outras peças e entre ela
				pecascolocadas[ultimo_local - 2].transform.position = pecascolocadas[ultimo_local - 1].transform.Find("locator1").transform.position;
				pecascolocadas[ultimo_local - 2].transform.rotation = Quaternion.Euler(pecascolocadas[ultimo_local - 1].transform.Find("locator1").transform.rotation.eulerAngles);
			}
			
		// At most three consecutive slots are realigned per call, starting one before i when i >
		// 0. Slot 0 burns an extra count, so it handles two slots.
		while(contador < 3)	//aqui é setado para olhar sempre de 3 em 3 olha o atual como na instancia e anterior olha o sebsequente
		{
			contador++;
			if(pistavec[i] == -1) // soh acontece na instancia do proximo no caso do TL na penultima peca
			{
				return;
			}

			// This stops at the first empty slot or a missing instance, so the walk never goes
			// past the end of the track.
			if(pistavec[i] == -1 || i < 0 || !pecascolocadas[i])
			{
				return;
			}
			
			if(i == 0 && doisindex == true) 
			{
				contador++;
			}//veja que ele aqui perde tempo no index 0 no caso ele vai executar ([0][1][2])[0 até 2]

			else if(i > 0 && doisindex == true) 
			{
				i--; //solved: não esta aparecendo no FindChild a peça atual mas sim a pai
				doisindex = false;
			}
			
			if(i > 0)
			{
			positione = pecascolocadas[i-1].transform.Find("locator1").transform.position;
			angulo = pecascolocadas[i-1].transform.Find("locator1").transform.rotation.eulerAngles;
			rotatione = Quaternion.Euler(angulo);
			}
			else
			{
				positione = Paidetodos.transform.position; //a chamda inicial
				rotatione = Paidetodos.transform.rotation;
			}
			//do const final
			pecascolocadas[i].transform.position = positione;
			pecascolocadas[i].transform.rotation = rotatione;
			
			if(pecascolocadas[i+1])
			{
				
				if(pecascolocadas[i] && i > 0)
				pecascolocadas[i].transform.parent = pecascolocadas[i - 1].transform;
				else if(pecascolocadas[i] && i == 0)//solved: da erro aqui perdido com array
				{
					pecascolocadas[i].transform.parent = Paidetodos.transform;
					if(pecascolocadas[i+1])
					{
						pecascolocadas[1].transform.parent = pecascolocadas[0].transform; //solved:muda independente se tiver locator ou n
						pecascolocadas[1].transform.position = pecascolocadas[0].transform.Find("locator1").transform.position;
						pecascolocadas[1].transform.rotation = Quaternion.Euler(pecascolocadas[0].transform.Find("locator1").transform.rotation.eulerAngles);
					}
				}
			}
			i++;
			}
		}
		
		/// <summary>
		/// Removes the entry at index by shifting every later entry left by one. The freed tail
		/// slot becomes -1, and regeneration is queued for the next frame.
		/// </summary>
		void matapeca()
		{
			int destino = index; //aonde estava o index atual parte para baixo e diminui o tamanho de peças instanciadas
			int origem = index + 1;
		
			// reordena o vetor //de fato é ele quem diminui o número de peças instanciadas
			while(origem < pistavec.Length && pistavec[origem] >= 0)
			{
				pistavec[destino] = pistavec[origem];
				origem++;
				destino++;
			}
			if(destino >= 0 && destino < pistavec.Length)
				pistavec[destino] = -1;
			
			GeraPista = true; // o GeraPista assim que executado ele FECHA. assim forçando que operações destroy sejam substenciais
		}
		
		void GravaPistaF()
		{
		GravaPista = false;
		
        // The saved design is the prefix of pistavec up to the first -1. With no -1 the whole
        // array is saved. For example {0,1,10,-1,...} saves {0,1,10}.
        var length = Array.IndexOf(pistavec, -1);
        if (length < 0)
            length = pistavec.Length;

        PistaInfo.IsClosed = pistaFechada;
        PistaInfo.IsPlayer = true;
        PistaInfo.IsShared = false;
        PistaInfo.TrackName = Pistanome;
        PistaInfo.BestLap = 0;

        //try to get TrackID if sharing the track already
        if (PlayerPrefs.HasKey(Pistanome + "_trackInfo"))
        {
            var oldInfo = new CustomTrackInfo(PlayerPrefsX.GetStringArray(Pistanome + "_trackInfo"));
            PistaInfo.TrackID = oldInfo.TrackID;
        }

        var savedTrack = new int[length];
        Array.Copy(pistavec, savedTrack, length);
        PistaInfo.TrackDesign = HTRUtils.IntArrayToString(savedTrack);

        // The whole track record goes under "<name>_trackInfo". The name list under "pistaNomes"
        // is kept separately for the load dialog.
        PlayerPrefsX.SetStringArray(Pistanome + "_trackInfo", PistaInfo.ToStringArray());
        
		var Pistanomes = PlayerPrefsX.GetStringArray("pistaNomes", String.Empty, 0);

        length = Array.IndexOf(Pistanomes, Pistanome);
        // A new name is appended at the end of the list, and a saved one moves there, so the list
        // is in save order.
        if (length < 0)
        {
            string[] updatedNames = new string[Pistanomes.Length + 1];
            Array.Copy(Pistanomes, updatedNames, Pistanomes.Length);
            updatedNames[Pistanomes.Length] = Pistanome;
            PlayerPrefsX.SetStringArray("pistaNomes", updatedNames);
        }
        else
        {
            for (var i = length; i < Pistanomes.Length-1; i++)
                Pistanomes[i] = Pistanomes[i+1];
            Pistanomes[Pistanomes.Length-1] = Pistanome;
            PlayerPrefsX.SetStringArray("pistaNomes", Pistanomes);
        }

		SendStatistics.send("Editor_SaveTrack");
		}
	
		void CarregaPistaF()
		{
            CarregaPista = false;

            if (PlayerPrefs.HasKey(Pistanome + "_trackInfo"))
            {
                PistaInfo = new CustomTrackInfo(
                    PlayerPrefsX.GetStringArray(Pistanome + "_trackInfo"));
                Debug.Log(PistaInfo.ToString());
                var track1 = PlayerPrefsX.ConvertStringtoIntArray(PistaInfo.TrackDesign);

                for (var i = 0; i < track1.Length; i++)
                {
                    pistavec[i] = track1[i];
                }

                tamanhoVetor = track1.Length;

                for (var i = track1.Length; i < pistavec.Length; i++)
                {
                    pistavec[i] = -1;
                }

                // All three cursors point at the last loaded piece. An empty stored design would
                // leave them at -1, and the next Update's index < 0 check then calls Voltar.
                index = ultimo = guardaUltimoIndexPeca = track1.Length - 1;
            }
            else if (PlayerPrefs.HasKey(Pistanome + "_track"))
            {
                var trackTemp = PlayerPrefsX.GetIntArray(Pistanome + "_track");
                var record = PlayerPrefs.GetFloat(Pistanome + "_record");

                // Older saves kept the design under "_track" and the lap record under "_record".
                // They are read once, the old keys are deleted, and the data is rewritten under
                // "_trackInfo", so this branch runs at most once per name.
                PlayerPrefs.DeleteKey(Pistanome + "_track");
                PlayerPrefs.DeleteKey(Pistanome + "_record");

                for (var i = 0; i < trackTemp.Length; i++)
                {
                    pistavec[i] = trackTemp[i];
                }

                for (var i = trackTemp.Length; i < pistavec.Length; i++)
                {
                    pistavec[i] = -1;
                }

                tamanhoVetor = trackTemp.Length;
                index = ultimo = guardaUltimoIndexPeca = trackTemp.Length - 1;
                PistaInfo = ScriptableObject.CreateInstance<CustomTrackInfo>();
                PistaInfo.TrackName = Pistanome;
                PistaInfo.BestPlayer = Player.NONE_SELECTED;
                PistaInfo.BestLap = record;
                PistaInfo.TrackDesign = HTRUtils.IntArrayToString(trackTemp);
                PistaInfo.IsClosed = trackTemp.Length > 0 && trackTemp[trackTemp.Length - 1] == 10;
                PistaInfo.IsPlayer = true;

                PlayerPrefsX.SetStringArray(Pistanome + "_trackInfo",
                    new[] {PistaInfo.ToString()});
            }
            centralizarCam = true;
		}
		
		void verificaMarcador()
		{
				if(pecasPanelManager.CurrentPanel.name == "Panel0")
		{
			Marcador0.gameObject.SetActiveRecursively(true);
			Marcador1.gameObject.SetActiveRecursively(false);
			Marcador2.gameObject.SetActiveRecursively(false);
		}
		else if(pecasPanelManager.CurrentPanel.name == "Panel1")
		{
			Marcador0.gameObject.SetActiveRecursively(false);
			Marcador1.gameObject.SetActiveRecursively(true);
			Marcador2.gameObject.SetActiveRecursively(false);
		}
		else if(pecasPanelManager.CurrentPanel.name == "Panel2")
		{
			
			Marcador0.gameObject.SetActiveRecursively(false);
			Marcador1.gameObject.SetActiveRecursively(false);
			Marcador2.gameObject.SetActiveRecursively(true);
		}
		
		}
		
		void VerificarSeta()
		{
			if(pecasPanelManager.CurrentPanel.name == "Panel0")
		{
			SetaDireita.gameObject.SetActiveRecursively(true);
			SetaDireitaFim.gameObject.SetActiveRecursively(false);
			SetaEsquerda.gameObject.SetActiveRecursively(false);
			SetaEsquerdaFim.gameObject.SetActiveRecursively(true);
		}
		else if(pecasPanelManager.CurrentPanel.name == "Panel1")
		{
			SetaDireita.gameObject.SetActiveRecursively(true);
			SetaDireitaFim.gameObject.SetActiveRecursively(false);
			SetaEsquerda.gameObject.SetActiveRecursively(true);
			SetaEsquerdaFim.gameObject.SetActiveRecursively(false);
		}
		else if(pecasPanelManager.CurrentPanel.name == "Panel2")
		{
			SetaDireita.gameObject.SetActiveRecursively(false);
			SetaDireitaFim.gameObject.SetActiveRecursively(true);
			SetaEsquerda.gameObject.SetActiveRecursively(true);
			SetaEsquerdaFim.gameObject.SetActiveRecursively(false);
		}
		}
	
		void ProximaPeca()
		{
			pecasPanelManager.MoveForward();
			verificaMarcador();
			VerificarSeta();
		}
		void PecaAnterior()
		{
			pecasPanelManager.MoveBack();
			verificaMarcador();
			VerificarSeta();
		}
		void EscolhePeca()
		{
			// Places proximapeca at the cursor. After a ranged delete, entraDel forces a straight
			// piece instead.
			pistavec[index] = proximapeca; // index refere-se a aonde a peça atual, seja dentro da pista atual em construção / ou de edição , e proxima pista o padrao,seja nevoa, premium, o que.

            if (entraDel)
            {
                entraDel = false;
				pistavec[index] = 0; //soh uma reta
            }
            GeraPistaM(index); // solved: passar bloco acima e colocar no GeraPistaM(); / pelo update ou event
			MataPistaF(index); // aqui é a peça instanciada antiga
            int i = index;
				
				// Coloca o pai das peças com outro emcima, isso n faz buga se vc n fizer merda, mas da pra tirar esse bloco que n vai influenciar!! eu tava tentado processar melhor as planificações
				if(!pecascolocadas[i+1])
				{
					if(pecascolocadas[i] && i > 0)
						pecascolocadas[i].transform.parent = pecascolocadas[i - 1].transform;
					else if(pecascolocadas[i] && i == 0)
						pecascolocadas[i].transform.parent = Paidetodos.transform;
					
					Paidetodos.transform.position = largadapivo.transform.position;
				}
		}
		
		void SelecionaPeca_reta()
		{
			pistavec[index] = 0;
			pecaEscolhida = 0;
			GeraPista = true;
			modificando = false;
			goToCenterTrack = false;
			centralizarCam = true;
		}
		void SelecionaPeca_45R1_dir()
		{
			pistavec[index] = 1;
			pecaEscolhida = 1;
			GeraPista = true;
			modificando = false;
			goToCenterTrack = false;
			centralizarCam = true;
		}
		void SelecionaPeca_45R2_dir()
		{
			pistavec[index] = 2;
			pecaEscolhida = 2;
			GeraPista = true;
			modificando = false;
			goToCenterTrack = false;
			centralizarCam = true;
		}
		void SelecionaPeca_45R1_esq()
		{
			pistavec[index] = 3;
			pecaEscolhida = 3;
			GeraPista = true;
			modificando = false;
			goToCenterTrack = false;
			centralizarCam = true;
		}
		void SelecionaPeca_45R2_esq()
		{
			pistavec[index] = 4;
			pecaEscolhida = 4;
			GeraPista = true;
			modificando = false;
			goToCenterTrack = false;
			centralizarCam = true;
		}
		void SelecionaPeca_rampa()
		{
			pistavec[index] = 5;
			pecaEscolhida = 5;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_loop()
		{
			pistavec[index] = 6;
			pecaEscolhida = 6;
			GeraPista = true;
			centralizarCam = true;
			modificando = false;
		}
		void SelecionaPeca_funil()
		{
			pistavec[index] = 7;
			pecaEscolhida = 7;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_subidaPonte()
		{
			pistavec[index] = 9;
			pecaEscolhida = 9;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_decidaPonte()
		{
			pistavec[index] = 11;
			pecaEscolhida = 11;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_45R3_dir()
		{
			pistavec[index] = 12;
			pecaEscolhida = 12;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_45R3_esq()
		{
			pistavec[index] = 13;
			pecaEscolhida = 13;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_Subida2()
		{
			pistavec[index] = 16;
			pecaEscolhida = 16;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_Decida2()
		{
			pistavec[index] = 17;
			pecaEscolhida = 17;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_curva_funil_esq()
		{
			pistavec[index] = 20;
			pecaEscolhida = 20;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_curva_funil_dir()
		{
			pistavec[index] = 21;
			pecaEscolhida = 21;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_reta_cruzante()
		{
			pistavec[index] = 22;
			pecaEscolhida = 22;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_reta_juncao()
		{
			pistavec[index] = 23;
			pecaEscolhida = 23;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_reta_lombada()
		{
			pistavec[index] = 24;
			pecaEscolhida = 24;
			GeraPista = true;
			modificando = false;
			centralizarCam = true;
			goToCenterTrack = false;
		}
		void SelecionaPeca_reta_S()
		{
			pistavec[index] = 25;
			pecaEscolhida = 25;
			GeraPista = true;
			centralizarCam = true;
			modificando = false;
			goToCenterTrack = false;
		}
		
		void Avancar()
		{
			// nesse bloco organiza a posicao da camera na pista
			centralizarCam = true;
            // Advancing does nothing on a closed track or at the last slot of the storage array
            // that a piece may take: GeraPistaM looks at the slot after it.
            if (pistaFechada || index >= pecascolocadas.Length - 2)
                return;
			
			pecascolocadas[index].SetActiveRecursively(true); // quando vc clica em avançar, voltar, deletar, as pecas que tavam em piscagem/sangue/pulsar vai aparecer por completo apos isso
			// If the cursor is inside the track, this confirms the revision. Every piece from the
			// cursor on is checked, and an end below the floor reverts the edit and shows ERROR.
			if(index < ultimo)
			{
                for (int i = index; pistavec[i] > -1; i++)
				{
					Vector3 pontaPeca = pecascolocadas[i].transform.FindChild("locator1").position;
					if(pontaPeca.y < chao.position.y)
					{
						LastPiece();
                        panelManagerPopUp.BringIn("ERROR");
						return;
					}
				}
				guardaIndexRevisao = pistavec[index];
				modificandoPeca = true;
				EscolheReta();
			}
			else // se a index for superior a ultima possivel, entra na ultima peça
			{
				// Appending is refused when the tail's end point is below the floor, so no piece
				// can be attached underground.
				Vector3 pontaUltima = pecascolocadas[ultimo].transform.FindChild("locator1").position; // confere se a proxima podera se intanciar em local valido, caso contrario não instancia. Comparador: "chao" , y
				if(pontaUltima.y < chao.position.y)
				{
                    panelManagerPopUp.BringIn("ERROR");
					return;
				}
				index++;
				guardaUltimoIndexPeca = ultimo = index;
				EscolhePeca();
			}
			
			// Outside a revision, the cursor always ends on the tail.
			if(!modificandoPeca)
				index = ultimo;
			
			centralizarCam = true;
			timeSetas = 0;
		}
		
		/// <summary>
		/// Restores the piece under revision to its saved id, then puts a straight piece back at
		/// the tail and moves the cursor there.
		/// </summary>
		public void LastPiece()
		{
			modificandoPeca = false;
			if(!modificandoPeca)
			{
				pistavec[index] = guardaIndexRevisao;
				GeraPistaM(index); // aqui esta o problema ele mantem a pista em seu estado atual quando clca, quando clica deveria voltar a atras resume: pistavector tem as referencias da ultima peça
			MataPistaF(index);
			}

			index = ultimo = guardaUltimoIndexPeca;

			pistavec[guardaUltimoIndexPeca] = 0;
			GeraPistaM(index);
			MataPistaF(index);
			
			centralizarCam = true;
			
			pecaOver = pecaEscolhida;
		}
		
		public void EscolheReta()
		{             //solved: esta independente de peça, para padronização aqui poderia ser usado SelecionaPeca_reta()
			// During reopen, only the tail cursors move to the current slot and nothing is
			// regenerated. The flag holds for that one call.
			if(abrindoPista)
			{
				abrindoPista = false;
				guardaUltimoIndexPeca = ultimo = index;
				centralizarCam = true;
				return;
			}
			
			GeraPistaM(index);
			MataPistaF(index);
			// Outside a revision, a straight piece is always placed at the tail.
			if(!modificandoPeca)
			{

				index = ultimo = guardaUltimoIndexPeca;
				pistavec[guardaUltimoIndexPeca] = 0;
				GeraPistaM(index);
				MataPistaF(index);
				centralizarCam = true;
				pecaOver = 0;
			}
		}
		
		public void OrganizarArray()
		{	//solved: Precisa Esvaziar se todos forem zero ou fimcom -1 para não diminuir o vetor no primeiro if
		// With varrerTodoArray set, the whole track shifts left from slot 0. Otherwise it shifts
		// from the cursor. Both rely on a -1 and a null somewhere after the data.
		if(varrerTodoArray)
		{
			varrerTodoArray = false;
		int i = 0;
		while(pistavec[i+1] != -1) // caso o proximo seja -1 para e agora tem que mudar a posição do atual que seria o fim
		{
				pistavec[i] = pistavec[i+1]; //arranjar logica pra isso
			i++;
		}
		pistavec[i] = -1;
		
		i = 0;
			while(pecascolocadas[i+1])// o bloco de organiar pecas raramente funciona com array, ajusta alguns bugs podem ter no ontem caso ele esteja completo, mas não sei pq unificar eles dispensa tudo junto
			{
				// Como modo de arranjo das posições foram decididos pela troca infinitas // caso seja decidida pela soma entaun crie referencia
				pecascolocadas[i] = pecascolocadas[i+1];
				// After a shift, each piece's DataIndex is updated to its new slot, so mouse
				// picking maps back to the right slot.
				tdata = pecascolocadas[i].GetComponent<TrackData>();
				tdata.DataIndex = i;
				i++;
				
			}
			pecascolocadas[i] = null;
			return;
		}
		int j = index;
			while(pecascolocadas[j+1])// o bloco de organiar pecas raramente funciona com array, ajusta alguns bugs podem ter no ontem caso ele esteja completo, mas não sei pq unificar eles dispensa tudo junto
			{
				// Como modo de arranjo das posições foram decididos pela troca infinitas // caso seja decidida pela soma entaun crie referencia
				pecascolocadas[j] = pecascolocadas[j+1];
				tdata = pecascolocadas[j].GetComponent<TrackData>();
				tdata.DataIndex = j;
				j++;
				
			}
			pecascolocadas[j] = null;
		j = index;
		while(pistavec[j+1] != -1) // caso o proximo seja -1 para e agora tem que mudar a posição do atual que seria o fim
		{
				pistavec[j] = pistavec[j+1]; //arranjar logica pra isso
			j++;
		}
		pistavec[j] = -1;
		}
		
		void Voltar()
		{
			// Deleting the only piece, or a negative cursor, rebuilds the track as one straight
			// piece at slot 0.
			if(index == 0 && pistavec[index+1] == -1 || index < 0)
			{
				DestroyImmediate(Paidetodos);
				Paidetodos = new GameObject("Paidetodos");
				pistavec[index] = 0;
				GeraPistaM(index);
				ultimo = guardaUltimoIndexPeca = index = 0;
				return;
			}
			
			deletando = true;// gambi quarentena
			// Deleting the first piece of a longer track shifts everything down and shrinks the
			// tail by one.
			if(index <= 0 && pistavec[index+1] != -1)
			{
				MataPistaF(index);
				varrerTodoArray = true;
				OrganizarArray();
				guardaUltimoIndexPeca--;
				index = ultimo = guardaUltimoIndexPeca;
				EscolheReta();
				centralizarCam = true;
				return;
			}
			////////////////////bloco padrão, deletar ultima peça deu problema pq resgata a ultima referencia de fina antes da ultima instanciada em toda a pista, se for clicado o desfazer tem que auterar a logica
			centralizarCam = true;
            // On a closed track, or at slot 0, nothing more is deleted and no delete is pending.
            if (pistaFechada || index <= 0)
            {
                deletando = false;
                return;
            }
            pecascolocadas[index].SetActiveRecursively(true);
			
			// A piece inside the track is removed and the array is compacted. A tail piece is
			// simply dropped, and the cursor moves back one.
			if(index < ultimo)
			{
				MataPistaF(index);
				
				pistavec[index] = -1;
				
				guardaUltimoIndexPeca--;
				OrganizarArray();
				// aonde parece o erro que a pista termina no infinito ou pode estar na pista fechada, falta de load de referencia de wayline
				modificandoPeca = false;
				
				EscolheReta();
			} 
			else
			{
				DeadPiece = pecascolocadas[index];
				MataPistaF(index);
				pistavec[index] = -1;
				index--;
				guardaUltimoIndexPeca = ultimo = index;
			}
			centralizarCam = true;
			timeSetas = 0;
		}

        void DeleteFromHere()
        {
            // From slot 0 with exactly two pieces, only the second is removed.
            if (index == 0 && pistavec[1] != -1 && pistavec[2] == -1)
            {
                DeadPiece = pecascolocadas[1];
                MataPistaF(1);
                pistavec[1] = -1;
                guardaUltimoIndexPeca = ultimo = index = 0;
                return;
            }
            else if (pistavec[1] == -1 && index == 0)
            {
                guardaUltimoIndexPeca = ultimo = index = 0;
                return;
            }

            // Every piece from the cursor to the first empty slot is destroyed. A straight piece
            // is then placed at the cursor through EscolhePeca.
            for (int i = index; pistavec[i] > -1; i++)
            {
                DestroyImmediate(pecascolocadas[i]);
                pistavec[i] = -1;
            }

            guardaUltimoIndexPeca = ultimo = index;
            entraDel = true;
            EscolhePeca();
            centralizarCam = true;
            timeSetas = 0;
        }

        private void UnlockSet1()
        {
            // The set is bought for 100 through the store. The notification appears only when the
            // purchase succeeds.
            if (editorStore.BuyItem(100))
            {
                panelManager.BringIn("BUYING NOTIFICATION");
            }
        }

        private bool closeAtivo()
        {
            // At least index 4 is needed before closing is possible, so the shortest closable
            // course has four placed pieces before the closing one.
            if (index <= 3)
                return false;

            // The piece before the cursor must exist, because its locator1 is the end that gets
            // compared with the start line.
            if (pistavec[index - 1] == -1)
                return false;

            Transform pontaFinal = pecascolocadas[index - 1].transform.FindChild("locator1");

            //posicao, rotacao

            float dist   = Vector3.Distance(largada.position, pontaFinal.position);
            float angulo = Vector3.Angle(pontaFinal.TransformDirection(Vector3.forward), 
                                         largada.TransformDirection(Vector3.forward));

            // Closing is offered only when the open end lies past the start line on z, within 80
            // units of it, and points within 10 degrees of its forward direction. For example, an
            // end 50 units away at 8 degrees qualifies, but one 90 units away does not.
            if ((pontaFinal.position.z > largada.position.z) && (dist < 80) && (angulo <= 10))
            {
                return true;
            }
            return false;
        }

        private void closeTrack()
        {
            // Piece id 10 is the closing piece. Everything after it is truncated, so 10 is always
            // the last entry of a closed design.
            pistavec[index] = proximapeca = 10;
            for (int i = index + 1; i < pistavec.Length && pistavec[i] != -1; i++)
            {
                pistavec[i] = -1;
            }

            GeraPista = true;
            pistaFechada = true;
            pecascolocadas[ultimo].SetActiveRecursively(true);
            OrganizadorPecas.gameObject.SetActiveRecursively(false);
            botaoCloseTrack.gameObject.SetActiveRecursively(false);
            botaoReopenTrack.gameObject.SetActiveRecursively(true);
            botaoTestTrack.gameObject.SetActiveRecursively(true);
            goToCenterTrack = true;
        }

        private void reopenTrack()
        {
            abrindoPista = true;
            pistaFechada = false;

            if (index > 0)
            {
                // Reopening replaces the closing piece with a copy of the piece before it, or with
                // a straight piece at slot 0, so the track is open again.
                pistavec[index] = proximapeca = pistavec[index - 1];
                GeraPista = true;
            }
            else
            {
                pistavec[index] = proximapeca = 0;
                GeraPista = true;
            }
			EscolheReta();
			OrganizadorPecas.gameObject.SetActiveRecursively(true);
			botaoReopenTrack.gameObject.SetActiveRecursively(false);
			botaoTestTrack.gameObject.SetActiveRecursively(false);
			centralizarCam = true;
			verificaMarcador();
			VerificarSeta();
        }
        
		private void QuitDialog()
		{
			panelManagerPopUp.BringIn("QUIT");
		}
		
		private void ConfirmQuit()
		{
            LoadingManager.nextLevel = GoBackScene;
			Application.LoadLevel(MainScript.loading);
		}
		
		private void CancelQuit()
		{
			panelManagerPopUp.BringIn("EMPTY");
			panelManager.BringIn("EDITOR");
		}
		
        private void LoadSaveDialog()
        {
			centralizarCam = true;
            panelManagerPopUp.BringIn("EDITOR SAVE");
        }
        
        private void SaveDialog()
		{
            // An empty or missing name defaults to "NewTrack1".
            if (Pistanome == null || Pistanome.Length == 0) 
                Pistanome = "NewTrack1";

            pistalabel.Text = Pistanome; 
            panelManagerPopUp.BringIn("SAVE");
		}

		private void SaveConfirm()
		{
            if (pistalabel.Text != null && pistalabel.Text.Length > 0)
            {
                // An existing name asks before overwriting. A new name clears TrackID so it is not
                // confused with a shared track.
                if (PlayerPrefs.HasKey(pistalabel.Text + "_trackInfo"))
                {
                    OverwriteDialog();
                }
                else
                {
                    PistaInfo.TrackID = -1;
                    OverwriteConfirm();
                }
			}
		}
		
		private void LoadDialog()
		{
			listaDePistas.ClearList(true);
			
            var Pistanomes = PlayerPrefsX.GetStringArray("pistaNomes", String.Empty, 0);
                
            // Names are listed in reverse, so the most recently added name appears first.
            for (var i = Pistanomes.Length-1; i>=0; i--)
            {
				UIListItem item = (UIListItem)listaDePistas.CreateItem(itemDaLista, Pistanomes[i]);
				item.Data = Pistanomes[i];
			}

            panelManagerPopUp.BringIn("LOAD");
		}
		
		private void LoadConfirmDialog()
		{
			// This local shadows the static Pistanome and only feeds the dialog text.
			var Pistanome = (string)listaDePistas.SelectedItem.Data;
			loadConfirmDialog.Text = "LOAD TRACK " + Pistanome + "?\nANY UNSAVED ACTIONS\nWILL BE LOST.";
			
			panelManagerPopUp.BringIn("LOAD CONFIRM");
		}
		
		private void LoadConfirm()
		{
			var Pistanome = (string)listaDePistas.SelectedItem.Data;
			// Setting the static name here is what CarregaPistaF reads on the next frame.
			TrackEditor.Pistanome = Pistanome;
	
			index = 0;
			CarregaPista = true;
			
			panelManagerPopUp.BringIn("EMPTY");
			OrganizadorPecas.gameObject.SetActiveRecursively(false);
		}
		
		private void LoadCancel()
		{
			panelManagerPopUp.BringIn("EMPTY");
		}
		
		private void OverwriteDialog()
		{
			panelManagerPopUp.BringIn("SAVE OVERWRITE");
		}
		
		/// <summary>
		/// The save is queued whether or not the track is closed. Only the popup text differs.
		/// </summary>
		private void OverwriteConfirm()
		{
            Pistanome = pistalabel.Text;
			GravaPista = true;
         
            if (!pistaFechada)
            {
                panelManagerPopUp.BringIn("NOT CLOSED");
            }
            else
            {
                panelManagerPopUp.BringIn("TRACK SAVED");
            }
		}
		
		private void OverwriteCancel()
		{
            pistalabel.Text = Pistanome;
			panelManagerPopUp.BringIn("SAVE");
		}
		
		private void HandleEscapeKey()
		{
            switch (panelManagerPopUp.CurrentPanel.name)
			{
			case "EMPTY":
				QuitDialog();
				break;
			case "SAVE OVERWRITE":
				OverwriteCancel();
				break;
            case "EDITOR SAVE":
                panelManagerPopUp.BringIn("EMPTY");
                break;
            case "LOAD":
            case "SAVE":
				panelManagerPopUp.BringIn("EDITOR SAVE");
				break;
			case "LOAD CONFIRM":
				LoadCancel();
				break;
			case "QUIT":
				CancelQuit();
				break;
            case "TIPS":
                panelManager.BringIn("EDITOR");
                
                break;
            }
		}

        void MovimentaTela2D()
        {
            // Mouse handling applies only on platforms other than Android and iPhone.
            if ((Application.platform != RuntimePlatform.Android) && (Application.platform != RuntimePlatform.IPhonePlayer))
            {
	            
	            if (Input.GetMouseButton(0))
				{
	              
	            	
	            	Ray ray = mainCam.camera.ScreenPointToRay(Input.mousePosition);
	                RaycastHit hitInfo = new RaycastHit();
					
					mainTampa.gameObject.SetActiveRecursively(true);
                    if (pistaFechada)
                    {
						deleteTampa.gameObject.SetActiveRecursively(false);
						buttonsTampa.gameObject.SetActiveRecursively(false);
                    }
                    
                    if (!botaoCloseTrack.active)
                        buttonsTampa.gameObject.SetActiveRecursively(false);

                    if (!LastPieceObject.active)
						LastPieceTampa.gameObject.SetActiveRecursively(false);
					
					
	                if (Physics.Raycast(ray, out hitInfo))
	                {
						if((hitInfo.collider.transform.parent != null) && pistaFechada == false)
						{

					        var data = hitInfo.collider.transform.parent.gameObject.GetComponent<TrackData>();
					        if (data != null)
					        {   
								// Clicking another piece while at the tail discards the tail's
								// placeholder piece and steps ultimo back by one.
								if(index == guardaUltimoIndexPeca && index > 0 && data.DataIndex != guardaUltimoIndexPeca)
								{
									DestroyImmediate(pecascolocadas[ultimo]);
									pistavec[ultimo] = -1;
									ultimo--;
									indexAnterior = data.DataIndex;
								}
								centralizarCam = true;
								index = data.DataIndex;
								// The previously selected piece is made fully visible again, so it
								// does not stay hidden mid-blink.
								if(index != indexAnterior)
								{
									pecascolocadas[indexAnterior].SetActiveRecursively(true);							
								}
								
								indexAnterior = index;
					            pistavec[index] = data.pistaVecSelecionada;
					            guardaIdPeca = data.pistaVecSelecionada;
								guardaIndexRevisao = pistavec[index];
								modificando = true;
								pecaOver = guardaIdPeca;
					        }	
							else modificando = false;
						}
		
	                }
				}
				if(Input.GetMouseButton(1))
				{
					pecasTampa.gameObject.SetActiveRecursively(true);
				}
				if(Input.GetMouseButton(2))
				{
					pecasTampa.gameObject.SetActiveRecursively(true);
	            if (Input.GetMouseButtonDown(2))
	                lastTouchPos = Input.mousePosition;
	
	            if (!Input.GetMouseButtonUp(2))
	            {
					
	                var lastTouchRay = mainCam.camera.ScreenPointToRay(lastTouchPos);
	                var curTouchRay = mainCam.camera.ScreenPointToRay(Input.mousePosition);
	
	                RaycastHit hitInfo = new RaycastHit();
	                // Hits on layers 8 and 9 are ignored for panning. A current hit on one of them
	                // aborts the pan for that frame.
	                if (Physics.Raycast(lastTouchRay, out hitInfo) && hitInfo.collider.gameObject.layer != 8 && hitInfo.collider.gameObject.layer != 9)
	                {
	                    lastTouchWorldPos = hitInfo.point;
	                }
	                if (Physics.Raycast(curTouchRay, out hitInfo))
	                {
	                    if (hitInfo.collider.gameObject.layer != 8 && hitInfo.collider.gameObject.layer != 9)
	                    {
	                        curTouchWorldPos = hitInfo.point;
	                    }
	                    else
	                    {
	                        return;
	                    }
	                }
	
	                Vector3 offset = curTouchWorldPos - lastTouchWorldPos;
	                lastTouchPos = Input.mousePosition;
	                // The world-space drag is negated and flattened to x/z, so the camera target
	                // moves against the drag and the ground follows the cursor. With t = 1, the
	                // Lerp simply adds the offset.
	                offset = new Vector3(-offset.x, 0, -offset.z);
	                newTargetCamPos = Vector3.Lerp(newTargetCamPos, newTargetCamPos + offset, 1.0f);
	            }
					
					
				}
            }
        }

        void MovimentaTelaOrbit()
        {
            if ((Application.platform != RuntimePlatform.Android) && (Application.platform != RuntimePlatform.IPhonePlayer))
			{
	            orbitCamScript.orbit_mouse();
			}
			else
			{
				 orbitCamScript.orbit_touch();
			}
        }
}
