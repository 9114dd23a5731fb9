/*
 * Protobuf entry for one day's sign reward. The constructor creates rewardItem so that CopyFrom
 * can copy the fields and the reward item in place.
 */
using ProtoBuf;



[ProtoContract()]
public class SignReward : object {

	[ProtoMember(1,IsRequired = false)]
	public int day;

	[ProtoMember(2,IsRequired = false)]
	public int vipLevel;

	[ProtoMember(3,IsRequired = false)]
	public int signStatus;

	[ProtoMember(4,IsRequired = false)]
	public RewardItem rewardItem;

	public SignReward(){
		rewardItem = new RewardItem();
	}

	public void CopyFrom(SignReward sou){
		day = sou.day;
		vipLevel = sou.vipLevel;
		signStatus = sou.signStatus;
		rewardItem.CopyFrom(sou.rewardItem);
	}


}
