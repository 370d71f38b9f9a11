/*
 * Keeps one shared socket host connection, created on first access to Instance. The constructor
 * gives the host a close handler and adds a hook that closes the socket when the application
 * quits. Close and error events are not handled here: they become actions added to
 * MainController.Instance.Commands. Connect first stores the address and port, then initializes
 * the host with hostCommand.
 */
using System;
using System.Linq;
using UnityEngine;
using Unlight;


public class Server
{
    private static Server mInstance;
    protected Unlight.Network.Host host;
    public string serverName = "Server";
    protected Unlight.Network.Command hostCommand;
    protected string _address;
    protected int _port;

    protected Server()
    {
        host = new Unlight.Network.Host();                           //ソケット通信
        host.SetCloseHandler(new Action(CloseHandler));
        Debug.Log("Create Server GameObject instance.");
        SteadMonoBehaviour instance = SteadMonoBehaviour.Instance;
        instance.OnApplicationQuitFuncs = (Action)Delegate.Combine(instance.OnApplicationQuitFuncs, new Action(this.OnApplicationQuit));
    }
    public string Address
    {
        get { return _address; }
        set { _address = value; }
    }
    public int Port
    {
        get { return _port; }
        set { _port = value; }
    }

    public void CloseHandler()
    {
        // serverName is read when the queued action runs, not when the socket closes.
        Action closeAction = delegate ()
        {
            MainController.Instance.SocketClose(serverName); //閉じた時にする動作を追加
        };
        MainController.Instance.Commands += closeAction;
    }
    public static Server Instance
    {
        get
        {
            // Only the first access runs the constructor, so the quit hook is added once.
            if (mInstance == null)
                mInstance = new Server();
            return mInstance;
        }
    }

    public void Connect()
    {
        Debugger.LogRed("address", _address, _port);
        Connect(_address, _port);
    }

    public void Connect(string address, int port)
    {
        _address = address;
        _port = port;
        host.Init(address, port, this.hostCommand);
    }

    public bool Connected
    {
        get
        {
            // If host is null, this returns false instead of failing.
            if (host != null)
            {
                return this.host.Connected;
            }
            return false;
        }
    }

    public void EnableCloseAction()
    {
        this.host.EnableCloseAction();
    }

    public void Close()
    {
        this.host.Close();
    }

    public void ScErrorNo(int i)
    {
        Debug.Log(serverName + "Server: Error No." + i + ErrorMessages.Get(i));
        // The action captures i, so it reports the same number that was just logged.
        Action con_act = delegate ()
        {
            MainController.Instance.ErrorNo(i);
        };
        MainController.Instance.Commands += con_act;

    }

    private void OnApplicationQuit()
    {
        this.host.Close();
    }

    protected void Logging(params object[] args)
    {
        // Each argument becomes text through ToString and is joined with commas; for example, (1,
        // "a") logs "Server:1,a" on the base class.
        string[] items = Array.ConvertAll(args, o => o.ToString());
        string message = String.Join(",", items);
        Debug.Log(GetType().FullName + ":" + message);
    }

    protected int[] string2intArray(string str)
    {
        // "1,2,3" gives {1,2,3}. Null or empty input gives an empty array. A piece that is not a
        // number makes int.Parse throw.
        if (str != string.Empty && str != null)
        {
            return Array.ConvertAll(str.Split(','), s => int.Parse(s));
        }
        return Enumerable.Empty<int>().ToArray();
    }

}
