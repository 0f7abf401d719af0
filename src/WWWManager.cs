/*
 * Wraps a WWW request. Normal mode collects fields into a form and POSTs it. Debug mode has no
 * form, so fields are appended to the URL as a query string and Submit sends a GET.
 */
using UnityEngine;
using System;
using System.Text;

public class WWWManager {
	
	private WWW _connection;
	private WWWForm _form;
	private String _url;
	private bool _debugMode;
	
	public WWWManager(String url, bool debug) {
		_url = url;
		_debugMode = debug;
		if (!debug) {
			_form = new WWWForm();
		}
	}
	
	public bool IsDone() {
		if (_connection != null) {
			return _connection.isDone;
		}
		return false;
	}
	
	public String GetErrorMsg() {
		if (_connection != null) {
			return _connection.error;
		}
		return null;
	}
	
	public byte[] GetBytes() {
		if (_connection != null) {
			return _connection.bytes;
		}
		return null;
	}
	
	public String GetContent() {
		if (_connection != null) {
			return Encoding.UTF8.GetString(_connection.bytes);
		}
		return null;
	}
	
	public void AddField(String field, String value) {
		if (_form != null) {
			_form.AddField(field, value);
		} else {
			// Fields are joined into a query string. For example, a URL "u" gives "u?a=1", then
			// "u?a=1&b=2".
			int q_pos = _url.IndexOf("?");
			if (q_pos < 0) {
				_url = _url + "?";
			} else {
				_url = _url + "&";
			}
			_url = _url + field + "=" + WWW.EscapeURL(value);
		}
	}
	
	public void AddField(String field, int value) {
		// The value is escaped here and again by the string overload in debug mode; digits are
		// unchanged either way.
		AddField(field, WWW.EscapeURL(value.ToString()));
	}
	
	public void AddBinaryField(String field, byte[] contents, String fileName, String mimeType) {
		// There is no form in debug mode, so binary data is dropped there.
		if (_form != null) {
			_form.AddBinaryData(field, contents, fileName, mimeType);
		}
	}
	
	/// <summary>
	/// Any previous connection is disposed first, so calling this again restarts the request.
	/// </summary>
	public void Submit() {
		if (_connection != null) {
			_connection.Dispose();
			_connection = null;
		}
		if (_form != null) {
			_connection = new WWW(_url, _form);
		} else {
			_connection = new WWW(_url);
		}	
	}
	
}
