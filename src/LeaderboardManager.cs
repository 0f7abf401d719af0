/*
 * Runs one leaderboard request at a time as a polled state machine on a single shared instance. A
 * caller gets the instance, calls Leaderboard with a track and best lap to reset the fields and
 * enter the LEADERBOARD state, then calls GetTransactionState repeatedly. In that state each poll
 * sends the request once, then checks whether it has finished or has run past MAX_REQUEST_TIME
 * seconds. On success the response text is parsed into Record objects, which GetLeaderboard
 * returns.
 */
using UnityEngine;
using System.Collections;

public class LeaderboardManager {
	
	private const string LEADERBOARD_URL 	= "https://www.racing-scores.example/games/htr/leaderboard/smLeaderboard_htr_plus_pc_mac.php";
	
	public enum SMStates {
		INITIAL,
		LEADERBOARD,
		TRANSACTION_FINISHED_OK,
		TRANSACTION_FINISHED_NOK,
		TRANSACTION_FINISHED_TIMEOUT,
		TRANSACTION_FINISHED_FAILED,
		TRANSACTION_FINISHED_INVALID_INPUT,
		TRANSACTION_FINISHED_INVALID_HASH
	}
	
    public static string FIELD_ERROR = "error";   
    public static string FIELD_IDENTIFIER = "identifier";   
    public static string FIELD_TRACK 	 = "track";   
    public static string FIELD_SCORE 	 = "score";   
    public static string FIELD_HASH 	 = "hash";   
    public static string FIELD_PLATAFORMA = "plataforma";
	private static int MAX_REQUEST_TIME = 10;
	private static LeaderboardManager _instance;
	private static string PROTO_END = "#end#";
	
	private SMStates transactionState;
	 
   	private WWWManager  _submit;
	
	private string _track;
	private string _score;
	
    private LeaderboardManager() 
    {
		_leaderboard = new ArrayList();
		_submit = null;
		_track = null;
    	_score = null;
    	transactionState = SMStates.INITIAL;
    }
    
    /// <summary>
    /// Cuts the content at each PROTO_END and splits each piece on ';' into trimmed field=value
    /// pairs for Record.PopulateObject. Any text after the last terminator is dropped, and null
    /// content or content with no terminator gives an empty list. For example,
    /// "a=1;b=2#end#c=3#end#" yields two records.
    /// </summary>
    private ArrayList ParseLeaderboardRequest(string content)
    {
    	ArrayList ret = new ArrayList();
    	if(content != null)
    	{			
    		int idx = content.IndexOf(PROTO_END);
    		while(idx >= 0)
    		{
    			string m = content.Substring(0, idx);    			
    			Record r = new Record();
    			foreach(string a in m.Split(';'))
    			{
    				int splitPos = a.IndexOf('=');
    				// A piece with no '=' is skipped, so empty pieces from a trailing ';' add no
    				// field.
    				if(splitPos >= 0)
    				{
    					string field =a.Substring(0, splitPos).Trim();	
    					string data = a.Substring(splitPos+1).Trim();
    					r.PopulateObject(field,data);
    				}
    			}   	
    			ret.Add(r);

    			content = content.Substring(idx + PROTO_END.Length);
    			idx = content.IndexOf(PROTO_END);
    		}
    	}    
    	return ret;
	}
	
	private void CheckingLeaderboard()
	{
		// CreateSubmit builds a request only when none is pending, so later polls reuse the one
		// already in flight.
		CreateSubmit(LEADERBOARD_URL);
		
		if(_submit.IsDone())
		{
			if (_submit.GetErrorMsg() == null) 
			{
				_leaderboard 	  = ParseLeaderboardRequest(_submit.GetContent());				
				transactionState = SMStates.TRANSACTION_FINISHED_OK;
			} 
			else 
			{				
				transactionState = SMStates.TRANSACTION_FINISHED_NOK;
			}
			// Clearing the request after it finishes lets the next Leaderboard call start a new
			// one.
			_submit = null;			
		}
		else
		{
			if(IsRequestTimeout())
			{
				transactionState = SMStates.TRANSACTION_FINISHED_TIMEOUT;
				_submit = null;		
			}
		}
	}
	
	public float _startTime;

	private ArrayList _leaderboard;
	
	/// <summary>
	/// Example: a request sent at 5.0s has timed out at 15.5s, because 10.5 is greater than 10; at
	/// exactly 15.0s it has not.
	/// </summary>
	private bool IsRequestTimeout()
	{
		return (Time.realtimeSinceStartup - _startTime) > MAX_REQUEST_TIME;
	}
	
	private void CreateSubmit(string url)
	{
	    if(_submit == null)
		{
	   		_submit = new WWWManager(url, true);	
	   		// Each value is URL-escaped and then passed through HTRUtils.Encrypt; the platform
	   		// value on the later line is not escaped.
	   		_submit.AddField(FIELD_IDENTIFIER, HTRUtils.Encrypt(WWW.EscapeURL(SystemInfo.deviceUniqueIdentifier)));   
			_submit.AddField(FIELD_HASH, HTRUtils.Encrypt(WWW.EscapeURL(HTRUtils.Md5Sum("HASH_SECRET_PLACEHOLDER"))));   
	   		
	   		// The track and score fields are left out of the request when they are null.
	   		if(_track != null)
	   		{	
	   			_submit.AddField(FIELD_TRACK,    HTRUtils.Encrypt(WWW.EscapeURL(_track)));   
			}		
			if(_score != null)
			{
				_submit.AddField(FIELD_SCORE, 	 HTRUtils.Encrypt(WWW.EscapeURL(_score)));   
			}  

	   		_submit.AddField(FIELD_PLATAFORMA,HTRUtils.Encrypt(MainScript.PLATFORM)); 
	   		// The start time is taken just before sending, so the timeout is measured from the
	   		// send.
	   		_startTime = Time.realtimeSinceStartup;
	    	_submit.Submit();
	    }
	}
	
	private void CleanAllFields()
	{
		_submit = null;
		_track = null;
    	_score = null;
    	_leaderboard.Clear();
	}
	 
	/**
	 * Returns singleton instance of LeaderboardManager.
	 */
	public static LeaderboardManager GetInstance() {
		
		if (_instance == null) {		
			_instance = new LeaderboardManager();		
		}
		
		return _instance;
	}
	
	/**
	 * Create leaderboard of track or general leaderboard.
	 * 
	 */
    public void Leaderboard(string track, string bestLap)
    {
    	// This already empties the list and drops any pending request, so no earlier result
    	// carries over.
    	CleanAllFields();
    	_leaderboard.Clear();
    	transactionState = SMStates.INITIAL;
    	_track = track;
    	_score = bestLap;
    		
    	transactionState = SMStates.LEADERBOARD;
    }
    
    public SMStates GetTransactionState() 
    {
    	// Only LEADERBOARD makes progress; every finished state is returned unchanged until
    	// Leaderboard is called again.
    	switch (transactionState) {
    		case SMStates.INITIAL: {
    			break;
    		}

    		case SMStates.LEADERBOARD: {
    			CheckingLeaderboard ();
    			break;
    		}
     	}
     	
     	return transactionState;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so the next Leaderboard call empties it.
    /// </summary>
    public ArrayList GetLeaderboard() 
    {
    	return _leaderboard;
    }
    
}    
