// Stand-in for the small WebSocket helper class that Unity projects use from coroutines (Connect is
// yielded, RecvString polled each frame): real work over System.Net.WebSockets.ClientWebSocket, with a
// background receive loop filling a queue of text messages.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class WebSocket
{
    private readonly Uri url;
    private readonly ClientWebSocket socket = new ClientWebSocket();
    private readonly CancellationTokenSource cancel = new CancellationTokenSource();
    private readonly ConcurrentQueue<string> received = new ConcurrentQueue<string>();
    private Task sending = Task.CompletedTask;
    private volatile string error;
    private volatile bool closing;

    public WebSocket(Uri url)
    {
        this.url = url;
    }

    /// <summary>Null while the connection is fine; the reason once it failed or the server closed it.</summary>
    public string Error
    {
        get { return error; }
    }

    /// <summary>Yield it in a coroutine: it ends when the connection is open or has failed.</summary>
    public IEnumerator Connect()
    {
        Task connect = socket.ConnectAsync(url, cancel.Token);
        while (!connect.IsCompleted)
        {
            yield return null;
        }
        if (connect.IsFaulted || connect.IsCanceled)
        {
            error = connect.Exception != null ? connect.Exception.GetBaseException().Message : "Connect cancelled";
            yield break;
        }
        Task.Run(ReceiveLoop);
    }

    public bool IsConnected()
    {
        return socket.State == WebSocketState.Open && error == null;
    }

    /// <summary>Queues a text message; messages go out in the order sent.</summary>
    public void Send(string text)
    {
        sending = SendAfter(sending, Encoding.UTF8.GetBytes(text));
    }

    /// <summary>The oldest received message, or null when none is queued.</summary>
    public string RecvString()
    {
        string message;
        return received.TryDequeue(out message) ? message : null;
    }

    public void Close()
    {
        if (closing)
        {
            return;
        }
        closing = true;
        if (socket.State == WebSocketState.Connecting)
        {
            // A connect still under way is given up, so the socket does not open after Close.
            cancel.Cancel();
        }
        cancel.CancelAfter(2000);
        sending = CloseAfter(sending);
    }

    private async Task SendAfter(Task previous, byte[] data)
    {
        await previous;
        try
        {
            await socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, cancel.Token);
        }
        catch (Exception e)
        {
            Fail(e.Message);
        }
    }

    private async Task CloseAfter(Task previous)
    {
        await previous;
        try
        {
            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", cancel.Token);
        }
        catch (Exception)
        {
        }
    }

    private async Task ReceiveLoop()
    {
        var buffer = new byte[8192];
        var message = new MemoryStream();
        try
        {
            while (true)
            {
                WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), cancel.Token);
                if (result.MessageType == WebSocketMessageType.Close)
                {
                    Fail("Connection closed by the server");
                    if (socket.State == WebSocketState.CloseReceived)
                    {
                        await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", cancel.Token);
                    }
                    break;
                }
                message.Write(buffer, 0, result.Count);
                if (result.EndOfMessage)
                {
                    received.Enqueue(Encoding.UTF8.GetString(message.GetBuffer(), 0, (int)message.Length));
                    message.SetLength(0);
                }
            }
        }
        catch (Exception e)
        {
            Fail(e.Message);
        }
    }

    private void Fail(string reason)
    {
        if (!closing && error == null)
        {
            error = reason;
        }
    }
}
