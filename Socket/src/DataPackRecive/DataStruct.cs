/*
 * Declares the shapes that server replies are deserialized into with Newtonsoft.Json. Each public
 * field or property is matched to a JSON key, case-insensitively by default, and members with no
 * matching key keep their defaults. Times come in two forms: login keeps over_time and now_time as
 * strings that are parsed later, while UseTimeEnd and Membertime declare DateTime so the
 * deserializer parses them. A missing array key leaves a list member null rather than empty.
 */
using System;
using System.Collections.Generic;

namespace Socket.DataPackRecive
{
    public class CustomerServiceQQ
    {
        public string title;
        public string qq;
        public string Qgroup;
        public string url;
    }

    public class FoundQunList
    {
        /// <summary>
        /// Titles appear both as strings and as ints; each is filled only from its own key.
        /// </summary>
        public string id { get; set; }
        public string bigtitle { get; set; }
        public string smalltitle { get; set; }
        public int bigtitleInt { get; set; }
        public int smalltitleInt { get; set; }
    }

    public class historyPlays
    {
        public string lid;

        public List<historyPlay> historyPlay;
    }

    public class historyPlay
    {
        public string num;
        public string number;
    }

    public class HomePageData
    {
        public string Disclaimer { get; set; }
        public string PromotionNotes { get; set; }
        /// <summary>
        /// A public field rather than a property; Newtonsoft fills both the same way.
        /// </summary>
        public List<Notice> Notice;
        public string qunNotice { get; set; }
    }
    public class Notice
    {
        /// <summary>
        /// These object-typed members receive a Newtonsoft token for a JSON object or array, a
        /// primitive value, or null.
        /// </summary>
        public object User { get; set; }
        public string NoticeName { get; set; }
        public object notice { get; set; }
        public string CreateTime { get; set; }
    }

    /// <summary>
    /// power is nullable, so a missing or null key leaves it null instead of zero. qun stays false
    /// when its key is absent, because the initializer runs before deserialization fills members.
    /// </summary>
    public class Login301
    {
        public string code;
        public string over_time;
        public string now_time;
        public string token;
        public List<Power> powerList;
        public int? power;
        public bool qun = false;
    }

    public class Power
    {
        public string name;
        public int val;
    }

    public class lotteryAndPlannerData
    {
        public string lotteryId;

        public PlannerAndPlan lotteryData;
    }


    public class PlannerAndPlan
    {
        public List<string> planer;

        public List<Plan> planname;
    }

    public class Plan
    {
        public string title;

        public List<string> content;

    }

    public class LotteryId
    {
        public string Lottery_id;
        public string Lottery_name;
    }

    /// <summary>
    /// The handler's "membertime" reply fills this type and reads only the two times. A time string
    /// the deserializer cannot read as a DateTime makes the whole parse throw.
    /// </summary>
    class Membertime
    {
        public DateTime over_time;
        public DateTime now_time;
        public int score;
    }

    public class nextPlan
    {
        public string num;
        public string number;
        public DateTime next_time;
        public DateTime date_time;
    }

    public class Omission
    {
        public string planName { get; set; }
        public string updateTime { get; set; }
        public string cycle { get; set; }
        public string winProbability { get; set; }
        public string win { get; set; }
        public string maxWin { get; set; }
        public string fail { get; set; }
        public string maxFail { get; set; }
    }

    public class PlanResult
    {
        public string plan;
        public string cycle { get; set; }
        public string winningRate { get; set; }
        public string win { get; set; }
        public string maxWin { get; set; }
        public string fail { get; set; }
        public string maxFail { get; set; }
        public string planname { get; set; }
    }

    public class PlanResultData
    {
        public string lid;

        public string planer;

        public List<PlanResult> planDatas;

        public string phasecount;
    }


    public class PlanResultDataQun
    {
        public string num;
        public string number;
        public string lid;

        public string planer;

        public List<PlanResult> planDatas;

        public string phasecount;
    }

    public class PlanResultAllDay
    {
        public string planname { get; set; }
        public string plan { get; set; }
        /// <summary>
        /// Unlike in PlanResult, the counters here are ints, so a non-numeric value in the reply
        /// makes the parse fail.
        /// </summary>
        public int cycle { get; set; }
        public string WinningRate { get; set; }
        public int Win { get; set; }
        public int MaxWin { get; set; }
        public int Fail { get; set; }
        public int MaxFail { get; set; }
    }

    public class PlanResualtAllDayData
    {
        /// <summary>
        /// lid and softId are ints here, while the other plan result types carry lid as a string.
        /// </summary>
        public int lid { get; set; }
        public int softId { get; set; }
        public string planer { get; set; }
        public List<PlanResultAllDay> planDatas { get; set; }
        public string plandate { get; set; }
        public string phasecount { get; set; }

    }

    /// <summary>
    /// Internal, like Membertime, so it is visible only inside this assembly.
    /// </summary>
    class PlanUpdatePush
    {
        public string lid;

        public string plandate;
    }

    public class popularity
    {
        public int LotteryId { get; set; }
        public string Planner { get; set; }
        public string Planname { get; set; }
        public int PhaseCount { get; set; }
        public int Popularity { get; set; }
    }


    public class PostAdminQun
    {
        public Admin admin { get; set; }

        public List<UserItem> user { get; set; }

        public Statistics statistics { get; set; }
    }

    public class Admin
    {
        public string id { get; set; }
        public string username { get; set; }
        public string over_time { get; set; }
        public string on_line_time { get; set; }
        public string sub_login_time { get; set; }
    }

    public class UserItem
    {
        public string id { get; set; }
        public string username { get; set; }
        public string power { get; set; }
        public string sub_expire_time { get; set; }
        public string on_line_time { get; set; }
        public string sub_login_time { get; set; }

    }

    public class Statistics
    {
        public string id { get; set; }
        public string uid { get; set; }
        public string qun_quota { get; set; }
        public string qun_quota_num { get; set; }
        public string qun_adim { get; set; }
        public string qun_adim_num { get; set; }
        public string qun_batch { get; set; }
        public string qun_batch_num { get; set; }
        public string qun_notice { get; set; }
    }

    /// <summary>
    /// Every value except PlayLock is a string, so score and the other amounts arrive unparsed.
    /// </summary>
    public class ReturnIntegral
    {
        public string score { get; set; }
        public string account { get; set; }
        public string over_time { get; set; }
        public string PayAli { get; set; }
        public string payAliUrl { get; set; }
        public string PayWechat { get; set; }
        public string payWechatUrl { get; set; }
        public string RealName { get; set; }
        public bool PlayLock { get; set; }
    }

    public class selectScoreEx
    {
        public int id;
        public string bigtitle;
        public string smalltitle;
    }

    public class Softad
    {
        public string imgpath;
        public string img_wz;
        public string url;
    }

    public class SubordinateUser
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public string Username { get; set; }
        /// <summary>
        /// 加入时间
        /// </summary>
        public string Create_time { get; set; }
    }

    public class ReturnRecord
    {
        /// <summary>
        /// 返回用户
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 产生返佣的用户
        /// </summary>
        public string SubordinateUserName { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public string Amount { get; set; }
        /// <summary>
        /// 返佣详情
        /// </summary>
        public string ChangeMsg { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public string CreatTime { get; set; }
    }

    public class VersionNew
    {
        /// <summary>
        /// A double, so versions compare numerically and trailing zeros are lost, for example 1.10
        /// and 1.1 are the same value.
        /// </summary>
        public double ver;
        //更新包
        public string url;
        //更新说明
        public string update_exp;
    }

    #region 返佣 提现功能 ======= 声明类
    /// <summary>
    /// 提现账户 
    /// </summary>
    public class withdraw
    {
        public string OrderNo { get; set; }
        public string Amount { get; set; }
        public string OrderState { get; set; }
        public string OrderType { get; set; }
        public string CreateTime { get; set; }
    }
    /// <summary>
    /// 提现账户 描述
    /// </summary>
    public class WithdrawalInfors
    {
        /// <summary>
        /// Same fields as withdraw plus runChange; the handler deserializes a list of these for the
        /// "withdrawalInfors" reply.
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public string Amount { get; set; }
        /// <summary>
        /// 订单状态
        /// </summary>
        public string OrderState { get; set; }
        /// <summary>
        /// 账户类型
        /// </summary>
        public string OrderType { get; set; }
        public string CreateTime { get; set; }
        public string runChange { get; set; }


    }
    #endregion

    /// <summary>
    /// Times are strings here; ReceiveLogin turns them into DateTime with DateTime.Parse, which
    /// throws on a format the current culture cannot read.
    /// </summary>
    public class login
    {
        public string username;
        public string code;
        public string over_time;
        public string now_time;
    }

    /// <summary>
    /// Read by RefMenberTime, which compares the two times directly.
    /// </summary>
    public class UseTimeEnd
    {
        public DateTime over_time;
        public DateTime now_time;
    }

    public class StartAdvertising
    {
        public string imgpath;
        public string url;
        public string qq;
        public List<string> qq2;
        public string IndexUrl;
        public List<ServerConfig> ServerConfigs;
    }

    /// <summary>
    /// A plain key/value pair; because ServerConfigs is a list, duplicate keys are kept as separate
    /// entries.
    /// </summary>
    public class ServerConfig
    {
        public string key;
        public string value;
    }

    public class RechargeLinkList
    {
        public string url;
        public string title;
    }
}
