/*
 * Protobuf messages for the main data exchange. MainPBReq sends four plain strings. MainPBResponse
 * returns player info and a formation. MainPBRespExt wraps that response together with forty
 * further members, covering lists of items and records, two ints for the current DaGuan and
 * XiaoGuan, and one nested reply message per game feature. Every member is tagged as required, and
 * the extended constructor creates each of its fifteen lists so that none of them starts out null.
 */
using ProtoBuf;
using System.Collections.Generic;


[ProtoContract]
public class MainPBReq
{
    [ProtoMember(1,IsRequired=true)]
    public  string  channel;
    
    [ProtoMember(2,IsRequired=true)]
    public  string  sub_channel;
    
    [ProtoMember(3,IsRequired=true)]
    public string plat;
        
    [ProtoMember(4,IsRequired=true)]
    public string udid;
}

[ProtoContract]
public class MainPBResponse
{
    /// <summary>
    /// The numbers in ProtoMember are each field's identity on the wire, so renumbering or reusing
    /// one stops data written with the old numbers from decoding into the right field.
    /// </summary>
    [ProtoMember(1,IsRequired=true)]
    public PlayerInfo playerInfo;

    [ProtoMember(2,IsRequired=true)]
    public Formation formation;
}

[ProtoContract]
public class MainPBRespExt
{
    /// <summary>
    /// The basic response is nested whole as field 1 rather than copied, so a reader reaches its
    /// player info and formation through resp.
    /// </summary>
    [ProtoMember(1,IsRequired=true)]
    public MainPBResponse resp;

    [ProtoMember(2,IsRequired=true)]
    public List<WuJiangBase> wuJiangs;

    [ProtoMember(3,IsRequired=true)]
    public List<PackageItemInfo> packageItems;

    [ProtoMember(4,IsRequired=true)]
    public List<WuJiang> wuJiangDetails;

    [ProtoMember(5,IsRequired=true)]
    public List<LieZhuanItem> lieZhuans;

    [ProtoMember(6,IsRequired=true)]
    public List<DaGuanIndex> pveDaGuanIndex;

    [ProtoMember(7,IsRequired=true)]
    public List<DaGuanDetail> pveDaGuanDetails;

    [ProtoMember(8,IsRequired=true)]
    public List<StoreRefreshItem> storeRefreshItems;

    [ProtoMember(9,IsRequired=true)]
    public List<YaoShuiItem> yaoShuis;

    /// <summary>
    /// These IDs are plain ints, so they default to 0 rather than null on a newly constructed
    /// instance.
    /// </summary>
    [ProtoMember(10,IsRequired=true)]
    public int currentDaGuanID;

    [ProtoMember(11,IsRequired=true)]
    public int currentXiaoGuanID;

    [ProtoMember(12,IsRequired=true)]
    public List<GiftItem> gifts;

    [ProtoMember(13,IsRequired=true)]
    public PayGiftResp payGiftResp;

    [ProtoMember(14,IsRequired=true)]
    public BuyResp buySilver;

    [ProtoMember(15,IsRequired=true)]
    public BuyResp buyPower;

    [ProtoMember(16,IsRequired=true)]
    public MonthCardResp monthCard;

    [ProtoMember(17,IsRequired=true)]
    public FirstPayGiftResp firstPayGift;

    [ProtoMember(18,IsRequired=true)]
    public LookForInitResp lookForInit;

    /// <summary>
    /// This refreshTime is an int, while the refreshTime in LoadTimeResp is a long.
    /// </summary>
    [ProtoMember(19,IsRequired=true)]
    public int refreshTime;

    [ProtoMember(20,IsRequired=true)]
    public PlayerMailInfo mails;

    [ProtoMember(21,IsRequired=true)]
    public PVPInfo pvpInfo;

    /// <summary>
    /// The rewards and mowangRewards fields share the RewardRecord element type but sit under
    /// separate tags, 22 and 34, so their entries never mix.
    /// </summary>
    [ProtoMember(22,IsRequired=true)]
    public List<RewardRecord> rewards;

    [ProtoMember(23,IsRequired=true)]
    public AlwaysAttackInfo alwaysAttackInfo;

    [ProtoMember(24,IsRequired=true)]
    public List<AlwaysAttackDaGuanItem> alwaysAttackDaGuans;

    [ProtoMember(25,IsRequired=true)]
    public List<AlwaysAttackWuJiang> alwaysAttackWuJiangs;

    [ProtoMember(26,IsRequired=true)]
    public SignInitResp signInitResp;

    [ProtoMember(27,IsRequired=true)]
    public VIPGiftResp vipGiftResp;

    [ProtoMember(28,IsRequired=true)]
    public FreePowerResp freePowerResp;

    [ProtoMember(29,IsRequired=true)]
    public SysInfo sysInfo;

    [ProtoMember(30,IsRequired=true)]
    public HengSaoInitPB hengSaoInitPb;

    [ProtoMember(31,IsRequired=true)]
    public QunXiongInitPB qunxiong;

    [ProtoMember(32,IsRequired=true)]
    public MoWangResp mowang;

    [ProtoMember(33,IsRequired=true)]
    public List<FightSoulItem> fightSouls;

    [ProtoMember(34,IsRequired=true)]
    public List<RewardRecord> mowangRewards;

    [ProtoMember(35,IsRequired=true)]
    public InitHuBaoResp initHuBaoResp;

    [ProtoMember(36,IsRequired=true)]
    public TongTianInitResp tongTianInitResp;

    [ProtoMember(37,IsRequired=true)]
    public WangZhePB wangZheInfo;

    [ProtoMember(38,IsRequired=true)]
    public VIPLevelGiftResp vipLevelGiftResp;

    [ProtoMember(39,IsRequired=true)]
    public HuntSoulInitResp huntSoulInitResp;

    [ProtoMember(40,IsRequired=true)]
    public RewardWuJiangInitResp rewardWuJiangInitResp;

    /// <summary>
    /// Unlike the other Resp members, which each hold one message, growthFundResps holds a list of
    /// them.
    /// </summary>
    [ProtoMember(41,IsRequired=true)]
    public List<GrowthFundResp> growthFundResps;
    /// <summary>
    /// Only the list members are created here, so the nested message members stay null until data
    /// fills them.
    /// </summary>
    public MainPBRespExt()
    {
        wuJiangs=new List<WuJiangBase>();
        packageItems=new List<PackageItemInfo>();
        wuJiangDetails=new List<WuJiang>();
        lieZhuans=new List<LieZhuanItem>();
        pveDaGuanIndex=new List<DaGuanIndex>();
        pveDaGuanDetails=new List<DaGuanDetail>();
        storeRefreshItems=new List<StoreRefreshItem>();
        yaoShuis=new List<YaoShuiItem>();
        gifts=new List<GiftItem>();
        rewards=new List<RewardRecord>();
        alwaysAttackDaGuans=new List<AlwaysAttackDaGuanItem>();
        alwaysAttackWuJiangs=new List<AlwaysAttackWuJiang>();
        mowangRewards=new List<RewardRecord>();
        fightSouls=new List<FightSoulItem>();
        growthFundResps=new List<GrowthFundResp>();
    }
}
