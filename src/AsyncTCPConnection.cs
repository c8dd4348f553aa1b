/*
 * Wraps one IPv4 TCP client socket driven by SocketAsyncEventArgs callbacks. Connect starts an
 * async connect on a shared args object. On success the same args get the large buffer and loop on
 * receive: each completed receive copies its bytes out and posts the next receive. Each send uses
 * fresh args, and every completion is routed through OnAsyncOperationCompleted by LastOperation.
 * All public events are raised by enqueuing onto UnityMainThreadDispatcher, so subscribers run on
 * Unity's main thread rather than on the socket's callback thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

public class AsyncTCPConnection
{
  public event Action connectEvent;
  public event Action disconnectEvent;
  public event Action<byte []> receiveEvent;
  public event Action<byte []> sendEvent;

  public IPEndPoint ipEndPoint;
  private Socket m_connection;
  /// <summary>
  /// Shared by the connect and the ongoing receive loop; they never overlap, since receiving starts
  /// only after the connect has completed.
  /// </summary>
  private SocketAsyncEventArgs m_connectionAsyncArgs = new SocketAsyncEventArgs();
  /// <summary>
  /// A single receive returns at most this many bytes, and each receive overwrites the buffer's
  /// contents.
  /// </summary>
  private byte [] m_connectionBuff = new byte[1024000];

  public AsyncTCPConnection()
  {
    // Registered once here because the same args object is reused for every connection.
    m_connectionAsyncArgs.Completed += new EventHandler<SocketAsyncEventArgs>(OnAsyncOperationCompleted);
  }

  public bool Connected 
  {
    get
    {
      return m_connection == null ? false : m_connection.Connected;
    }
  }

  public void Connect(string host, int port)
  {
    if (Connected) throw new AsyncTCPConnectionException("can't connect - already connected");
    m_connection = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
    // IPAddress.Parse does no name lookup, so host must be a numeric address; anything else throws
    // FormatException.
    ipEndPoint = new IPEndPoint(IPAddress.Parse(host), port);

    m_connectionAsyncArgs.RemoteEndPoint = ipEndPoint;
    // Args that still carry the last connection's receive buffer would send it on connect.
    m_connectionAsyncArgs.SetBuffer(null, 0, 0);
    Debug.LogFormat("{0} - AsyncTCPClient: trying connect to {1}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), ipEndPoint.Address);

    // ConnectAsync returns false when it finished synchronously, and Completed is then not raised,
    // so the handler is called directly; receive and send use the same pattern.
    if(!m_connection.ConnectAsync(m_connectionAsyncArgs))
      OnAsyncOperationCompleted(null, m_connectionAsyncArgs);
  }

  private void OnConnected(SocketAsyncEventArgs eventArgs)
  {
    if(eventArgs.SocketError == SocketError.Success)
    {
      try
      {
        Debug.LogFormat("{0} - AsyncTCPClient: connected", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"));

        m_connectionAsyncArgs.SetBuffer(m_connectionBuff, 0, m_connectionBuff.Length);
        // The receive is posted before connectEvent is queued, so data sent right after the
        // connection opens is not missed.
        Receive(m_connectionAsyncArgs);

        if (connectEvent != null)
          UnityMainThreadDispatcher.Instance().Enqueue(() => connectEvent());
      }
      catch (Exception e)
      {
        Debug.LogErrorFormat("connection error {0}", e.Message);
      }
    }
    else
    {
      Debug.LogFormat("{0} - AsyncTCPClient: connection attempt failed - {1}", 
        DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"),
        eventArgs.SocketError.ToString());
      // A failed attempt goes through Disconnect, so listeners learn of the failure from
      // disconnectEvent.
      Disconnect();
    }
  }

  private void Receive(SocketAsyncEventArgs eventArgs)
  {
    if (!Connected) Debug.LogError("can't receive - not connected");

    // Always receives into the shared args, whatever args were passed in.
    if(!m_connection.ReceiveAsync(m_connectionAsyncArgs))
      OnAsyncOperationCompleted(null, m_connectionAsyncArgs);

    Debug.LogFormat("{0} - AsyncTCPClient: ready to receive data", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"));
  }

  private void OnReceive(SocketAsyncEventArgs eventArgs)
  {
    // Zero bytes with Success means the peer closed its side; that case and any socket error both
    // end in Disconnect.
    if(eventArgs.SocketError == SocketError.Success && eventArgs.BytesTransferred > 0)
    {
      try
      {
        Debug.LogFormat("{0} - AsyncTCPClient: received {1} bytes", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.BytesTransferred);

        if (receiveEvent != null)
        {
          // The bytes are copied because the next receive refills the shared buffer before the
          // main thread runs the handler.
          var data = new byte[eventArgs.BytesTransferred];
          Buffer.BlockCopy(eventArgs.Buffer, 0, data, 0, eventArgs.BytesTransferred);
          UnityMainThreadDispatcher.Instance().Enqueue(() => receiveEvent(data));
        }

        // Re-arms the receive loop; without this call no further data would be read.
        Receive(eventArgs);
      }
      catch (Exception e)
      {
        Debug.LogErrorFormat("receiving error {0}", e.Message);
        Receive(eventArgs);
      }
    }
    else
    {
      Debug.LogFormat("{0} - AsyncTCPClient: connection closed by remote host", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.SocketError);
      Disconnect();
    }
  }

  public void Send(byte [] data)
  {
    if (!Connected) throw new AsyncTCPConnectionException("can't send data - not connected");

    // Fresh args per send keep its buffer and completion separate from the pending receive.
    SocketAsyncEventArgs sendEventArgs = new SocketAsyncEventArgs();
    sendEventArgs.SetBuffer(data, 0, data.Length);
    sendEventArgs.Completed += new EventHandler<SocketAsyncEventArgs>(OnAsyncOperationCompleted);

    Debug.LogFormat("{0} - AsyncTCPClient: trying to send {1} bytes", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), data.Length);

    if(!m_connection.SendAsync(sendEventArgs))
      OnAsyncOperationCompleted(null, sendEventArgs);
  }

  private void OnSend(SocketAsyncEventArgs eventArgs)
  {
    if(eventArgs.SocketError == SocketError.Success)
    {
      Debug.LogFormat("{0} - AsyncTCPClient: {1} bytes was successfully sent", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.BytesTransferred);

      if (sendEvent != null)
      {
        var data = new byte[eventArgs.BytesTransferred];
        // The copy starts at offset 0 of the caller's array; for example, a 40-byte message yields
        // a 40-byte array.
        Buffer.BlockCopy(eventArgs.Buffer, 0, data, 0, eventArgs.BytesTransferred);
        UnityMainThreadDispatcher.Instance().Enqueue(() => sendEvent(data));
      }
    }
    else
    {
      Debug.LogFormat("{0} - AsyncTCPClient: connection closed by remote host", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), eventArgs.SocketError);
      Disconnect();
    }
  }
    
  public void Disconnect()
  {
    if (m_connection != null && m_connection.Connected)
    {
      // Shuts down without reuse, then releases the socket; clearing the field makes Connected
      // false.
      m_connection.Disconnect(false);
      m_connection.Close();
      m_connection = null;
    }

    Debug.LogFormat("{0} - AsyncTCPClient: disconnect", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"));
    // Raised even when no socket was connected, so a failed connect still notifies listeners.
    if (disconnectEvent != null) UnityMainThreadDispatcher.Instance().Enqueue(() => disconnectEvent());
  }

  private void OnAsyncOperationCompleted(object sender, SocketAsyncEventArgs eventArgs)
  {
    // Any other operation kind is ignored.
    switch (eventArgs.LastOperation)
    {
      case SocketAsyncOperation.Connect:
        OnConnected(eventArgs);
        break;
      case SocketAsyncOperation.Receive:
        OnReceive(eventArgs);
        break;
      case SocketAsyncOperation.Send:
        OnSend(eventArgs);
        break;
    }
  }
}
