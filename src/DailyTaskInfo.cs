/*
 * Protobuf message with the player's daily tasks. FindTask scans the list in order by taskId and
 * returns the first match, or null if there is none.
 */
using UnityEngine;
using System.Collections.Generic;
using ProtoBuf;

[ProtoContract]
public class DailyTaskInfo
{
	[ProtoMember(1, IsRequired = false)]
	//任务集合
	public List<TaskContent> tasks;
	
	public DailyTaskInfo()
	{
		this.tasks = new List<TaskContent>();
	}

	//根据任务id查询可是否存在，存在则返回任务实体，否则返回null
	public TaskContent FindTask(string taskId)
	{
		foreach (TaskContent task in tasks)
		{
			if (task.taskId == taskId)
			{
				return task;
			}
		}
		
		return null;
	}
}
