/*
 * Protobuf reply for sign-in setup. CopyFrom deep-copies each reward. TodaySignReward looks for
 * day signTotal + 1 when any reward has signStatus 1, otherwise for day signTotal, and gives null
 * when no reward matches. Example: signTotal 4 with a status-1 reward gives the day 5 reward.
 */
using System.Collections.Generic;
using ProtoBuf;



[ProtoContract()]
public class SignInitResp : object {

	[ProtoMember(1,IsRequired = false)]
	public int signTotal = default(int);

	[ProtoMember(2,IsRequired = false)]
	public int month;

	[ProtoMember(3,IsRequired = false)]
	public List<SignReward> signRewards;

	public SignInitResp(){

		signRewards = new List<SignReward>();
	}

	public void CopyFrom(SignInitResp sou){

		signTotal = sou.signTotal;
		month = sou.month;

		signRewards.Clear();
		for(int i=0;i<sou.signRewards.Count;i++){
			var reward = new SignReward();

			reward.CopyFrom(sou.signRewards[i]);
			signRewards.Add(reward);
		}
	}

	public SignReward TodaySignReward{
		get{
			bool todayCanSign = signRewards.Exists( (reward) => {return reward.signStatus == 1; });
			
			return signRewards.Find( (reward) =>{ 
				var tDay = todayCanSign ? signTotal +1: signTotal; 
				return reward.day == tDay ;
			});
		}
	}

}
