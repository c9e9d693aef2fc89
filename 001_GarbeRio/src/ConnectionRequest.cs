using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Where a ConnectionRequest is in ConnectionManager's queue.
/// </summary>
public enum ConnectionStatus
{
	Inactive,	// queued, not sent yet
	Active,		// sent, waiting for the answer
	Complete,	// answered, or given up; the queue drops it
	Failed,		// the transport failed; the queue resends it while retries are left
	Waiting		// waiting to be resent
}

/// <summary>
/// The scheme ConnectionManager puts in front of the server's address.
/// </summary>
public enum Protocol
{
	Http,
	Https,
	File
}

/// <summary>
/// One request to the game server: its form, its state in the queue, the reply once it came back,
/// and the delegates that take the reply, handed out in the order they were added.
/// </summary>
public class ConnectionRequest
{
	private List<Delegate> delegates = new List<Delegate>();
	private int nextDelegateIndex = 0;

	private Protocol protocol;
	public Protocol Protocol
	{
		get { return protocol; }
	}

	private WWWForm form;
	public WWWForm Form
	{
		get { return form; }
	}

	public WWW Www { get; set; }
	public ConnectionStatus Status { get; set; }
	public int RequestId { get; set; }

	/// <summary>
	/// How many times a failed transport is retried before the failure is reported.
	/// </summary>
	public int TryReconnect { get; set; }

	private int connectionFailCount = 0;
	public int ConnectionFailCount
	{
		get { return connectionFailCount; }
	}

	/// <summary>
	/// The error of the reply, or of the transport; null while all went well.
	/// </summary>
	public string Error { get; set; }

	/// <summary>
	/// The reply, also when it carried an error.
	/// </summary>
	public GenericServer.Message Message { get; set; }

	public ConnectionRequest( DelegateRequest requestDelegate, Protocol protocol, WWWForm form )
	{
		this.protocol = protocol;
		this.form = form;
		Status = ConnectionStatus.Inactive;
		AddDelegate( requestDelegate );
	}

	public void AddDelegate( Delegate del )
	{
		delegates.Add( del );
	}

	public void AddDelegate( Delegate del, int index )
	{
		delegates.Insert( index, del );
	}

	public void ResetNextDelegateIndex()
	{
		nextDelegateIndex = 0;
	}

	/// <summary>
	/// The next delegate of the given type after the last one handed out, or null when there is none.
	/// </summary>
	public Delegate GetNextDelegate( Type delegateType )
	{
		while ( nextDelegateIndex < delegates.Count )
		{
			Delegate del = delegates[ nextDelegateIndex++ ];
			if ( delegateType.IsInstanceOfType( del ) )
				return del;
		}
		return null;
	}

	public void ConnectionFailed()
	{
		connectionFailCount++;
		Error = ConnectionManager.ConnectionFailedError;
		Status = ConnectionStatus.Failed;
	}

	/// <summary>
	/// Whether a retry is left after the failures so far.
	/// </summary>
	public bool Reconnect()
	{
		return connectionFailCount <= TryReconnect;
	}

	/// <summary>
	/// Hands the connection error to the callers' delegates. They follow the (string error, ...) rule,
	/// so the error goes first and every other parameter gets its default; a delegate without an
	/// error parameter is not called, as the reply handlers drop errors for those too.
	/// </summary>
	public void ConnectionFailedToDelegate()
	{
		foreach ( Delegate del in delegates )
		{
			ParameterInfo[] parameters = del.GetType().GetMethod( "Invoke" ).GetParameters();
			if ( del is DelegateRequest || parameters.Length == 0 || parameters[ 0 ].Name != "error" )
				continue;

			object[] args = new object[ parameters.Length ];
			args[ 0 ] = Error;
			for ( int i = 1; i < args.Length; i++ )
			{
				Type type = parameters[ i ].ParameterType;
				args[ i ] = type.IsValueType ? Activator.CreateInstance( type ) : null;
			}
			del.DynamicInvoke( args );
		}
	}

	/// <summary>
	/// Calls the next DelegateResult, if the request has one.
	/// </summary>
	public void CallDelegateResult( string error )
	{
		DelegateResult del = (DelegateResult)GetNextDelegate( typeof( DelegateResult ) );
		if ( del != null )
			del( error );
	}
}
