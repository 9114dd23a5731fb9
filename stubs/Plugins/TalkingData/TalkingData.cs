// Plain stand-in for the TalkingData game analytics SDK (TalkingDataGA, TDGAAccount, TDGAMission, TDGAItem): there is
// no analytics service here, so every call is kept as one line in TalkingDataGA.events and nothing else happens.
// AccountType is the game's own enum (Const.cs), so the account takes any enum.
using System;
using System.Collections.Generic;

public static class TalkingDataGA
{
    /// <summary>Every call the game made, in order, as "Name arg1 arg2 …".</summary>
    public static readonly List<string> events = new List<string>();

    internal static void Keep(params object[] parts) { events.Add(string.Join(" ", parts)); }

    public static void OnStart(string appId, string channelId) { Keep("OnStart", appId, channelId); }
    public static void OnEnd() { Keep("OnEnd"); }
    public static void SetVerboseLogDisabled() { Keep("SetVerboseLogDisabled"); }
}

public class TDGAAccount
{
    readonly string accountId;

    TDGAAccount(string accountId) { this.accountId = accountId; }

    public static TDGAAccount SetAccount(string accountId)
    {
        TalkingDataGA.Keep("SetAccount", accountId);
        return new TDGAAccount(accountId);
    }

    public void SetAccountType(Enum type) { TalkingDataGA.Keep("SetAccountType", accountId, type); }
    public void SetAccountName(string name) { TalkingDataGA.Keep("SetAccountName", accountId, name); }
    public void SetGameServer(string server) { TalkingDataGA.Keep("SetGameServer", accountId, server); }
    public void SetLevel(int level) { TalkingDataGA.Keep("SetLevel", accountId, level); }
}

public static class TDGAMission
{
    public static void OnBegin(string missionId) { TalkingDataGA.Keep("OnBegin", missionId); }
    public static void OnCompleted(string missionId) { TalkingDataGA.Keep("OnCompleted", missionId); }
    public static void OnFailed(string missionId, string cause) { TalkingDataGA.Keep("OnFailed", missionId, cause); }
}

public static class TDGAItem
{
    public static void OnPurchase(string item, int number, double price) { TalkingDataGA.Keep("OnPurchase", item, number, price); }
    public static void OnUse(string item, int number) { TalkingDataGA.Keep("OnUse", item, number); }

    /// <summary>wujiangdetailUIManager.cs names only the item used.</summary>
    public static void OnUse(string item) { TalkingDataGA.Keep("OnUse", item); }
}
