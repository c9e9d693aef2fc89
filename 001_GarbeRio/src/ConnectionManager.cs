/*
 * A persistent Unity singleton that sends HTTP requests to a game server and returns the results
 * through delegates. Queued ConnectionRequest objects run one at a time from the front of a buffer
 * on each Update. An Inactive head is sent. A Failed head is either retried after a short delay or
 * marked Complete, and a Complete head is removed so the next one can start. Direct Send/Connect
 * calls skip the queue and invoke their callback once the WWW finishes. Polling re-queues one
 * stored request about once per interval, and only after the previous reply has been handled.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ConnectionManager : MonoBehaviour
{
	private const string URL_HTTP = "http://";
	private const string URL_HTTPS = "https://";
	private const string URL_FILE = "file://";

	private const bool USE_DOMAIN_NAME = true;

	private const string SSL_USERNAME = "U1NMX1VTRVJOQU1F";
	private const string SSL_PASSWORD = "U1FFX9JFC8LCM6GC";


	private const string URL_DOMAIN = "www.game-server.example";
	private const string URL_IP_ADDRESS = "203.0.113.10";
	private const string URL_SERVER_PATH = "EoServerAlt/Default.aspx";

	/// <summary>
	/// Environment variable that points every request at another server, scheme included (for
	/// example http://127.0.0.1:8080/). Unset, the constants above are used.
	/// </summary>
	private const string SERVER_URL_SETTING = "GARBERIO_SERVER_URL";

	private const string URL_CARD_XML_PATH = "EoServerAlt/xml/";
	private const string CARD_XML_FILENAME = "cards.xml";

	private const int CONNETION_LOST_POLL_COUNT = 3;
	private const float POLL_INTERVAL = (1.0f);
	private const float RESEND_WAIT_FOR_SECONDS = (0.5f);

	public static string ConnectionFailedError = "Unable to connect server";
	public static int _SessionId = -1;

	static private ConnectionManager _instance = null;
	static public ConnectionManager Instance
	{
		get
		{
			// Builds the GameObject and component on first access; Awake then keeps that object
			// alive across scene loads.
			if (_instance == null)
				_instance = new GameObject("_ConnectionManager").AddComponent<ConnectionManager>();
			return _instance;
		}
	}

	private bool pollServer = false;
	private ConnectionRequest pollRequest;
	private float pollTimer = 0;
	/// <summary>
	/// Set while the poll request is queued or in flight. PollCheck neither counts down nor queues
	/// another poll until PollReply or StopPoll clears it.
	/// </summary>
	private bool pollWaitingReply = false;

	/// <summary>
	/// Starts at 1 and rises by one per buffered request, so a re-queued poll request gets a fresh
	/// id each time.
	/// </summary>
	private int requestId = 1;

	private List<ConnectionRequest> requestBuffer = new List<ConnectionRequest>();

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	static public void ResetSession()
	{
		 _SessionId = -1;
	}

	void OnApplicationQuit( )
	{
		// Clearing the static reference means a later Instance access builds a new object rather
		// than returning the destroyed one.
		_instance = null;
		Destroy( gameObject );
	}

	void Update()
	{
		BufferCheck();
		PollCheck();
	}

	void BufferCheck()
	{
		if (requestBuffer.Count == 0)
			return;

		// Only the head is examined, so requests run strictly in order; anything behind an Active
		// or Waiting head waits.
		ConnectionRequest request = requestBuffer[ 0 ];
		switch (request.Status)
		{
			case ConnectionStatus.Active:
				break;
			case ConnectionStatus.Inactive:
				SendConnectionRequest( request );
				break;
			case ConnectionStatus.Complete:
				requestBuffer.RemoveAt( 0 );
				break;
			case ConnectionStatus.Failed:
				// StartCoroutine runs ResendConnectionRequest up to its first yield at once,
				// setting the status to Waiting, so later frames do not start a second resend.
				if (request.Reconnect())
					StartCoroutine( ResendConnectionRequest( request, RESEND_WAIT_FOR_SECONDS ) );
				else
				{
					// Giving up marks the request Complete, so the next Update removes it and the
					// queue moves on.
					request.Status = ConnectionStatus.Complete;
				}
				break;
			case ConnectionStatus.Waiting:
				break;
			default:
				throw new Exception( "Missing status on ConnectionRequest" );
		}
	}

	public void RemoveRequestFromBuffer( ConnectionRequest request )
	{
		requestBuffer.Remove( request );
	}

	public void ClearBuffer( )
	{
		requestBuffer.Clear( );
	}

	void PollCheck()
	{
		if ( pollServer && !pollWaitingReply )
		{
			// Example: pollTimer starts at 0, so the first poll goes out on the first Update after
			// StartPoll. After a reply, it counts 1.0 s down again. StopPoll resets it to 1.0, so
			// after a restart the first poll waits about a second.
			if ( pollTimer <= 0 )
			{
				pollTimer = POLL_INTERVAL;
				PollServer( );
			}
			else
			{
				pollTimer -= Time.deltaTime;
			}
		}
	}

	public void AddRequestToBuffer( ConnectionRequest request )
	{
		request.RequestId = requestId;
		requestBuffer.Add( request );
		requestId++;
	}

	IEnumerator ResendConnectionRequest( ConnectionRequest request, float waitForSeconds )
	{
		request.Error = null;
		request.Status = ConnectionStatus.Waiting;
		yield return new WaitForSeconds( waitForSeconds );
		// The request stays at the buffer head while it resends, so the queue behind it keeps
		// waiting.
		ConnectServer( request );
	}

	public void SendConnectionRequest( ConnectionRequest request )
	{
		ConnectServer(request);
	}

	public void SendRequest( DelegateWWW callback, Protocol protocol )
	{
		ConnectServer( callback, CreateUrl( protocol ) );
	}

	public void SendForm( DelegateWWW callback, Protocol protocol, WWWForm form )
	{
		ConnectServer( callback, CreateUrl( protocol ), form );
	}

	public void ConnectServer( DelegateWWW callback, string url )
	{
		WWW www = new WWW(url);
		StartCoroutine( Download( callback, www ) );
	}

	public void ConnectServer(DelegateWWW callback, string url, WWWForm form)
	{
		WWW www = new WWW(url, form);
		StartCoroutine(Download(callback, www));
	}

	public void ConnectServer( DelegateWWW callback, string url, byte[] postData )
	{
		WWW www = new WWW( url, postData );
		StartCoroutine( Download( callback, www ) );
	}

	public void ConnectServer(DelegateWWW callback, string url, byte[] postData, Hashtable headers)
	{
		WWW www = new WWW(url, postData, headers);
		StartCoroutine(Download(callback, www));
	}


	public void ConnectServer( ConnectionRequest request ) // overloaded 
	{
		// A new WWW is built on every send, so a retry posts the request's form again.
		request.Www = CreateWWWFromRequest( request );
		request.Status = ConnectionStatus.Active;
		StartCoroutine( Download( request ) );
	}

	IEnumerator Download( DelegateWWW callback, WWW www )
	{
		yield return www;
		if (www.error != null)
		{
			Debug.Log( "Connection error: " + www.error );
		}
		callback( www );
	}

	IEnumerator Download( ConnectionRequest request )
	{
		yield return request.Www;
		if (request.Www.error != null)
		{
			request.ConnectionFailed();
			Debug.Log( "Connection error: " + request.Www.error + " failcount: " + request.ConnectionFailCount + " try reconnect: " + request.TryReconnect);
			// When Reconnect() allows no further attempt, the failure is handed to
			// MessageReplyHandler.
			if (!request.Reconnect())
				MessageReplyHandler._ConnectionFailed( request );
		}
		else
		{
			request.Status = ConnectionStatus.Complete;
			request.Error = null;
			// Resetting the delegate index before fetching makes each completion start at the
			// first delegate in the chain. For a poll request, that is PollReply, added at index
			// 0.
			request.ResetNextDelegateIndex( );
			DelegateRequest del = (DelegateRequest) request.GetNextDelegate( typeof (DelegateRequest) );
			del(request);
		}
	}

	IEnumerator Download( DelegateXml del, WWW www )
	{
		yield return www;
		if (www.error != null)
		{
 			Debug.Log( "Connection failed" );
		}
		del( www.error, www.text );
	}

	public WWW CreateWWWFromRequest( ConnectionRequest request )
	{
		WWW www;
		
		string url = CreateUrl( request.Protocol );
		WWWForm form = request.Form;

		// The Https branch reads form.headers and form.data, so an Https request needs a non-null
		// Form. It sends a Basic Authorization header: base64 of "user:password" built from the
		// decoded constants.
		if ( request.Protocol == Protocol.Https )
		{
			Hashtable headers = form.headers;
			byte[] data = form.data;
			// https does not support WWWForm so lets 
			// create a authorization string and manually add post data
			headers["Authorization"] = "Basic " + Cryptography.EncodeBase64( Cryptography.DecodeBase64( SSL_USERNAME ) + ":" + Cryptography.DecodeBase64( SSL_PASSWORD ) );
			
			www = new WWW( url, data, headers );
		}
		else if ( form != null )
		{
			www = new WWW( url, form );
		}
		else
		{
			www = new WWW( url );
		}
		return www;
	}

	public string CreateUrl( Protocol protocol )
	{
		string url = ServerUrlSetting();
		if ( url == null )
			url = GetProtocolString( protocol ) + URL_DOMAIN + "/";
		url += URL_SERVER_PATH;
		
		return url;
	}

	public void GetCardXML(DelegateXml del)
	{
		StartCoroutine(Download(del, CardXMLWWW()));
	}

	public WWW CardXMLWWW()
	{
		return new WWW( CardXMLUrl( ) );
	}

	public string CardXMLUrl()
	{
		string url = ServerUrlSetting();
		if ( url == null )
			url = URL_IP_ADDRESS + "/";
		url += URL_CARD_XML_PATH + CARD_XML_FILENAME;

		return url;
	}
	
	/// <summary>
	/// The server address of the setting, ending in '/', or null when it is not set.
	/// </summary>
	static string ServerUrlSetting()
	{
		string server = Environment.GetEnvironmentVariable( SERVER_URL_SETTING );
		if ( string.IsNullOrEmpty( server ) )
			return null;
		return server.TrimEnd( '/' ) + "/";
	}

	public string GetProtocolString( Protocol protocol )
	{
		string protocolString = URL_HTTP;

		switch ( protocol )
		{
			case Protocol.Http :
				protocolString = URL_HTTP;
				break;
			case Protocol.Https :
				protocolString = URL_HTTPS;
				break;
			case Protocol.File :
				protocolString = URL_FILE;
				break;
			default :
				break;
		}
		
		return protocolString;
	}

	public void StartPoll( ConnectionRequest request )
	{
		DelegateRequest pollReply = new DelegateRequest(PollReply);
		// PollReply is added at index 0, so it handles the reply first and then forwards it to the
		// next delegate in the request's chain.
		request.AddDelegate( pollReply, 0 );
		pollRequest  = request;
		pollServer = true;
	}

	public void StopPoll()
	{
		pollServer = false;
		// Dropping the request from the buffer stops any queued resend from reaching the head.
		RemoveRequestFromBuffer(pollRequest);
		pollRequest = null;
		pollWaitingReply = false;
		pollTimer = POLL_INTERVAL;
	}

	// handlers

	private void PollServer( )
	{
		//resend poll request
		if ( pollRequest == null )
		{
			StopPoll();
			return;
		}
		
		pollWaitingReply = true;
		// Resetting to Inactive lets BufferCheck send the same request again once it reaches the
		// buffer head.
		pollRequest.Status = ConnectionStatus.Inactive;
		AddRequestToBuffer( pollRequest );
	}

	void PollReply( ConnectionRequest request )
	{
		DelegateRequest del = (DelegateRequest) request.GetNextDelegate(typeof(DelegateRequest));
		del(request); // call the assigned delegate for this poll request
		// Cleared only after the forwarded delegate returns, so the next interval is counted from
		// the end of reply handling.
		pollWaitingReply = false;
	}

	void ConnectionLost()
	{
		// Stops polling but keeps pollRequest, unlike StopPoll, which also clears it and removes
		// it from the buffer.
		pollServer = false;
		pollWaitingReply = false;
	}

	//static
	static public void _AddRequestToBuffer( ConnectionRequest request )
	{
		// The static wrappers go through Instance, so the first call creates the manager if it
		// does not exist yet.
		Instance.AddRequestToBuffer( request );
	}
	
	static public void _SendConnectionRequest( ConnectionRequest request )
	{
		Instance.SendConnectionRequest( request );
	}

	static public void _SendRequest( DelegateWWW callback, Protocol protocol )
	{
		Instance.SendRequest( callback, protocol );
	}

	static public void _SendForm( DelegateWWW callback, Protocol protocol, WWWForm form )
	{
		Instance.SendForm( callback, protocol, form );
	}

	static public void _StartPoll( ConnectionRequest request )
	{
		Instance.StartPoll( request );
	}

	static public void _StopPoll()
	{
		Instance.StopPoll();
	}
}
