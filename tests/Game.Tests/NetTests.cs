/*
 * Boots the client on a fresh data directory, routes the server log into Served and keeps the two
 * transport singletons. Each test connects, then sends one request through HttpWrapper and steps
 * the engine once for the answer.
 */
using System.IO;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>
/// The client's transport (HttpWrapper → HttpBehaviour) against the server stand-in on a free loopback port, with
/// the data files each test writes.
/// </summary>
public class NetTests : GameTest
{
    readonly HttpBehaviour http;
    readonly HttpWrapper wrapper;

    public NetTests()
    {
        Data = Path.Combine(Persistent, "data");
        Directory.CreateDirectory(Data);
        Boot(Data);
        Server.Log = line => { lock (Served) Served.Add(line); };
        http = SingletonBehaviour<HttpBehaviour>.instance;
        wrapper = SingletonBehaviour<HttpWrapper>.instance;
    }

    void Connect()
    {
        // error starts as a non-null marker, so Assert.Null proves the callback ran and reported
        // no error.
        string error = "none";
        http.ConnectServer((err, config) => error = err);
        Engine.Step();
        Assert.Null(error);
    }

    [Fact]
    public void AServerErrorCodeReachesOnError()
    {
        Connect();
        Answer("readMail", "{\"type\":\"PlayerMailDetail\",\"errorCode\":3}");

        bool read = false, failed = false;
        wrapper.readMail(true, 7, () => read = true, () => failed = true);
        Engine.Step();

        // The error is shown first; onError runs when the player confirms it.
        Assert.False(failed);
        Assert.True(UICamera.Click(GameObject.Find("alertview/Window/Sure")));
        Assert.False(read);
        Assert.True(failed);
    }

    [Fact]
    public void AfterTheFirstConnectRequestsAreEncryptedAndStillUnderstood()
    {
        Connect();
        Answer("u9Login", "{\"type\":\"UserLoginResponse\",\"obj\":{\"playerId\":\"p1\"}}");

        UserLoginResponse login = null;
        // The token is issued through U9Token, and the expected log line shows the login answered
        // with status 200.
        wrapper.U9Login(new U9LoginRequest { token = U9Token.Issue("user1") }, resp => login = resp, null);
        Engine.Step();

        Assert.Equal("p1", login.playerId);
        Assert.Contains("200 u9Login er dr", Served);
    }

    [Fact]
    public void U9LoginWithATokenTheSdkDidNotIssueFails()
    {
        Connect();
        bool failed = false;
        // A token not issued through U9Token.Issue is refused, and the third argument, the error
        // callback, runs.
        wrapper.U9Login(new U9LoginRequest { token = "user1.forged" }, resp => { }, () => failed = true);
        Engine.Step();

        Assert.True(failed);
    }

    [Fact]
    public void ARequestTheServerHasNoSessionForSendsTheGameBackToReconnect()
    {
        bool reconnect = false;
        MsgCenterT<int>.instance.Subscribe((int)MessageType.ReConnect, o => reconnect = true);
        // A restarted server knows no session.
        using (GameServerStandIn.GameServer restarted = new GameServerStandIn.GameServer(Data, 0).Start())
        {
            // urls now points at a second server on a port of its own. It is disposed when the
            // using block ends, and the extra Step after that lets the ReConnect broadcast arrive.
            http.urls = new[] { restarted.BaseUrl };
            wrapper.readMail(true, 7, () => { });
            Engine.Step();
        }
        Engine.Step();

        Assert.True(reconnect);
    }
}
