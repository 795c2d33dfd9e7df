/*
 * Runs one persistent TCP connection to the socket server and turns its byte stream into
 * length-prefixed responses. Connect starts an asynchronous connect whose callback only records a
 * result code. Update, on the main thread, reports that code through the delegates and starts the
 * read chain on success. Read callbacks append raw bytes to the shared _bufferQueue under a lock.
 * Update cuts at most one packet per frame: a two-byte length, then that many bytes, decrypted and
 * handed to _responseDelegate. Send frames a request the same way, encrypting the payload but not
 * its prefix.
 */
using UnityEngine;
using System.Net.Sockets;
using System.Text;
using System;
using System.Collections.Generic;
using System.Threading;

public class SocketServerManagerInstance : MonoBehaviour
{
	enum AsyncCode
	{
		None = 0,
		Success,
		Fail,
	}

	/// <summary>
	/// Carries the read buffer and its stream to CallReceiveEnd, which copies the received bytes
	/// out of that buffer.
	/// </summary>
	private class ReadInfo
	{
		public ReadInfo (byte[] array, NetworkStream stream) {
			ByteArray = array;
			Stream = stream;
		}

		public byte[] ByteArray { get; set; }
		public NetworkStream Stream { get; set; }
	}

	#region - Delegator
	public delegate void ResponseDelegate(SocketProtocol.Response response);
	public ResponseDelegate _responseDelegate;

	public delegate void ConnectingDeleagte(bool success);
	public ConnectingDeleagte _connectingDelegate;

	public delegate void SendDeleagte(bool success);
	public SendDeleagte _sendDelegate;
    #endregion

	/// <summary>
	/// Size of each read chunk; a packet larger than this arrives over several reads and is joined
	/// in _bufferQueue.
	/// </summary>
	const int BUFFSIZE = 1024 * 3;
	const int _lengthPacketSize = sizeof(short);
	const int _timeout = 5000; // 5 second

	#region - socket
	Thread _responseThread;
	TcpClient _socket = new TcpClient();
	/// <summary>
	/// Shared between I/O callbacks on other threads and Update on the main thread, so every access
	/// locks it.
	/// </summary>
	List<byte> _bufferQueue = new System.Collections.Generic.List<byte>();
	/// <summary>
	/// Body length of the packet being assembled; 0 means the next two queued bytes are a length
	/// prefix still to be read.
	/// </summary>
	short _responseRealSize = 0;
	#endregion

	/// <summary>
	/// Set by the I/O callbacks and consumed by Update, which fires the matching delegate and
	/// resets the code to None.
	/// </summary>
	AsyncCode _connectCode = AsyncCode.None;
	AsyncCode _sendCode = AsyncCode.None;
	
    public SocketServerManagerInstance() { }

    private static SocketServerManagerInstance _instance = null;

    public bool IsConnected()
    {
        return _socket.Connected;
    }

	/// <summary>
	/// The GameObject survives scene loads, so Update keeps running and the connection outlives
	/// scene changes.
	/// </summary>
	public static SocketServerManagerInstance Instance()
	{
		if( _instance == null )
		{
			var go = new GameObject();
			go.name = "SocketServerManagerInstance";
			_instance = go.AddComponent<SocketServerManagerInstance>();
			DontDestroyOnLoad( go );
		}

		return _instance;
	}
	
	private void Connect( AddressPort addressPort )
	{
		if (ServerConfig.Instance().GetIsLog())
            Debug.Log("Connect to server ( " + addressPort.address + " : " + addressPort.port + " ) .. ");
		
		// A TcpClient cannot connect again once it has connected, or been closed after a failed
		// attempt, so a new one takes its place; this component stays, as its Update hands on the
		// result.
		_socket.Close();
		_socket = new TcpClient();
		var connect = _socket.BeginConnect( addressPort.address, addressPort.port, CallConnectEnd, _socket );
	}

	private void CallConnectEnd( IAsyncResult r ){
		var client = r.AsyncState as TcpClient;
        Debug.Log(DateTime.Now + " " + DateTime.Now.Millisecond);
        if (!client.Connected)
		{
			client.Close();
			if( ServerConfig.Instance().GetIsLog() )
                Debug.Log ("Failed to connect server");
		}
		else if(ServerConfig.Instance().GetIsLog () )
			Debug.Log ("Connected!");

		// Only records the outcome; delegates and reading start later in Update, on the main
		// thread.
		_connectCode = _socket.Connected ? AsyncCode.Success : AsyncCode.Fail;
    }

	public void Connect()
	{
		var _address = ServerConfig.Instance().GetSocketServerAddressPort();
        Connect( _address );

    }

	public void Connect(AddressPort addressPort,ResponseDelegate response)
	{
		// Replaces every registered response handler, unlike Connect(ResponseDelegate), which adds
		// to them.
		_responseDelegate = response;
		Connect(addressPort);
	}

	public void Connect( ResponseDelegate response )
	{
		_responseDelegate += response;
		// Reading starts in Update once the connection is up (BeginReceive), the one reader of the stream.
		Connect();
	}
	
	private void ProcessResponse( IAsyncResult result )
	{
		var state = result.AsyncState as byte[];
		string str = System.Text.Encoding.UTF8.GetString( state );
		Debug.Log( str );
    }

	public bool GetIsSocketConnet()
	{
		return _socket.Connected;
	}

    public void Send(SocketProtocol.Request request)
	{
		var header = request.GetHeader();
		var body = request.GetBody();

		StringBuilder sb = new StringBuilder();
		

		// The prefix counts header plus body but not itself, and the sum must fit a short: a
		// 4-byte header and 10-byte body give 14, and a 16-byte buffer.
		short sendLength = (short)(header.Length + body.Length);

		byte[] buffer = new byte[sendLength + _lengthPacketSize];
        int bufferPtr = 0;

        SocketProtocol.Util.SetBuffer( ref buffer, sendLength, ref bufferPtr );

		byte[] sendData = new byte[ sendLength ];
		
		header.CopyTo( sendData, 0 );
		body.CopyTo( sendData, header.Length );

		// Only the payload is encrypted, after its length is taken, so the prefix stays readable;
		// the result must still fit the buffer after the two prefix bytes.
		Encoder.EncryptPacket( ref sendData );
		sendData.CopyTo( buffer, 2 );

		sb.Remove(0, sb.Length);

		// Logs each byte's decimal value with no separators between them.
		for( int i = 0; i < buffer.Length ; i++ )
			sb.Append( buffer[i].ToString() );

		MonoBehaviour.print( sb.ToString() );
		
		var stream = _socket.GetStream();
        
		stream.BeginWrite( buffer, 0, buffer.Length, CallSendEnd, stream );
    }
    
	private void CallSendEnd( IAsyncResult r ){
        var stream = r.AsyncState as NetworkStream;

        try
        {
            stream.EndWrite(r);
			// The result is picked up and reported by Update, not here.
			_sendCode = AsyncCode.Success;

            Debug.Log("AsyncCode.Success to connect server");
        }
        catch (System.IO.IOException)
        {
			_sendCode = AsyncCode.Fail;

            _socket.Close();
			if( ServerConfig.Instance().GetIsLog() )
                Debug.Log ("Failed to connect server");
        }
        finally
        {
            stream.Flush();
        }
    }

	/// <summary>
	/// Blocking alternative to the BeginReceive chain: reads chunks until Read returns 0, meaning
	/// the peer closed, and queues trimmed copies under the lock.
	/// </summary>
	private void RecevieLoop()
	{
		while (true) {

			var stream = _socket.GetStream ();
			var receiveBuffer = new byte[ BUFFSIZE ];
			
			int receiveSize = stream.Read( receiveBuffer, 0, BUFFSIZE );
			if( receiveSize == 0 )
				break;
			stream.Flush();
						
			byte []receiveCopy = new byte[ receiveSize ];
			System.Array.Copy(receiveBuffer, receiveCopy, receiveSize );

			Debug.Log ( "Recevie 0size : " + receiveSize );
			lock( _bufferQueue )
				_bufferQueue.AddRange( receiveCopy );
		}
	}

	public void BeginReceive()
	{
		var stream = _socket.GetStream ();

		byte[] receiveBuffer = new byte[ BUFFSIZE ];
		stream.BeginRead( receiveBuffer, 0, BUFFSIZE, CallReceiveEnd, new ReadInfo( receiveBuffer, stream ) );
	}

	private void CallReceiveEnd( IAsyncResult r ){
		var readInfo = r.AsyncState as ReadInfo;

		try
		{
			int receiveSize = readInfo.Stream.EndRead( r );
			// A zero-byte read means the peer closed, so the chain ends without re-arming.
			if( receiveSize == 0 )
				return;
			readInfo.Stream.Flush();
			
			byte []receiveCopy = new byte[ receiveSize ];
			// Only the first receiveSize bytes of the buffer are valid, so just those are queued.
			System.Array.Copy(readInfo.ByteArray, receiveCopy, receiveSize );
			Debug.Log ( "Recevie 1size : " + receiveSize );

			lock( _bufferQueue )
				_bufferQueue.AddRange( receiveCopy );

			// Re-arms the read after each chunk, so reading goes on until the stream ends or fails.
			BeginReceive ();

		}
		catch (System.Exception)
		{
			// No result code is set on failure, so no delegate hears of a broken read.
			readInfo.Stream.Close();
			if( ServerConfig.Instance().GetIsLog() )
				Debug.Log ("Failed to connect server");
		}
	}

	void Update()
	{
		if( _connectCode != AsyncCode.None )
		{
			if( _connectingDelegate != null )
				_connectingDelegate( _connectCode == AsyncCode.Success );
			
			// Reading starts only after a success, and from the main thread rather than the
			// connect callback.
			if( _connectCode == AsyncCode.Success )
				BeginReceive();
			
			_connectCode = AsyncCode.None;
		}

		if( _sendCode != AsyncCode.None )
		{
			if( _sendDelegate != null )
				_sendDelegate( _sendCode == AsyncCode.Success );

			_sendCode = AsyncCode.None;
		}


        // The lock covers the whole parse, including SendSwitch and the response handlers it
        // calls.
        lock( _bufferQueue )
        if (_bufferQueue.Count > 0 )
        {
          	int lengthPacketSize = (int)_lengthPacketSize;
			Debug.Log ("ProccessBuffer : " + _bufferQueue.Count);

            // The prefix is read once per packet; with only one byte queued, parsing waits for a
            // later frame.
            if( _responseRealSize == 0 && _bufferQueue.Count >= lengthPacketSize )
			{
				int ptr = 0;
				
				_responseRealSize = SocketProtocol.Util.GetShortFromBuffer( _bufferQueue.GetRange( 0, lengthPacketSize ).ToArray() , ref ptr);
				_bufferQueue.RemoveRange(0, lengthPacketSize );
				
				Debug.Log ("Packet size : " + _responseRealSize );

				// A zero or negative length cannot frame a body, so the whole queue is dropped and
				// parsing restarts on the next bytes received.
				if( _responseRealSize <= 0 )
				{
					Debug.Log ("Invalid packet size : " + _responseRealSize );
					_bufferQueue.Clear();
					_responseRealSize = 0;
				}
			}
			
			// Waits for the whole body, so with size 14 and 9 queued bytes nothing happens this
			// frame; one packet per frame means queued packets drain over successive frames.
			if( _responseRealSize > 0 && _bufferQueue.Count >= _responseRealSize )
			{
				Debug.Log ("OK " + _responseRealSize);
				SendSwitch( _bufferQueue.GetRange( 0, _responseRealSize ).ToArray() );
			}
			
        }
    }
	
	/// <summary>
	/// Decrypts the GetRange copy, so the queue changes only at RemoveRange; the bytes are consumed
	/// even with no handler, keeping the framing in step.
	/// </summary>
	void SendSwitch( byte[] buffer )
	{
		if( _responseDelegate != null)
		{
		    Encoder.DecryptPacket( ref buffer );
			_responseDelegate( SocketProtocol.Response.SwitchResponse( buffer ) );
		}

        _bufferQueue.RemoveRange(0, _responseRealSize);

        _responseRealSize = 0;

    }


	/// <summary>
	/// Destroying the GameObject stops Update, so no further results or responses are delivered.
	/// </summary>
	public void Close()
	{
		_socket.Close();
		Thread.Sleep(1);
		_responseThread = null;
		Destroy(gameObject);
    }


	void OnApplicationQuit()
	{
		Close();
    }

}
