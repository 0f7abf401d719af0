/*
 * Runs one HTTP request per instance as a polled state machine. A subclass sets _url, the parser
 * _json and the state REQUEST. The caller then polls IsDone, and each poll runs the subclass's
 * CreateSubmit, which builds and sends the request. When the reply arrives it is parsed into
 * _message and the state moves to finished OK, FAILED or TIMEOUT. CleanAllFields resets everything
 * before the next request.
 */
using System;
using UnityEngine;

public abstract class ServerManager : MonoBehaviour {

	// In seconds
	private static int MAX_REQUEST_TIME = 30;
	
	protected MessageJSON _message;
	protected SMStates transactionState;
	protected ParseJSON _json;
	protected WWWManager _submit;
	protected float _startTime;
	protected String _url;

	public virtual void BeforeParseRequest(byte[] data) {
		return;
	}
	
	/// <summary>
	/// Runs on every poll while a request is pending, so CreateSubmit has to do nothing harmful
	/// when it is called again after the first send.
	/// </summary>
	private void CheckingServerResponse() {
		CreateSubmit();
		if (_submit.IsDone()) {
			if (_submit.GetErrorMsg() == null) {
				byte[] dataBytes = _submit.GetBytes();
				BeforeParseRequest(dataBytes);
				MessageJSON json = _json.Parse(dataBytes);

				if (json != null) {
					_message = json;
					// A parsed reply counts as success only when its error field is 0. A reply
					// that cannot be parsed becomes a synthetic error message that carries the raw
					// body.
					if (_message.error == 0) {
						transactionState = SMStates.TRANSACTION_FINISHED_OK;
					} else {
						transactionState = SMStates.TRANSACTION_FINISHED_FAILED;
					}
				} else {
					_message = new MessageJSON();
					_message.error = 1;
					_message.msgError = "JSON pattern expected: " + _submit.GetContent();
					transactionState = SMStates.TRANSACTION_FINISHED_FAILED;	
				}
			} else {
				print(_submit.GetErrorMsg());
				transactionState = SMStates.TRANSACTION_FINISHED_FAILED;
			}
		} else {
			if (IsReadyToSend() && IsRequestTimeout()) {
				transactionState = SMStates.TRANSACTION_FINISHED_TIMEOUT;
			}
		}
	}
	
	public virtual bool IsReadyToSend() {
		return true;
	}
	
	private bool IsRequestTimeout() {
		return (Time.time - _startTime > MAX_REQUEST_TIME);
	}

	public void CleanAllFields() {
		transactionState = SMStates.INITIAL;
		_submit = null;
		_message = null;
		_json = null;
		_url = null;
		_startTime = 0;
		CleanFields();
	}
	
	public abstract void CreateSubmit();
	
	public abstract void CleanFields();
	
	/// <summary>
	/// IsDone relies on this order: every state declared from TRANSACTION_FINISHED_OK onward counts
	/// as finished.
	/// </summary>
	public enum SMStates {
		INITIAL, REQUEST, REQUEST_DONE, TRANSACTION_FINISHED_OK, TRANSACTION_FINISHED_TIMEOUT, TRANSACTION_FINISHED_FAILED		
	}
	
	private void UpdateTransactionState() {
		switch(transactionState) {
			case SMStates.INITIAL:
				break;
			case SMStates.REQUEST:
			case SMStates.REQUEST_DONE:
				CheckingServerResponse();
				break;
		}
	}
	
	public bool IsDone() {
		UpdateTransactionState();
		if (transactionState == SMStates.INITIAL) {
			return true;
		}
		return transactionState >= SMStates.TRANSACTION_FINISHED_OK;
	}
	
	public MessageJSON GetMessage() {
		if (_message == null) {
			return null;
		}
		return _message;
	}
}
