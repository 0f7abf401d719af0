/*
 * Sends the track-sharing requests: save, update or delete a track, list tracks, rate, download,
 * fetch a track or its image, check versions, and the contest queries. Each public Request method
 * clears the previous request, stores its arguments in fields, picks a URL and a reply parser,
 * sets the state to REQUEST and raises onChangedState. Update then polls the base class every
 * frame. The first poll runs CreateSubmit, which turns the non-null fields into form fields. The
 * form is submitted at once or, when a screenshot is wanted, only after the ScreenShotPNG
 * coroutine has attached the PNG. When the transaction ends, Update raises onChangedState a second
 * time with the final state and message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShareTrackManager : ServerManager {
		
	// Server connection
	private const string REQUEST_SHARE_TRACK_URL = "https://www.tracks-server.example/games/htr/user_tracks/add_track.php";
	private const string REQUEST_LIST_TRACK_URL = "https://www.tracks-server.example/games/htr/user_tracks/list_track.php";
	private const string REQUEST_LIST_TRACK_TO_CONTEST_URL = "https://www.tracks-server.example/games/htr/user_tracks/list_track_to_contest.php";
	private const string REQUEST_RATE_TRACK_URL = "https://www.tracks-server.example/games/htr/user_tracks/rate_track.php";
	private const string REQUEST_DOWNLOAD_TRACK_URL = "https://www.tracks-server.example/games/htr/user_tracks/download_track.php";
	private const string REQUEST_GET_USER_TRACK_URL = "https://www.tracks-server.example/games/htr/user_tracks/get_track.php";
	private const string REQUEST_GET_TRACK_IMAGE_URL = "https://www.tracks-server.example/games/htr/user_tracks/upload/";
	private const string REQUEST_CHECK_UPDATE_TRACK_URL = "https://www.tracks-server.example/games/htr/user_tracks/check_update_track.php";
	private const string REQUEST_SHARE_TRACK_CONTEST_RULES_URL = "https://www.tracks-server.example/games/htr/user_tracks/share_track_contest_rules.php";
	private const string REQUEST_SHARE_TRACK_CONTEST_LIST_URL = "https://www.tracks-server.example/games/htr/user_tracks/share_track_contest_lists.php";
	private const string REQUEST_SHARE_CONTEST_CHECK_TRACK_URL = "https://www.tracks-server.example/games/htr/user_tracks/share_track_contest_check_track.php";
	
	// Action fields included in the request
	public static string FIELD_NAME = "name";
	public static string FIELD_COUNTRY = "country";	// UTF-8 Country
	public static string FIELD_CONTENT = "content";
	public static string FIELD_ACTION = "action";
	public static string FIELD_FILE_UPDATE = "fileUpload";	// image file
	public static string FIELD_CREATED_BY = "createdBy";	// Player name
	public static string FIELD_PLATFORM = "platform"; // Platform being using by the user
	public static string FIELD_VERSION = "version"; // App version
	public static string FIELD_LIST_TYPE = "type"; // Order of the list
	public static string FIELD_VIEW_PAGE = "viewPage"; // ID of page return by server
	public static string FIELD_NEXT_PAGE = "nextPage"; // ID of next page
	public static string FIELD_RATE = "rate"; // Value must be between 0 (min) until 5 (max)
	public static string FIELD_STORE = "store"; // Store from where you downloaded the game: GooglePlay, MacAppStore
	public static string FIELD_TRACK_VERSION = "trackVersion[]";	// Track_Id and version. Example: 25,312;26,546
	public static string FIELD_EMAIL = "email";	// Email register with the game
	public static string FIELD_PARTICIPATING = "participating";	// Participating in the Contest. Values sets: 0 - not participating ; 1 - Participating; 2 - Only track qualifying and participating
	public static string FIELD_CONTEST = "contest";	// Values sets: 0 - not contest ; 1 - Contest; 2 - Only track qualifying and contest
	
	// Types of action
	public enum Action { SAVE, UPDATE, DELETE }	// (0) Save a track	(1) Update a track	(2) Delete a track
	
	/// <summary>
	/// Size in pixels of the uploaded track image; every screenshot is rescaled to this size
	/// whatever the screen size is.
	/// </summary>
	public const int SCREENSHOT_WIDTH = 257;
	public const int SCREENSHOT_HEIGHT = 161;
	
	// Fields
	private Action _userAction;
	private bool _sendingRequest;
	private String _content;
	private String _id;
	private String _name;
	private String _createdBy;
	private String _platform;
	private String _version;
	private String _viewPage;
	private String _nextPage;
	private String _orderTracksBy;
	private String _rate;
	private bool _screenshot;
	private bool _readyToSend;
	private String[] _idTrackVersion;
	private String _store;
	private String _email;
	private String _participating;
	private String _isContest;
	
	public delegate void ChangedEventHandler(SMStates state, MessageJSON message);
	/// <summary>
	/// This event is static, so subscribers hear from every ShareTrackManager instance. Each
	/// request raises it twice: once with REQUEST and a null message, and once with the final
	/// state.
	/// </summary>
	public static event ChangedEventHandler onChangedState;
	
	// Resize a texture
	private Texture2D ResizeTexture(Texture2D tex, int width, int height, int algo) {
		
		Texture2D ret = new Texture2D(width, height);
		// The sampling reads from a copy, and that copy is destroyed before the method returns.
		Texture2D tex1 = (Texture2D)Instantiate(tex, Vector3.zero, Quaternion.identity);
		
		switch (algo) {
			case 1: // Linear
			Color newColor0, newColor1, newColor2, newColor3;
			
			newColor0 = new Color();
			newColor1 = new Color();
			newColor2 = new Color();
			newColor3 = new Color();

			// Calculate scale
			float xScale = tex1.width / (float)width;
			float yScale = tex1.height / (float)height;
	
			// Linear interpolation
			for (int dx = 0; dx < width; dx++) {
				for (int dy = 0; dy < height; dy++) {
					
					// The source coordinate is the target coordinate times the scale. For example,
					// a 1024-wide screen gives xScale 1024/257 ≈ 3.984, so dx=1 maps to 3.984,
					// px=3 and u≈0.984.
					int px = (int)Mathf.Floor(dx * xScale);
					int px2;
					int py = (int)Mathf.Floor(dy * yScale);
					int py2;
					px2 = px+1;
					// On the last row or column there is no neighbour, so the same pixel is used
					// twice; this keeps GetPixel within range.
					if (px2 >= tex1.width) {
						px2 = px;
					}
					py2 = py+1;
					if (py2 >= tex1.height) {
						py2 = py;
					}
					// The fractional parts u and v weight the right and lower neighbours, and u1
					// and v1 weight the pixel itself.
					float u = dx * xScale - px;
					float v = dy * yScale - py;
					float u1 = 1.0f-u;
					float v1 = 1.0f-v;
					
					newColor0 = tex1.GetPixel(px, py);
					newColor1 = tex1.GetPixel(px2, py);
					newColor2 = tex1.GetPixel(px, py2);
					newColor3 = tex1.GetPixel(px2, py2);
					
					// Each channel is blended along x on both rows, then the two results are
					// blended along y.
					float interpolateB = u1*newColor0.b + u*newColor1.b;

					float interpolateB2 = u1*newColor2.b + u*newColor3.b;
					
					float finalB = v1*interpolateB + v*interpolateB2;
					
					
					float interpolateG = u1*newColor0.g + u*newColor1.g;
					


					float interpolateG2 = u1*newColor2.g + u*newColor3.g;


					float finalG = v1*interpolateG + v*interpolateG2;				
				
				
					
					float interpolateR = u1*newColor0.r + u*newColor1.r;

					float interpolateR2 = u1*newColor2.r + u*newColor3.r;
					
					float finalR = v1*interpolateR + v*interpolateR2;
				
				
					// Only red, green and blue are interpolated. The three-argument Color
					// constructor sets alpha to 1.
					ret.SetPixel(dx, dy, new Color(finalR, finalG, finalB));
				}
			}
			
			ret.Apply();
			break;
			default:
			Debug.Log("not implemented");
			break;
		}
		Destroy(tex1);
		return ret;
	}
	
	/// <summary>
	/// Captures the screen for the upload. It raises the pivot's first child camera to depth 1 so
	/// that it draws over the others and stops the track from rotating. It then grabs the frame,
	/// scales it to 257x161, adds it to the form as PNG data, restores the camera and rotation, and
	/// finally marks the request ready to send.
	/// </summary>
	private IEnumerator ScreenShotPNG(String imgName) {
		
		// Rotating the camera to empty posistion
		GameObject pivot = GameObject.Find ("pivot");
		Camera camera3D = null;
		
		if (pivot != null) {
			camera3D = pivot.transform.GetChild(0).GetComponent<Camera>();
			camera3D.depth = 1;
		}
		
		// Find the race track
		GameObject semente = GameObject.Find ("semente");
		PlayerTrackLoad script = null;
		
		if (semente != null) {
			script = semente.GetComponent<PlayerTrackLoad>();
			if (script != null) {
				script.setTrackRotating(false);
			}
		}
		
		// A missing camera or track is only logged, and the capture still goes ahead with whatever
		// the screen shows.
		if (camera3D == null || semente == null) {
			Debug.LogError("Camera ou pista nao foi encontrado na cena");
		}
		
		// ReadPixels has to run after rendering has finished, or it would read an incomplete
		// frame.
		yield return new WaitForEndOfFrame();	
		
		// Screenshot with real information from the current state of game
		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// This reads the whole screen into an RGB texture the same size as the screen.
		tex.ReadPixels(new Rect(0,0,width,height), 0, 0);	
		tex.Apply();	
		
		// Resize the texture to 257x161
		Texture2D tmp = ResizeTexture(tex, SCREENSHOT_WIDTH, SCREENSHOT_HEIGHT, 1);
		
		// Encode the texture
		byte[] bytes = tmp.EncodeToPNG();
		Destroy(tex);
		Destroy(tmp);
		
		// Send screenshot to the server
		_submit.AddBinaryField(FIELD_FILE_UPDATE, bytes, imgName+".png", "image/png");
		
		// Rotating the camera to default posistion
		if (camera3D != null) {
			camera3D.depth = -100;
		}
		
		if (script != null) {
			script.setTrackRotating(true);
		}
		
		// With this flag set, the next CreateSubmit call (the next poll) performs the actual
		// Submit.
		_readyToSend = true;
	}
	
	/// <summary>
	/// The first call builds the request. Every call then submits if the request is ready and
	/// clears the flag, so the request goes out only once while later polls only wait for the
	/// reply.
	/// </summary>
	public override void CreateSubmit() {
		
		if (_submit == null) {
			// Append the nonce
			String nonce = HTRUtils.Md5Sum(HTRUtils.GetRandomCoseno());
			_submit = new WWWManager(_url, false);
			_submit.AddField(ParseJSON.FIELD_HASH, nonce);
			
			// UUID is used by Identifier for unixes devices. (Unity 4.x)
			string identifier = SystemInfo.deviceUniqueIdentifier;
			_submit.AddField(ParseJSON.FIELD_IDENTIFIER, identifier);
			
			// Necessary fields
			_submit.AddField(FIELD_ACTION, (int)_userAction);
			
			// Optional fields
			if (_id != null) {
				_submit.AddField(ParseJSON.FIELD_ID, _id);
			}
			
			if (_content != null) {
				_submit.AddField(FIELD_CONTENT, _content);
			}
			
			if (_name != null) {
				_submit.AddField(FIELD_NAME, _name);
			}
			
			if (_createdBy != null) {
				_submit.AddField(FIELD_CREATED_BY, _createdBy);
			}
			
			if (_platform != null) {
				_submit.AddField(FIELD_PLATFORM, _platform);
			}
			
			if (_version != null) {
				_submit.AddField(FIELD_VERSION, _version);
			}
			
			if (_orderTracksBy != null) {
				_submit.AddField(FIELD_LIST_TYPE, _orderTracksBy);
			}
			
			if (_nextPage != null) {
				_submit.AddField(FIELD_NEXT_PAGE, _nextPage);
			}
			
			if (_viewPage != null) {
				_submit.AddField(FIELD_VIEW_PAGE, _viewPage);
			}
			
			if (_rate != null) {
				_submit.AddField(FIELD_RATE, _rate);
			}
			
			if (_store != null) {
				_submit.AddField(FIELD_STORE, _store);
			}
			
			if (_email != null) {
				_submit.AddField(FIELD_EMAIL, _email);
			}
			
			if (_participating != null) {
				_submit.AddField(FIELD_PARTICIPATING, _participating);
			}

			if (_isContest != null) {
				_submit.AddField(FIELD_CONTEST, _isContest);
			}			
			
			// The same field name is added once per element, so each track and version pair
			// reaches the server as one entry of an array.
			if (_idTrackVersion != null) {
				for (int i = 0; i < _idTrackVersion.Length; i++) {
					_submit.AddField(FIELD_TRACK_VERSION, _idTrackVersion[i]);
				}
			}
			
			// With a screenshot, the submit is deferred until the coroutine sets _readyToSend.
			// Without one, the request is ready immediately.
			if (_screenshot) {
				StartCoroutine(ScreenShotPNG(identifier + "_" + _name));
			} else {
				_readyToSend = true;
			}
		}
		if (_submit != null && _readyToSend) {
			// The start time is taken when the request is actually sent.
			_startTime = Time.realtimeSinceStartup;
			_submit.Submit();
			_readyToSend = false;
		}
	}
	
	/// <summary>
	/// The base class checks for a timeout only while this returns true.
	/// </summary>
	public override bool IsReadyToSend() {
		// Blocking HTTP Get until will be ready to send the request
		return _readyToSend;
	}
	
	/// <summary>
	/// Returns every request field to its empty default. CleanAllFields calls this before each new
	/// request, so values from an earlier request never leak into the next form.
	/// </summary>
	public override void CleanFields() {
		_userAction = Action.SAVE;
		_content = null;
		_name = null;
		_createdBy = null;
		_platform = null;
		_version = null;
		_id = null;
		_orderTracksBy = null;
		_viewPage = null;
		_nextPage = null;
		_rate = null;
		_screenshot = false;
		_readyToSend = false;
		_idTrackVersion = null;
		_store = null;
		_sendingRequest = false;
		_email = null;
		_participating = null;
		_isContest = null;
	}
	
	/// <summary>
	/// Saves, updates or deletes a shared track according to the action, optionally uploading a
	/// screenshot, and its reply is parsed by the share-track parser.
	/// </summary>
	public void RequestShareTrack(Action action, String trackID, String createdBy, String trackName, String track,
								  String platform, String version, String store, bool screenshot, String participating) {
		CleanAllFields();
		
		// Save
		_json = new RequestShareTrackParseJSON();
		_id = trackID;
		_name = trackName;
		_content = track;
		_userAction = action;
		_createdBy = createdBy;
		_platform = platform;
		_version = version;
		_store = store;
		_screenshot = screenshot;
		_participating = participating;
		
		_url = REQUEST_SHARE_TRACK_URL;
		// Setting REQUEST is what makes the base class start calling CreateSubmit on the next
		// poll.
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			// _message was just cleared, so listeners receive a null message with the REQUEST
			// state.
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Fetches one page of tracks. The view page, next page and ordering are passed through to the
	/// server as given.
	/// </summary>
	public void RequestListTrack(String viewPage, String nextPage, String orderBy, String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestListTrackParseJSON();
		_nextPage = nextPage;
		_viewPage = viewPage;
		_orderTracksBy = orderBy;
		_platform = platform;
		_version = version;
		
		_url = REQUEST_LIST_TRACK_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// The same as RequestListTrack, plus the participating filter, sent to the contest list
	/// endpoint.
	/// </summary>
	public void RequestListTrackToContest(String viewPage, String nextPage, String orderBy, String participating, String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestListTrackParseJSON();
		_nextPage = nextPage;
		_viewPage = viewPage;
		_orderTracksBy = orderBy;
		_platform = platform;
		_version = version;
		_participating = participating;
		
		_url = REQUEST_LIST_TRACK_TO_CONTEST_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Lists qualifying tracks, with paging but no ordering field.
	/// </summary>
	public void RequestListTrackQualifiers(String viewPage, String nextPage, String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestListTrackParseJSON();
		_nextPage = nextPage;
		_viewPage = viewPage;
		_platform = platform;
		_version = version;
		
		_url = REQUEST_SHARE_TRACK_CONTEST_LIST_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Rates a track. The contest flag is sent as the contest field, and the reply uses the
	/// share-track parser.
	/// </summary>
	public void RequestRateTrack(String trackID, String rate, String platform, String version, String contest) {
		
		CleanAllFields();
		
		_json = new RequestShareTrackParseJSON();
		_id = trackID;
		_rate = rate;
		_platform = platform;
		_version = version;
		_isContest = contest;
		
		_url = REQUEST_RATE_TRACK_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Downloads a track by ID, and the reply uses the share-track parser.
	/// </summary>
	public void RequestDownloadTrack(String trackID, String platform, String version, String contest) {
		
		CleanAllFields();
		
		_json = new RequestShareTrackParseJSON();
		_id = trackID;
		_platform = platform;
		_version = version;
		_isContest = contest;
		
		_url = REQUEST_DOWNLOAD_TRACK_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Fetches one track by ID, and its reply is parsed with the list parser.
	/// </summary>
	public void RequestGetUserTrack(String trackID, String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestListTrackParseJSON();
		_id = trackID;
		_platform = platform;
		_version = version;
		
		
		_url = REQUEST_GET_USER_TRACK_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// The image name is appended to the upload folder URL. No request-specific fields are set, so
	/// the form carries only the hash, identifier and action 0.
	/// </summary>
	public void RequestGetTrackImage(String trackImageName) {
		
		CleanAllFields();
		
		_json = new RequestTrackImageParseJSON();
		
		_url = REQUEST_GET_TRACK_IMAGE_URL + trackImageName;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Each array element becomes its own trackVersion[] field, so an empty array sends none.
	/// </summary>
	public void RequestCheckTrackVersions(String[] idTrackWithVersion, String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestListTrackParseJSON();
		_platform = platform;
		_version = version;
		_idTrackVersion = idTrackWithVersion;
		
		_url = REQUEST_CHECK_UPDATE_TRACK_URL;
		transactionState = SMStates.REQUEST;

		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Requests the contest rules and sends the given email.
	/// </summary>
	public void RequestShareTrackContestRules(String email, String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestShareTrackContestRulesJSON();
		_platform = platform;
		_version = version;
		_email = email;
		
		_url = REQUEST_SHARE_TRACK_CONTEST_RULES_URL;
		transactionState = SMStates.REQUEST;
		
		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Checks the contest track status, sending only platform and version.
	/// </summary>
	public void RequestCheckTrackContest(String platform, String version) {
		
		CleanAllFields();
		
		_json = new RequestCheckTrackContestParseJSON();
		_platform = platform;
		_version = version;
		
		_url = REQUEST_SHARE_CONTEST_CHECK_TRACK_URL;
		transactionState = SMStates.REQUEST;

		// Callback
		_sendingRequest = true;
		if (onChangedState != null) {
			onChangedState(transactionState, _message);	
		}
	}
	
	/// <summary>
	/// Polls once per frame. The flag makes sure the completion event fires only once per request,
	/// even though IsDone keeps returning true afterwards.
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
