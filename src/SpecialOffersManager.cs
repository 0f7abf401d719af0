/*
 * Fetches special offers with a single form POST. RequestSpecialOffer resets the state and stores
 * platform and version. The first poll of IsDone through Update runs CreateSubmit, which builds
 * the form and submits it immediately. Because IsReadyToSend keeps its base value of true, the
 * base class ends the transaction as TIMEOUT once more than 30 seconds have passed without a
 * reply.
 */
using UnityEngine;
using System;

public class SpecialOffersManager : ServerManager {
	
	private const string REQUEST_SPECIAL_OFFER_URL = "http://192.168.0.105:8080/games/htr/special_offers/special_offers.php";
	
	// Fields
	private bool _sendingRequest;
	private String _platform;
	private String _version;
	
	// Action fields included in the request
	public static string FIELD_PLATFORM = "platform"; // Platform being using by the user
	public static string FIELD_VERSION = "version"; // App version
	
	public delegate void ChangedEventHandler(SMStates state, MessageJSON message);
	public static event ChangedEventHandler onChangedState;
	
	/// <summary>
	/// This builds and sends the request in the same call; the null check keeps later polls from
	/// sending it again.
	/// </summary>
	public override void CreateSubmit() {
		
		if (_submit == null) {
			// Append the nonce
			String nonce = HTRUtils.Md5Sum(HTRUtils.GetRandomCoseno());
			_submit = new WWWManager(_url, false);
			_submit.AddField(ParseJSON.FIELD_HASH, nonce);
			_submit.AddField(ParseJSON.FIELD_IDENTIFIER, SystemInfo.deviceUniqueIdentifier);
			// The store field is always sent with this fixed value.
			_submit.AddField("store", "MacAppStore");
			
			// Necessary fields
			if (_platform != null) {
				_submit.AddField(FIELD_PLATFORM, _platform);
			}
			
			if (_version != null) {
				_submit.AddField(FIELD_VERSION, _version);
			}
			
			// Time.time matches the clock the base class uses for its 30-second timeout.
			_startTime = Time.time;
			_submit.Submit();
		}
	}
	
	public override void CleanFields() {
		_platform = null;
		_version = null;
		_sendingRequest = false;
	}
	
	public void RequestSpecialOffer(String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestSpecialOfferParseJSON();	
		_platform = platform;
		_version = version;
		
		_url = REQUEST_SPECIAL_OFFER_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// This raises the event with the final state exactly once per request.
	/// </summary>
	public void Update() {
		if (_sendingRequest && IsDone()) {
			_sendingRequest = false;
			// Callback
			if (onChangedState != null) {
				onChangedState(transactionState, _message);	
			}
		}
	}
	
}
