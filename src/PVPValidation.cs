using UnityEngine;
using ProtoBuf;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// 服务器新的验证格式，用protobuf打包.
/// </summary>
[ProtoContract]
public class ValidationPB
{
    /// <summary>
    /// 副本ID
    /// </summary>
    [ProtoMember(1, IsRequired=true)]
    public string battledID;

    /// <summary>
    /// 玩家闯关的最新进度.
    /// </summary>
    [ProtoMember(2, IsRequired = true)]
    public string passID;

    /// <summary>
    /// 段落等级
    /// </summary>
    [ProtoMember(3, IsRequired=true)]
    public string difficulty;

    /// <summary>
    /// 验证数据
    /// </summary>
    [ProtoMember(4, IsRequired=true)]
    public byte[] bytes;
}

/// <summary>
/// 验证数据单元
/// </summary>
public class ValidationItem
{
    /// <summary>
    /// 阵营类型
    /// </summary>
    private Soldier.CampType campType;

    /// <summary>
    /// 普通攻击 or 技能攻击
    /// </summary>
    private AttackType atkType;

    /// <summary>
    /// 技能ID是否可省略.
    /// </summary>
    private bool hasPre;

    /// <summary>
    /// 技能ID
    /// </summary>
    private int attackID;

    /// <summary>
    /// 间隔时间.
    /// </summary>
    private float fromLastTime;

    /// <summary>
    /// 攻击者可替换武将ID
    /// </summary>
    private int redID;

    /// <summary>
    /// 受击者可替换武将ID
    /// </summary>
    private int blackID;
	
	/// <summary>
	/// Gets or sets the type of the camp.
	/// </summary>
	/// <value>The type of the camp.</value>
	public Soldier.CampType CampType
	{
		set { campType = value; }
		get { return campType; }
	}
	
	/// <summary>
	/// Gets or sets the type of the atk.
	/// </summary>
	/// <value>The type of the atk.</value>
	public AttackType AtkType
	{
		set { atkType = value; }
		get { return atkType; }
	}
	
	/// <summary>
	/// 技能ID.
	/// </summary>
	/// <value>The attack I.</value>
	public int AttackID
	{
		set { attackID = value; }
		get { return attackID; }
	}
	
	/// <summary>
	/// Gets or sets a value indicating whether this ValidationItem has pre.
	/// </summary>
	/// <value><c>true</c> if has pre; otherwise, <c>false</c>.</value>
    public bool HasPre
    {
        set { hasPre = value; }
        get { return hasPre; }
    }
	
	/// <summary>
	/// 距离上次触发时间间隔
	/// </summary>
	/// <value>From last time.</value>
	public float FromLastTime
	{
		set 
		{ 
            // Negative values become 0, e.g. -2 becomes 0; the one-byte limit of 255 is applied in ToBytes.
            if (value <= 0)
            {
                fromLastTime = 0;
            }
            else
            {
                this.fromLastTime = value;
            }
		}
		get { return fromLastTime; }
	}
	
	/// <summary>
	/// 红武将ID
	/// </summary>
	/// <value>The red I.</value>
	public int RedID
	{
		set { redID = value; }
		get { return redID; }
	}
	
	/// <summary>
	/// 受击者武将的ID.
	/// </summary>
	/// <value>The black I.</value>
	public int BlackID
	{
		set { blackID = value; }
		get { return blackID; }
	}
	
	/// <summary>
	/// 转化为二进制的形式.
	/// </summary>
    public void ToBytes(List<byte> bytes)
    {
        byte n = 0;
        if (hasPre)
        {
            n = 0x10;
        }

        // Packed byte: bit 7 camp, bits 5-6 attack type, bit 4 the hasPre flag, bits 0-3 the low
        // four bits of redID, so redID above 15 wraps.
        n = (byte)(n | (int)campType << 7 | (int)atkType << 5 | redID & 0xF);
        bytes.Add(n);

        // Items with hasPre leave out the time byte, so the reader must check bit 4 before reading
        // the next byte.
        if (!hasPre)
        {
            if (atkType == AttackType.Skill)
	        {
                // Skill gaps are stored in whole seconds, normal gaps in tenths; e.g. 2.34 s gives
                // 2 for a skill and 23 for a normal attack.
                bytes.Add((byte)Mathf.Min(Mathf.RoundToInt(fromLastTime), byte.MaxValue));
	        }
	        else
	        {
                int time = Mathf.RoundToInt(fromLastTime * 10);
		        if (time > byte.MaxValue)
                {
                    // Tenths cap at 255, so a normal gap is at most 25.5 s.
                    time = byte.MaxValue;
                }
                
                bytes.Add((byte)time);
	        }
        }

        // blackID is cast to one byte, so values above 255 wrap.
        bytes.Add((byte)blackID);
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        ToString(builder);
        return builder.ToString();
    }

    public void ToString(StringBuilder builder)
    {
        builder.Append(campType).Append(',')
            .Append(atkType).Append(',')
            .Append(hasPre);

        if (!hasPre)
        {
            builder.Append(',')
                .Append(fromLastTime);
        }

        builder.Append(',')
            .Append(redID).Append(',')
            .Append(blackID);
    }
}

/// <summary>
/// 验证数据
/// </summary>
public class ValidationData
{
    /// <summary>
    /// 一次战斗开始的时间.
    /// </summary>
    private float startTime;

    /// <summary>
    /// 副本ID
    /// </summary>
    private string battledID;

    /// <summary>
    /// 玩家闯关的最新进度.
    /// </summary>
    private string passID;

    /// <summary>
    /// 段落等级
    /// </summary>
    private string difficulty;

    // List
    private List<ValidationItem> validations;

    // 用来优化掉有重复技能ID的item.
    private Dictionary<int, int> attacks;

    // 此武将普通攻击的间隔时间.
    Dictionary<int, float> attackTime;

    // 此武将技能攻击的间隔时间.
    Dictionary<int, float> skillTime;

    /// <summary>
    /// 出现在我方阵营的敌人.
    /// </summary>
    Dictionary<int, bool> enemies;

    public ValidationData()
    {
        validations = new List<ValidationItem>();
        attacks = new Dictionary<int, int>();
        attackTime = new Dictionary<int, float>();
        skillTime = new Dictionary<int, float>();
        enemies = new Dictionary<int, bool>();
    }
	
	/// <summary>
	/// Gets or sets the start time.
	/// </summary>
	/// <value>The start time.</value>
	public float StartTime 
	{
		set 
		{
			startTime = value;
		}
		get
		{
			return startTime;
		}
	}
	
	/// <summary>
	/// Gets or sets the battled I.
	/// </summary>
	/// <value>The battled I.</value>
	public string BattledID
	{
		set 
		{
			battledID = value;
		}
		get
		{
			return battledID;
		}
	}

	/// <summary>
	/// Gets or sets the pass I.
	/// </summary>
	/// <value>The pass I.</value>
	public string PassID 
	{
		set
		{
			passID = value;
		}
		get
		{
			return passID;
		}
	}
	
	/// <summary>
	/// Gets or sets the difficulty.
	/// </summary>
	/// <value>The difficulty.</value>
	public string Difficulty 
	{
		set
		{
			difficulty = value;
		}
		get
		{
			return difficulty;
		}
	}
	
	/// <summary>
	/// Gets the validations.
	/// </summary>
	/// <value>The validations.</value>
	public ValidationItem[] Validations
	{
		get { return this.validations.ToArray(); }
	}
	
	/// <summary>
	/// Adds the validation item.
	/// </summary>
	/// <param name="item">Item.</param>
	public void AddValidationItem(ValidationItem item)
	{
        this.validations.Add(item);
	}

    /// <summary>
    /// add for erring
    /// </summary>
    /// <param name="enemyID"></param>
    public void AddEnemy(int enemyID)
    {
        if (!enemies.ContainsKey(enemyID))
        {
            enemies.Add(enemyID, true);
            // Offset by 1000 to match the key ScanHasSameAttackID builds for camp value 1 plus
            // blackID, seeding that target's first gap from the moment it appeared.
            int id = 1000 + enemyID;
            float time = Time.time - this.startTime;
            attackTime.Add(id, time);
            skillTime.Add(id, time);
        }
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    public void Clear()
    {
        validations.Clear();
        attacks.Clear();
        attackTime.Clear();
        skillTime.Clear();
        enemies.Clear();
    }

    /// <summary>
    /// 扫描危险项，并清理
    /// </summary>
    private void ScanHasSameAttackID()
    {
        for (int i = 0; i < validations.Count; ++i)
        {
            ValidationItem validation = validations[i];
            int index = validation.CampType == Soldier.CampType.A ? validation.RedID : validation.BlackID;
            // Key is camp times 1000 plus the acting hero's slot: redID for camp A, blackID for
            // the other camp.
            int key = (int)validation.CampType * 1000 + index;
            // The same hero repeating its last attack ID is marked hasPre with zero gap; its time
            // does not update the stored timestamps.
            if (attacks.ContainsKey(key) && 
                attacks[key] == validation.AttackID)
            {
                validation.HasPre = true;
                validation.FromLastTime = 0f;
                continue;
            }
            else
            {
                if (!attacks.ContainsKey(key))
                {
                    attacks.Add(key, validation.AttackID);
                }
                else
                {
                    attacks[key] = validation.AttackID;
                }
            }
            
            validation.HasPre = false;
            float fromLastTime = validation.FromLastTime;

            if (validation.AtkType == AttackType.Normal)
            {
                if (attackTime.ContainsKey(key))
                {
                    // FromLastTime held absolute battle time until here; it becomes the gap since
                    // the last same-type attack from this key. The first one keeps its absolute
                    // time.
                    validation.FromLastTime = fromLastTime - attackTime[key];
                    attackTime[key] = fromLastTime;
                }
                else
                {
                    attackTime.Add(key, fromLastTime);
                }
            }
            else
            {
                if (skillTime.ContainsKey(key))
                {
                    validation.FromLastTime = fromLastTime - skillTime[key];
                    skillTime[key] = fromLastTime;
                }
                else
                {
                    skillTime.Add(key, fromLastTime);
                }
            }
        }
    }

    /// <summary>
    /// ToByte.
    /// </summary>
    /// <returns>The to byte.</returns>
    public ValidationPB ToPB()
    {
        // ScanHasSameAttackID changes items in place and reads attacks and timestamps without
        // clearing them, so calling ToPB twice without Clear gives different bytes.
        ScanHasSameAttackID();
        List<byte> bytes = new List<byte>();
        
        for (int i = 0; i < validations.Count; ++i)
        {
            validations[i].ToBytes(bytes);
        }
        
        ValidationPB pb = new ValidationPB();
        pb.battledID = battledID;
        pb.passID = passID;
        pb.difficulty = difficulty;
        pb.bytes = bytes.ToArray();
        return pb;
    }

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        ToString(builder);
        return builder.ToString();
    }

    public void ToString(StringBuilder builder)
    {
        int count = validations.Count;
        for (int i = 0; i < count; ++i)
        {
            validations[i].ToString(builder);
            if (i < count - 1)
            {
                builder.Append('\n');
            }
        }
    }
}

/// <summary>
/// 验证数据.
/// </summary>
public class Validation : SingletonBehaviour<Validation>
{
    /// <summary>
    /// 验证数据
    /// </summary>
    private ValidationData data = new ValidationData();

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Init the Validation with the specified battleID.
    /// </summary>
    /// <param name="battleID">Battle I.</param>
    public void Init(string battleID, string passID, string difficulty)
    {
		// Clear first so attacks and timestamps from an earlier battle do not carry into this one.
		data.Clear();
		data.StartTime = Time.time;
		data.BattledID = battleID;
        data.PassID = passID;
        data.Difficulty = difficulty;
    }

	/// <summary>
	/// Adds the attack.
	/// </summary>
	/// <param name="campType">Camp type.</param>
	/// <param name="atkType">Atk type.</param>
	/// <param name="atkID">Atk I.</param>
	/// <param name="redID">Red I.</param>
	/// <param name="blackID">Black I.</param>
	public void AddAttack(Soldier.CampType campType, AttackType atkType, int atkID, int redID, int blackID)
	{
        // Registering the target first seeds its timestamps before this item is added.
        data.AddEnemy(blackID);

		ValidationItem validation = new ValidationItem();
        validation.CampType = campType;
        validation.AtkType = atkType;
        // Stored as absolute time since battle start; ToPB later turns it into a gap.
        validation.FromLastTime = Time.time - data.StartTime;
        validation.AttackID = atkID;
        validation.RedID = redID;
        validation.BlackID = blackID;
        data.AddValidationItem(validation);
	}
	
	/// <summary>
	/// 测试数据.
	/// </summary>
	IEnumerator AddData()
	{
		Init("1", "3", "1");
		
		for (int i = 0; i < 20; ++i)
		{
			yield return new WaitForSeconds(Random.Range(0.1f, 0.3f));
			
			Soldier.CampType campType = (Soldier.CampType)Random.Range(0, 2);
			AttackType atype = (AttackType)Random.Range(0, 2);
			int atkID = i; 
			int randAtk;
			if (campType == Soldier.CampType.A)
			{
				int redID = Random.Range(0, 4);
				randAtk = Random.Range(1, 11);
				for (int j = 0; j < randAtk; ++j)
				{
					int blackID = Random.Range(0, 20);
					yield return null;
					AddAttack(campType, atype, atkID, redID, blackID);
				}
			}
			else
			{
				int blackID = Random.Range(0, 20);
				int randAtk2 = Random.Range(1, 5);
				for (int j = 0; j < randAtk2; ++j)
				{
					int redID = Random.Range(0, 4);
					yield return null;
					AddAttack(campType, atype, atkID, redID, blackID);
				}
			}
		}
		
        ValidationPB pb = data.ToPB();
        Debug.Log(data.ToString());
        SingletonBehaviour<HttpBehaviour>.instance.Request("validation", pb, delegate(string error, ServerAccept resp)
        {
        });
	}

    public void Test()
    {
		StartCoroutine(AddData());
    }
}
