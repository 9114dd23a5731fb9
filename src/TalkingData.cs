/*
 * Reports game events to the TalkingData analytics SDK from one scene object: Start opens the
 * session, pause and destroy close it, the account calls tag the player, and the mission calls
 * report against a MissionId that callers must set first.
 */
using UnityEngine;

public class TalkingData : SingletonBehaviour<TalkingData>
{
	TDGAAccount nowAccount;
	
	bool _paused = true;

	/// <summary>
	/// The session starts or ends only when the value changes, so repeated pauses send one OnEnd.
	/// _paused starts true so that Start's false triggers OnStart.
	/// </summary>
	bool Paused {
		get {
			return this._paused;
		}
		set {
			if (this._paused != value) {
				this._paused = value;
				if (this._paused) {
					TalkingDataGA.OnEnd();
				}
				else {
					TalkingDataGA.OnStart("YOUR_TALKINGDATA_APP_ID", "develop");
				}
			}
		}
	}
	
	public void Login( string userId)
	{
		if(!string.IsNullOrEmpty(userId))
		{
			nowAccount = TDGAAccount.SetAccount(userId);//设置账户标识
			nowAccount.SetAccountType(AccountType.REGISTERED);//账户类型设置为游戏账
		}
	}
	
	public void NickName(string nickName)
	{
		// NickName, LoginServer and Levelup do nothing until Login has run with a non-empty id.
		if(nowAccount!=null)
		{
			nowAccount.SetAccountName(nickName);
		}
	}
	
	public void LoginServer(string serverName)
	{
		if(nowAccount!=null)
		{
			nowAccount.SetGameServer(serverName);
		}
	}
	
	public void Levelup(int newLevel)
	{
		if(nowAccount!=null)
		{
			nowAccount.SetLevel(newLevel);
		}
	}
	
	public string MissionId {
		get;
		set;
	}
	
	public void BeginMission()
	{
		// Each mission call needs MissionId set first; without it the event is logged as an error
		// and dropped.
		if(string.IsNullOrEmpty(MissionId))
		{
			Debug.LogError("MissionId is null");
			return;
		}
			
		TDGAMission.OnBegin(MissionId);
	}
	
	public void CompleteMission()
	{
		if(string.IsNullOrEmpty(MissionId))
		{
			Debug.LogError("MissionId is null");
			return;
		}
				
		TDGAMission.OnCompleted(MissionId);
	}
	
	public void FailMission(int aliveCnt)
	{
		if(string.IsNullOrEmpty(MissionId))
		{
			Debug.LogError("MissionId is null");
			return;
		}
					
		// The alive count is sent as the failure text.
		TDGAMission.OnFailed(MissionId, aliveCnt.ToString());
	}
	
	void Start ()
	{
		Paused = false;
		TalkingDataGA.SetVerboseLogDisabled();
	}
	
	void OnDestroy() {
		Paused = true;
	}
	
	void OnApplicationPause(bool pause) {
		Paused = pause;
	}
}
