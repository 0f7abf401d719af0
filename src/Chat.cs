/*
 * pressbutonsend sends the input text to every peer by buffered RPC, so later joiners also receive
 * it; SendMessage puts each message on top.
 */
using UnityEngine;

public class Chat : MonoBehaviour
{
    public UITextField Janeladochat;
    public UITextField inputdochat;	

void Start ()
{
}
void Update ()
{
}

private void  pressbutonsend (){
string text=inputdochat.Text; 
networkView.RPC("SendMessage",RPCMode.AllBuffered,MainScript.PlayerName + ": " + text);
inputdochat.Text="";

	}	
	
    [RPC]
    void SendMessage(string message)
    {
        Janeladochat.Text=message +"\n"+ Janeladochat.Text;
    }

	
}
