/*
 * Game-side client for the battles server, kept as a MonoBehaviour singleton. Init wires it to an
 * AsyncTCPConnection, whose events already arrive on the main thread, and Connect must come after
 * Init. On connect it first sends a verify message built from the HttpAuth tokens and the app
 * version, then reports through the one-shot callback and the static connectEvent. Outgoing
 * messages go out as UTF-8 JSON. Incoming bytes are split into JSON objects, and each object is
 * dispatched by messageType to the status, join or chat handlers and then to receiveEvent.
 */
using System;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Thrown for misuse such as Init with null auth or Connect before Init.
/// </summary>
[Serializable]
public class BattlesClientException : Exception
{
  public BattlesClientException() { }
  public BattlesClientException(string message) : base(message) { }
  public BattlesClientException(string message, Exception inner) : base(message, inner) { }
  protected BattlesClientException(
    System.Runtime.Serialization.SerializationInfo info,
    System.Runtime.Serialization.StreamingContext context) : base(info, context) { }   
}

public class BattlesClient : MonoBehaviour
{
  /// <summary>
  /// Set by the first instance to wake, and cleared only when that same instance is destroyed.
  /// </summary>
  public static BattlesClient Instance;

  public static event Action<bool> connectEvent;
  public static event Action<BattlesMessageBase> receiveEvent;
  public static event Action<BattlesMessageBase> sendEvent;
  public static event Action<BattlesChatMessage> chatEvent;
  public static event Action<BattlesStatusMessage> statusEvent;

  AsyncTCPConnection m_connection;
  /// <summary>
  /// One-shot callback: it gets true on connect or false on disconnect, then it is cleared.
  /// </summary>
  Action<bool> m_connectCallback;
  /// <summary>
  /// Holds a single callback; a later Send replaces it, and the next send to complete fires it.
  /// </summary>
  Action m_sendCallback;
  /// <summary>
  /// Fired by the next join message received, then cleared; a new Join replaces any pending
  /// callback.
  /// </summary>
  Action<BattlesJoinMessage> m_joinCallback;

  HttpAuth m_auth;
  [SerializeField]
  private ServerSettings serverSettings;

  public bool Connected 
  {
    get 
    {
      return m_connection == null ? false : m_connection.Connected;
    }
  }

  private string Host{
    get{
      return serverSettings.GetBattleHost();
    }
  }

  private int Port{
    get{
      return serverSettings.GetBattlePort();
    }
  }

  public void Awake()
  {
    if (Instance == null) Instance = this;
  }

  public void OnDestroy()
  {
    if (Connected) 
      Disconnect();
    if (Instance == this) Instance = null;
  }

  public void Init(HttpAuth auth)
  {
    if (auth == null) throw new BattlesClientException("can't init - unkonwn authorized data");

    // Verify reads both tokens from this object when the connection opens.
    m_auth = auth;

    // Handlers are subscribed only once; a repeat Init only replaces the auth.
    if (m_connection == null)
    {
      Debug.LogFormat("{0} - {1}: initialization", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 
      m_connection = new AsyncTCPConnection();
      m_connection.connectEvent += OnConnect;
      m_connection.disconnectEvent += OnDisconnect;
      m_connection.receiveEvent += OnReceive;
      m_connection.sendEvent += OnSend;
    }
    else
    {
      Debug.LogError("can't init - already inititalazed");      
    }
  }

  public void Connect()
  {
    Connect(Host, Port, null);
  }

  public void Connect(Action<bool> callback)
  {
    Connect(Host, Port, callback);   
  }

  public void Connect(string inputHost, int inputPort)
  {
    Connect(inputHost, inputPort, null);
  }

  public void Connect(string inputHost, int inputPort, Action<bool> callback)
  {
    if (m_connection == null) throw new BattlesClientException("can't connect - not initialized");

    if (!Connected)
    {
      m_connection.Connect(inputHost, inputPort);
      m_connectCallback = callback;
    }
    else
    {
      Debug.LogError("can't connect - already connected");
    }   
  }

  private void OnConnect()
  {
    // Verification is sent before anyone is told of the connection, so it is the first message
    // this client sends.
    Verify();

    if (m_connectCallback != null) 
    {
      m_connectCallback(true);
      m_connectCallback = null;
    }

    if (connectEvent != null) connectEvent(true);
  }

  public void Disconnect()
  {
    if (m_connection == null) Debug.LogError("can't disconnect - not initialized");

    if (Connected)
    {
      m_connection.Disconnect();
    }
    else
    {
      Debug.LogError("can't disconnect - not connected");
    }
  }

  private void OnDisconnect()
  {
    // A failed connect lands here and reports false to the pending callback.
    if (m_connectCallback != null) 
    {
      m_connectCallback(false);
      m_connectCallback = null;
    }

    if (connectEvent != null) connectEvent(false);

    // Clears any pending send callback so that it cannot fire during a later connection.
    m_sendCallback = null;
  }

  private void Send(BattlesMessageBase message)
  {
    Send(message, null);   
  }

  private void Send(BattlesMessageBase message, Action callback)
  {
    if (m_connection == null) Debug.LogError("can't send - not initialized");

    if (Connected)
    {
      m_connection.Send(message.ToByteArray());
      m_sendCallback = callback;
    }
    else
    {
      Debug.LogError("can't send - not connected");
    }   
  }

  private void OnSend(byte [] data)
  {
    if (m_sendCallback != null) 
    {
      m_sendCallback();
      m_sendCallback = null;
    }

    if (sendEvent != null)
    {
      // The echoed bytes are parsed again only to recover their messageType.
      string json = Encoding.UTF8.GetString(data);
      sendEvent(new BattlesMessageBase(json));
    }
  }    

  private void OnReceive(byte [] data)
  {
    // One receive may hold several JSON objects back to back, for example "{...}{...}".
    string raw = Encoding.UTF8.GetString(data);

    // json separation: an object runs to the brace that closes it, past nested objects and strings
    string[] separateJson = Regex.Split(raw, "({(?>\"(?:[^\"\\\\]|\\\\.)*\"|[^{}\"]+|{(?<d>)|}(?<-d>))*(?(d)(?!))})");

    // Regex.Split keeps captured delimiters: for {"a":1}{"b":2} the result is "", {"a":1}, "",
    // {"b":2}, "", and the empty entries are skipped.
    foreach(var s in separateJson)
    {
      if(string.IsNullOrEmpty(s))
        continue;

      // Parsed once for routing; the whole buffer is passed along so that a parse failure logs it.
      var message = new BattlesMessageBase(s, raw);

      switch(message.messageType)
      {
        case BattlesMessageType.status:
          Debug.LogFormat("{0} - {1}: receive status message", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 
          if (statusEvent != null) statusEvent(new BattlesStatusMessage(s));
          break;
        case BattlesMessageType.join:
          Debug.LogFormat("{0} - {1}: receive join message", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 
          if (m_joinCallback != null) 
          {
            m_joinCallback(new BattlesJoinMessage(s));
            m_joinCallback = null;
          }
          break;
        case BattlesMessageType.chat:
          Debug.LogFormat("{0} - {1}: receive chat message", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 
          if (chatEvent != null) chatEvent(new BattlesChatMessage(s));
          break;
      }

      // Raised for every entry, including unknown types, after any typed handler.
      if (receiveEvent != null) receiveEvent(message);
    }
  }

  private void Verify()
  {
    Debug.LogFormat("{0} - {1}: send verification message", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 

    var message = new BattlesVerifyMessage();
    message.accessToken = m_auth.accessToken;
    message.verifyToken = m_auth.verifyToken;
    message.version = Application.version;

    Send(message);
  }

  /**
    * Join to the server
    */
  public void Join()
  {
    Join(null);
  }

  /**
    * Join to the server
    */
  public void Join(Action<BattlesJoinMessage> callback)
  {
    Debug.LogFormat("{0} - {1}: send join message", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 
    
    var message = new BattlesJoinMessage();
    message.messageType = BattlesMessageType.join;
    // Stored before sending; the next join message received fires it.
    m_joinCallback = callback;
    Send(message);
  }

  /**
    * Leave the server
    */
  public void Leave()
  {
    Debug.LogFormat("{0} - {1}: send leave message", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 

    var message = new BattlesMessageBase();
    message.messageType = BattlesMessageType.leave;
    Send(message);
  }

  /**
    * Send a chat message
    */
  public void Chat(string chatMessage)
  {
    Debug.LogFormat("{0} - {1}: send chat message", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), this.GetType().Name); 

    var message = new BattlesChatMessage();
    message.messageType = BattlesMessageType.chat;
    message.message = chatMessage; 
    Send(message);
  }
}
