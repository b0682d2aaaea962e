/*
 * Runs a test TCP client using Begin/End asynchronous calls. connectTcp starts a connect, or sends
 * two messages once a client exists. Each successful connect starts a read loop: OnRead logs the
 * received bytes and rearms itself until a zero-byte read or an error closes the connection. The
 * client and socketStream fields hold the current connection, and each callback carries its own
 * client in its state and compares it with the field, so a callback for a replaced client never
 * clears the current one. These callbacks run on thread-pool threads rather than Unity's main
 * thread.
 */
using System;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Core.Utilities;

/// <summary>
/// Pairs a client with its stream so that a read callback works on the connection it was started
/// for.
/// </summary>
public struct SocketState
{
    public System.Net.Sockets.TcpClient client;
    public System.Net.Sockets.NetworkStream socketStream;
    public SocketState(System.Net.Sockets.TcpClient c, System.Net.Sockets.NetworkStream ns)
    {
        client = c;
        socketStream = ns;
    }
}
/// <summary>
/// Test client. A connectTcp call with no client connects to local port 9081, again after a failed
/// connect or a closed connection; later calls send a text message and an 8-byte message.
/// </summary>
public class TestTcpSocket : Core.Utilities.Singleton<TestTcpSocket>
{
    protected TcpClient client;
    protected NetworkStream socketStream;
    private static object objlock = new object();
    protected static TestTcpSocket instace = null;
    //------------ Receive Class -----------
    protected byte[] byteBuffer = new byte[1024 * 1024];
    /// <summary>
    /// The read length equals byteBuffer's size, so one read fills at most the whole buffer.
    /// </summary>
    protected int MAX_READ = 1024 * 1024;
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    public void connectTcp()
    {
        try
        {
            // A non-null client means a connect was started, not that it succeeded. Sending before
            // OnConnect sets socketStream only logs, and WriteMessage returns false.
            if (client == null)
            {
                ConnectServer("127.0.0.1", 9081);
            }
            else
            {
                ////     String Message     ////
                byte[] barr = Encoding.Default.GetBytes("fuckjordan");
                SendMessage(barr);

                ////     Buffer Message     ////
                byte[] buffer = new byte[8];
                // The second message is the eight bytes 0 through 7.
                for(int i = 0;i < 8;i++)
                {
                    buffer[i] = (byte)(i);
                }
                SendMessage(buffer);
            }
        }
        catch(Exception ex)
        {
            Debug.Log("出错:" + ex.ToString());
        }
    }

    public void ConnectServer(string host,int port)
    {
        client = new TcpClient();
        // Sets one-second send and receive timeouts; NoDelay turns off Nagle's algorithm so small
        // writes go out at once.
        client.SendTimeout = 1000;
        client.ReceiveTimeout = 1000;
        client.NoDelay = true;
        try
        {
            // The client itself is passed as the async state, so OnConnect can check whether it
            // still matches the field.
            client.BeginConnect(host, port, new System.AsyncCallback(OnConnect), client);
        }
        catch (Exception cex)
        {
            Debug.Log("连接出错:" + cex.ToString());
        }
    }

    private void OnConnect(IAsyncResult asr)
    {
        TcpClient client = (TcpClient)asr.AsyncState;
        bool isCurrentClient = client == this.client;
        try
        {
            // EndConnect throws when the connect failed, which leads to the catch below. There the
            // client is closed and, if it is still the current one, the field is cleared so the
            // next connectTcp tries again.
            client.EndConnect(asr);

            // A client that no longer matches the field is closed here.
            if (!isCurrentClient)
            {
                client.Close();
            }
            
            if (client.Connected)
            {
                socketStream = client.GetStream();
                // Each read carries its own client and stream, so OnRead closes the right
                // connection even after the field has changed.
                socketStream.BeginRead(byteBuffer, 0, MAX_READ, new System.AsyncCallback(OnRead), new SocketState(client, socketStream));
                Debug.Log("Async Connect TcpServer Success.");
            }
            else
            {
                Debug.Log("client connect failed.");
            }
        }
        catch (SocketException ex)
        {
            Debug.Log("连接之后，出问题了:" + ex.ToString());
            client.Close();
            if (isCurrentClient)
            {
                this.client = null;
            }
        }
    }

    private void OnRead(IAsyncResult asr)
    {
        int byteRead = 0;
        bool isCurrentClient = false;
        Debug.Log("Read Message is Called.");

        SocketState ss = (SocketState)asr.AsyncState;
        TcpClient cl = ss.client;
        // Returning here without calling BeginRead again ends this connection's read loop.
        if (cl == null || !cl.Connected)
        {
            return;
        }
        try
        {
            isCurrentClient = cl == client;
            NetworkStream ns = ss.socketStream;
            byteRead = ns.EndRead(asr);
            // A zero-byte read means the remote side closed.
            if (byteRead < 1)
            {
                CloseConnection(cl, ns, isCurrentClient);
                return;
            }
            OnReceive(byteBuffer, byteRead);

            // The buffer is zeroed before the next read refills it from index 0.
            Array.Clear(byteBuffer, 0, byteBuffer.Length);
            ns.BeginRead(byteBuffer, 0, MAX_READ, new System.AsyncCallback(OnRead), ss);
        }
        catch (Exception ex)
        {
            Debug.Log("出现了异常：" + ex.ToString());
            // Any failure closes this connection; the fields are cleared only if it is still the
            // current one.
            CloseConnection(cl, ss.socketStream, isCurrentClient);
        }
    }

    /// <summary>
    /// Closes a connection; when it is the current one the fields are cleared, so the next
    /// connectTcp connects again.
    /// </summary>
    private void CloseConnection(TcpClient cl, NetworkStream ns, bool isCurrentClient)
    {
        ns.Close();
        cl.Close();
        if (isCurrentClient)
        {
            client = null;
            socketStream = null;
        }
    }

    private void OnReceive(byte[] byteBuffer, int bytesRead)
    {
        // Decodes only the bytes actually read; a byte above 127 has no ASCII character and comes
        // out as '?'.
        string msg = new ASCIIEncoding().GetString(byteBuffer, 0, bytesRead);
        Debug.Log("客户端收到消息:" + msg);
    }
	
    /// <summary>
    /// Returns false when the write could not be started or threw.
    /// </summary>
    public bool SendMessage(byte[] barr)
    {
        try
        {
            return WriteMessage(barr);
        }
        catch (Exception e)
        {
            Debug.Log("发送消息出错:" + e.ToString());
        }
        return false;
    }
    /// <summary>
    /// write data to the net stream.
    /// </summary>
    /// <param name="message">The specify message to be send.</param>
    private bool WriteMessage(byte[] message)
    {
        // A true result only means the write was started. Its completion or error is logged later
        // in OnWrite.
        bool retFlag = true;
        if (socketStream != null)
        {
            socketStream.BeginWrite(message, 0, message.Length, new AsyncCallback(OnWrite), socketStream);
            retFlag = true;
        }
        else
        {
            Debug.Log("write data, but socket not connected");
            retFlag = false;
        }
        return retFlag;
    }

    private void OnWrite(IAsyncResult r)
    {
        NetworkStream ns = null;
        try
        {
            ns = (NetworkStream)r.AsyncState;
            ns.EndWrite(r);
            Debug.Log("发送消息到服务器成功.");
        }
        catch (Exception e)
        {
            Debug.Log("发送消息出错:" + e.ToString());
            if (e is System.IO.IOException)
            {
                NetworkStream myns = ns;
                NetworkStream mynss = socketStream;
            }
        }
    }

    private void OnDisconnected()
    {
    }

    /// <summary>
    /// Probes whether the connection is alive. A null client counts as true and a client reporting
    /// not connected as false. Otherwise a zero-byte non-blocking send tests the socket: error code
    /// 10035 still counts as connected and any other socket error as disconnected.
    /// </summary>
    public bool CheckSocketState()
    {
        if (client == null)
            return true;
        if (!client.Connected)
            return false;

        bool connected = true;
        Socket s = this.client.Client;
        bool blockingState = s.Blocking;
        try
        {
            byte[] tmp = new byte[1];
            s.Blocking = false;
            s.Send(tmp, 0, 0);
            connected = true;
        }
        catch (SocketException e)
        {
            if (e.NativeErrorCode.Equals(10035))
            	connected = true;
            else
                connected = false;
        }
        finally
        {
            // The socket's original blocking mode is restored whether or not the probe threw.
            s.Blocking = blockingState;
        }
        return connected;
    }
}
