/*
 * A Unity test screen for the socket server manager. It draws a "Connect" button, which opens a
 * connection and registers a response callback, and a "Test" button, which sends a BufferTest
 * request. Start enlarges the buttons and subscribes two logging handlers to the manager's
 * connecting and sending delegates. Buttons are placed on a grid by two counters, which OnGUI
 * clears at the end of every pass.
 */
using SocketProtocol;
using SocketProtocol.ToClient;
using SocketProtocol.ToServer;
using UnityEngine;

public class TestSocketServer : MonoBehaviour
{

    /// <summary>
    /// Number of buttons placed on the current row. Button increments it before computing the
    /// column.
    /// </summary>
    private int buttonCount;
    private int buttonLineCount;
    private Vector2 begin = new Vector2(10, 10);
    private Vector2 size = new Vector2(120, 60);
    private Vector2 gap = new Vector2(10, 30);

    void Start ()
	{
	    var instance = InternetChecker.GetSharedInstance();

	    // Runs before the first OnGUI, so buttons are drawn at 360 by 180, not 120 by 60.
	    size.x *= 3;
	    size.y *= 3;

        SocketServerManagerInstance.Instance()._connectingDelegate += this.Connecting;
	    SocketServerManagerInstance.Instance()._sendDelegate += this.Sending;
    }
	
	void Update () {
	}

    void NextLine()
    {
        buttonCount = 0;
        buttonLineCount++;
    }

    void ResetButtons()
    {
        buttonCount = 0;
        buttonLineCount = 0;
    }

    bool Button(string title)
    {
        buttonCount++;
        // With the enlarged size, the second button on row 0 lands at x = 10 + 1 * (360 + 10) =
        // 380 and y = 10.
        return GUI.Button(new Rect(begin.x + (buttonCount - 1) * (size.x + gap.x), begin.y + buttonLineCount * (size.y + gap.y), size.x, size.y), title);
    }
    
    void OnGUI()
    {
        if (Button("Connect"))
        {
            SocketServerManagerInstance.Instance().Connect(this.SocketResponseDelegate);
        }
        if (Button("Test"))
        {
            SocketProtocol.ToServer.BufferTest buffer = new SocketProtocol.ToServer.BufferTest();
            SocketServerManagerInstance.Instance().Send(buffer);
        }
        // Unity calls OnGUI more than once per frame. Without this reset, each call would push the
        // buttons further right.
        ResetButtons();
    }
    void SocketResponseDelegate(SocketProtocol.Response response)
    {

        // This is an exact runtime type match, so a subclass of BufferTest would not pass.
        if(typeof(SocketProtocol.ToClient.BufferTest) == response.GetType())
        {
            var bufferTest = response as SocketProtocol.ToClient.BufferTest;
        }
    }

    void SocketResponseDelegate2(SocketProtocol.Response response)
    {
        if (typeof(SocketProtocol.ToClient.BufferTest) == response.GetType())
        {
            var bufferTest = response as SocketProtocol.ToClient.BufferTest;
        }
    }

    void Connecting(bool connecting)
    {
        UnityEngine.Debug.Log("Connecting : " + connecting);
    }

    void Sending(bool sending)
    {
        UnityEngine.Debug.Log("Sending : " + sending);
    }
}
