// Stand-in for BestHTTP's WebSocket: a System.Net.WebSockets.ClientWebSocket whose events run on the main thread in a later frame.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP.WebSocket
{
    public class WebSocket
    {
        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        /// <summary>
        /// Milliseconds between pings that keep the connection alive.
        /// </summary>
        public int PingFrequency = 1000;

        /// <summary>
        /// The upgrade request: its Uri and State follow the connection.
        /// </summary>
        public HTTPRequest InternalRequest { get; private set; }

        public bool IsOpen { get; private set; }

        ClientWebSocket socket;
        readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
        readonly CancellationTokenSource stop = new CancellationTokenSource();

        public WebSocket(Uri uri)
        {
            InternalRequest = new HTTPRequest(uri);
        }

        public void Open()
        {
            HTTPUpdateDelegator.CheckInstance();
            socket = new ClientWebSocket();
            socket.Options.KeepAliveInterval = TimeSpan.FromMilliseconds(PingFrequency);
            InternalRequest.State = HTTPRequestStates.Processing;
            // The next frame waits for the handshake, so OnOpen (or OnError) comes in the frame after Open.
            UnityEngine.EngineLoop.Track(Task.Run(Connect));
        }

        public void Send(string message)
        {
            if (!IsOpen)
            {
                return;
            }
            byte[] data = Encoding.UTF8.GetBytes(message);
            UnityEngine.EngineLoop.Track(Task.Run(async () =>
            {
                await sendLock.WaitAsync();
                try
                {
                    await socket.SendAsync(new ArraySegment<byte>(data), WebSocketMessageType.Text, true, stop.Token);
                }
                catch (Exception ex)
                {
                    Fail(ex);
                }
                finally
                {
                    sendLock.Release();
                }
            }));
        }

        /// <summary>
        /// Starts the closing handshake; OnClosed comes when it is done.
        /// </summary>
        public void Close()
        {
            if (socket == null)
            {
                return;
            }
            IsOpen = false;
            ClientWebSocket ws = socket;
            Task.Run(async () =>
            {
                try
                {
                    if (ws.State == WebSocketState.Open)
                    {
                        await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None);
                    }
                    else
                    {
                        stop.Cancel();
                    }
                }
                catch (Exception)
                {
                    stop.Cancel();
                }
            });
        }

        async Task Connect()
        {
            try
            {
                await socket.ConnectAsync(InternalRequest.Uri, stop.Token);
            }
            catch (Exception ex)
            {
                Fail(ex);
                return;
            }
            HTTPUpdateDelegator.Enqueue(() =>
            {
                if (socket.State != WebSocketState.Open)
                {
                    return;
                }
                IsOpen = true;
                if (OnOpen != null)
                {
                    OnOpen(this);
                }
            });
            _ = Task.Run(Receive);
        }

        async Task Receive()
        {
            try
            {
                byte[] buffer = new byte[16 * 1024];
                MemoryStream frame = new MemoryStream();
                while (true)
                {
                    WebSocketReceiveResult result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), stop.Token);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        ushort code = (ushort)(result.CloseStatus ?? WebSocketCloseStatus.Empty);
                        string reason = result.CloseStatusDescription ?? string.Empty;
                        if (socket.State == WebSocketState.CloseReceived)
                        {
                            await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None);
                        }
                        HTTPUpdateDelegator.Enqueue(() =>
                        {
                            IsOpen = false;
                            InternalRequest.State = HTTPRequestStates.Finished;
                            if (OnClosed != null)
                            {
                                OnClosed(this, code, reason);
                            }
                        });
                        return;
                    }
                    frame.Write(buffer, 0, result.Count);
                    if (!result.EndOfMessage)
                    {
                        continue;
                    }
                    // Binary messages are dropped here, unlike BestHTTP, which hands them to its
                    // OnBinary event.
                    if (result.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(frame.GetBuffer(), 0, (int)frame.Length);
                        HTTPUpdateDelegator.Enqueue(() =>
                        {
                            if (OnMessage != null)
                            {
                                OnMessage(this, text);
                            }
                        });
                    }
                    frame.SetLength(0);
                }
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        void Fail(Exception ex)
        {
            HTTPUpdateDelegator.Enqueue(() =>
            {
                if (InternalRequest.State != HTTPRequestStates.Processing)
                {
                    return;
                }
                IsOpen = false;
                if (stop.IsCancellationRequested)
                {
                    // Closed by Close() before the handshake could finish.
                    InternalRequest.State = HTTPRequestStates.Aborted;
                    return;
                }
                InternalRequest.State = HTTPRequestStates.Error;
                InternalRequest.Exception = ex;
                if (OnError != null)
                {
                    OnError(this, ex);
                }
            });
        }
    }
}

namespace BestHTTP.WebSocket.Frames
{
    public enum WebSocketFrameTypes : byte
    {
        Continuation = 0x0,
        Text = 0x1,
        Binary = 0x2,
        ConnectionClose = 0x8,
        Ping = 0x9,
        Pong = 0xA
    }

    /// <summary>
    /// Named by the incomplete-frame callback, which this stand-in never raises (it hands over whole messages).
    /// </summary>
    public sealed class WebSocketFrameReader
    {
    }
}
