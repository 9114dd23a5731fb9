using System;
using System.Collections.Generic;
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
    readonly string data = Path.Combine(Path.GetTempPath(), "net-tests-" + Guid.NewGuid().ToString("N"));
    readonly List<string> served = new List<string>();
    readonly HttpBehaviour http;
    readonly HttpWrapper wrapper;

    public NetTests()
    {
        Directory.CreateDirectory(data);
        Boot(data);
        Server.Log = line => { lock (served) served.Add(line); };
        http = SingletonBehaviour<HttpBehaviour>.instance;
        wrapper = SingletonBehaviour<HttpWrapper>.instance;
    }

    public override void Dispose()
    {
        base.Dispose();
        Directory.Delete(data, true);
    }

    void Answer(string url, string json)
    {
        File.WriteAllText(Path.Combine(data, url + ".json"), json);
    }

    void Connect()
    {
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
        wrapper.U9Login(new U9LoginRequest { token = U9Token.Issue("user1") }, resp => login = resp, null);
        Engine.Step();

        Assert.Equal("p1", login.playerId);
        Assert.Contains("200 u9Login er dr", served);
    }

    [Fact]
    public void U9LoginWithATokenTheSdkDidNotIssueFails()
    {
        Connect();
        bool failed = false;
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
        using (GameServerStandIn.GameServer restarted = new GameServerStandIn.GameServer(data, 0).Start())
        {
            http.urls = new[] { restarted.BaseUrl };
            wrapper.readMail(true, 7, () => { });
            Engine.Step();
        }
        Engine.Step();

        Assert.True(reconnect);
    }
}
