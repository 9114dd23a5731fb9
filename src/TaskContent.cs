/*
 * Protobuf message for one daily task: progress as curTime out of totalTime, a claimed flag, and a
 * list of Reward id and count pairs. CopyFrom overwrites this instance with another's values and
 * reuses the existing Reward objects when the counts match.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using ProtoBuf;

[ProtoContract]
public class TaskContent
{
	//任务id
	[ProtoMember(1, IsRequired = true)]
	public string taskId;
	//任务类型
	[ProtoMember(2, IsRequired = true)]
	public int taskType;
	//领要求的总次数
	[ProtoMember(3, IsRequired = true)]
	public int totalTime;
	//已完成次数
	[ProtoMember(4, IsRequired = true)]
	public int curTime;
	//是否已经领过
	[ProtoMember(5, IsRequired = true)]
	public bool clickReward;
	//奖励集合
	[ProtoMember(6, IsRequired = false)]
	public List<Reward> rewards;
	
	/// <summary>
	/// Creating the list here means a new TaskContent starts with an empty, non-null rewards list.
	/// </summary>
	public TaskContent(){
		this.rewards = new List<Reward>();
	}
	
	public void CopyFrom(TaskContent sou)
	{
		this.taskId = sou.taskId;
		this.taskType = sou.taskType;
		this.totalTime = sou.totalTime;
		this.curTime = sou.curTime;
		this.clickReward = sou.clickReward;
		// With equal counts, each Reward is updated in place, so references already held to them
		// see the new values. Otherwise the list is rebuilt from fresh copies; copying 3 rewards
		// onto 2 clears the list and adds 3 new ones.
		if (this.rewards.Count == sou.rewards.Count)
		{
			for (int i = 0; i < this.rewards.Count; ++i)
			{
				this.rewards[i].CopyFrom(sou.rewards[i]);
			}
		}
		else
		{
			this.rewards.Clear();
			for (int i = 0; i < sou.rewards.Count; ++i)
			{
				Reward one = new Reward();
				one.CopyFrom(sou.rewards[i]);
				this.rewards.Add(one);
			}
		}
	}
	
	[ProtoContract]
	public class Reward
	{
		//掉落物ID
		[ProtoMember(1, IsRequired = true)]
		public string id;
		//掉落数量
		[ProtoMember(2, IsRequired = true)]
		public int count;
		
		public void CopyFrom(Reward sou)
		{
			this.id = sou.id;
			this.count = sou.count;
		}
	}
}
