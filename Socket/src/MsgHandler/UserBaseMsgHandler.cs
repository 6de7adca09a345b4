/*
 * Bridges one account session between a server connection and the user interface. It creates a
 * ServerApi that hands every reply back through ReceiveAnalyticDataToView, which switches on the
 * reply title, turns the payload into a typed object and raises an event. The public request
 * methods only forward to that connection, so each outcome arrives later as a separate reply
 * rather than as a return value. A login reply starts a heartbeat thread and, once, a countdown
 * thread; both read the expiry time and clock offset that login and membertime replies keep
 * current. When a heartbeat goes unanswered, the heartbeat thread builds a new connection and logs
 * in again with the saved credentials, and the resulting login reply starts the next heartbeat
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Socket.DataPackRecive;
using Socket.SocketBase;
using Newtonsoft.Json;

namespace Socket.MsgHandler
{
    /// <summary>
    /// Passed as the handler to its own ServerApi, so replies return here; every event below is
    /// raised only after a null check, so an event with no subscribers is skipped.
    /// </summary>
    public class UserBaseMsgHandler : IMsgHandler
    {
        //事件
        #region 事件监听

        //总后台登录
        public event Action<bool> eventLogin;
        //注册
        public event Action<bool> eventRegister;
        /// <summary>
        /// Like the other bool events in this class, it is only ever raised with true.
        /// </summary>
        public event Action<bool> eventPhoneRegister;
        //改密码
        public event Action<bool> eventChangePassWord;
        //充值成功
        public event Action eventRechargeSuccess;
        //会员续费时间
        public event Action eventScoreExDate;
        //按金额充值
        public event Action eventAmountExDate;
        //启动广告
        public event Action<StartAdvertising> eventAdvertisement;

        //// buyRechangeCode
        public event Action<List<RechargeLinkList>> eventBuyRechangeCode;
        //方案命中
        public event Action<List<string>, string, bool> EventPlanResultUserExpired;
        //首页数据
        public event Action<HomePageData> eventRecieveHomePageData;
        //人气
        public event Action<List<popularity>> eventReceivePopularityData;
        //遗漏
        public event Action<List<Omission>> eventReceiveOmissionAnalysisData;
        //找回密码(手机号方式)
        public event Action<bool> eventRetrievePassWordForPhone;
        //找回密码
        public event Action<bool> eventRetrieveThePassword;
        //服务器失败
        public event Action<string> eventServerFail;
        //上传充值成功
        public event Action eventUpLoadPaySuccess;

        //获取提现账户
        public event Action<List<WithdrawalInfors>> eventReceivewithdrawalInfors;
        //返回积分
        public event Action<ReturnIntegral> eventReceiveReturnIntegral;
        //处理提现请求
        public event Action eventReceiveWithdrawal;
        // 获取分珍记录
        public event Action<List<ReturnRecord>> eventReceiveReturnRecord;
        // 获取下属用户
        public event Action<List<SubordinateUser>> eventReceiveSubordinateUser;

        #endregion
        #region 属性
        /// <summary>事件 | 用户已过期 </summary>
        public Action evnetUserDueHandle;
        //临时验证码
        public string code;

        //用户到期时间(服务器生成)
        private DateTime _ExpiryTime;
        //服务器的时间 + _ServerTimeAndLocalTimeDifference(本地与用户的差值)
        private DateTime _NowServerTime;
        //本地与用户的时间差
        protected TimeSpan _ServerTimeAndLocalTimeDifference;
        //计算用户剩余时间线程
        private Thread threadRefRemainingTime;
        //心跳连接线程
        private Thread threadHeartbeat;
        //查留用户剩余时间
        protected string _UserName;
        //用户剩余时间
        private TimeSpan _ReminingTime;
        //线程退出
        private bool threadExit;
        //连接
        internal ServerApi _server;
        //token
        public string token;
        //重连使用
        private string _uri;
        /// <summary>
        /// Together with _uri, these keep the constructor arguments so Heartbeat can build a
        /// replacement ServerApi with the same settings.
        /// </summary>
        private int _port;
        private string _softId;
        private string _splitStr;
        //心跳线程定时器
        private Timer HeartTimer;
        /// <summary>
        /// Shared by two paths: the heartbeat thread clears it before each heartbeat, and a
        /// "heartbeat" reply sets it. If it is still false nine seconds later, the connection is
        /// replaced.
        /// </summary>
        public bool HeartBeatRetrun;
        /// <summary>
        /// Set by Heartbeat just before it logs in on a replacement connection. The next login reply
        /// then only starts a heartbeat thread and returns, leaving the countdown thread, user name
        /// and eventLogin untouched; ReceiveLogin clears the flag.
        /// </summary>
        private bool _heartbeatReconnect;

        /// <summary>
        /// Shows fixed success messages, and through the three-argument Show it also shows
        /// exception text and replies with unknown titles.
        /// </summary>
        protected IMsgBox _msgbox;
        //用户prove验证过期
        public bool UserExpiry
        {
            get
            {
                // True once the stored expiry is earlier than the local clock shifted by the
                // stored offset; the countdown thread makes the same comparison on each tick.
                return this._ExpiryTime < DateTime.Now + this._ServerTimeAndLocalTimeDifference;
            }
        }
        //用户过期时间差 1 小时 
        public bool UserExpiryFor1Hours
        {
            get
            {
                // Example: with expiry 12:00 and an adjusted clock of 11:30, the difference is
                // -00:30, which is greater than -01:00, so this is true; at 10:30 it is -01:30 and
                // false. It stays true after expiry too.
                return (DateTime.Now + this._ServerTimeAndLocalTimeDifference) - this._ExpiryTime > TimeSpan.Parse("-01:00:00");
            }
        }
        //用户过期时间差 23 小时 59 分
        public bool UserExpiryFor2Hours
        {
            get
            {
                // Same comparison as the one-hour check but with a -23:59 threshold, so an expiry
                // 20 hours away already makes it true.
                return (DateTime.Now + this._ServerTimeAndLocalTimeDifference) - this._ExpiryTime > TimeSpan.Parse("-23:59:00");
            }
        }
        //剩余时间字符串
        public string StrReTime
        {
            get
            {
                // Formats the value the countdown thread last stored, so it lags by up to one tick
                // and reads zero until the first tick after login.
                return Socket.Tools.TimeTools.RemainingTimeShow(_ReminingTime);
            }
        }
        #endregion


        /// <summary>
        /// _userid is only stored; a reconnect logs in with _UserName from the login reply and the
        /// _password saved here.
        /// </summary>
        private string _userid;
        private string _password;
        /// <summary>
        /// Countdown tick in milliseconds, used by the sleep in RefUserRemainingTime.
        /// </summary>
        private int refTime = 1000;



        /// <summary>
        /// Builds the connection immediately, passing this handler so replies come back to
        /// ReceiveAnalyticDataToView. It keeps every argument so Heartbeat can rebuild an identical
        /// connection later.
        /// </summary>
        public UserBaseMsgHandler(string uri, int port, string softId, IMsgBox msgBox, string splitStr = "&sup;")
        {
            _server = new ServerApi(uri, port, softId, this, msgBox, splitStr);
            _msgbox = msgBox;
            _splitStr = splitStr;
            _softId = softId;
            _port = port;
            _uri = uri;
            // Logout handling is attached to this first connection; Heartbeat detaches it from a
            // dropped connection and attaches it to the replacement.
            _server.eventQuitLogin += ExitLogin;
        }


        #region 接受后台数据
        /// <summary>
        /// Routes one reply by exact, case-sensitive title match; a title that differs only in case
        /// falls through to default.
        /// </summary>
        public virtual void ReceiveAnalyticDataToView(string data, string title)
        {
            switch (title)
            {
                case "login":
                    ReceiveLogin(data);
                    break;
                case "reg":
                    ReceiveRegister(data);
                    break;
                case "pwd":
                    ReceiveChangePassWord(data);
                    break;
                case "retrieveThePassword":
                    ReceiveRetrieveThePassword(data);
                    break;
                case "membertime":
                    ReceiveMembertime(data);
                    break;

                case "scoreExDate":
                    ReceiveScoreExDate(data);
                    break;
                case "amountExDate":
                    ReceiveAmountExDate(data);
                    break;
                case "rechargeCode":
                    ReceiveRechargeCode(data);
                    break;
                case "returnIntegral":
                    ReceiveReturnIntegral(data);
                    break;
                case "ad":
                    ReceiveAdvertisement(data);
                    break;
                case "buyRechangeCode":
                    ReceiveBuyRechangeCode(data);
                    break;
                case "heartbeat":
                    ReceiveHeartbeat(data);
                    break;
                //一些公共数据 Start
                case "HomePageXW":
                    ReceiveHomePageData(data);
                    break;
                case "Popularity":
                    ReceivePopularityData(data);
                    break;
                case "OmissionAnalysis":
                    ReceiveOmissionAnalysisData(data);
                    break;

                case "phonereg":
                    ReceivePhoneRegister(data);
                    break;
                case "RetrievePassWordForPhone":
                    ReceiveRetrievePassWordForPhone(data);
                    break;

                // The raw payload is forwarded as the failure text without parsing.
                case "Fail":
                    ServerFail(data);
                    break;
                //一些公共数据 End
                #region 上传充值

                case "uploadPay":
                    ReceiveUpLoadPaySuccess(data);
                    break;
                #endregion
                #region 返佣 上传提现功能

                case "withdrawalInfors":
                    ReceivewithdrawalInfors(data);
                    break;
                case "withdrawal":
                    ReceiveWithdrawal(data);
                    break;
                #endregion
                #region 返佣 新方法
                case "SubordinateUserReturnRecord":
                    ReceiveReturnRecord(data);
                    break;
                #endregion
                #region 返佣 新方法
                case "GetSubordinateUser":
                    ReceiveSubordinateUser(data);
                    break;
                #endregion
                case "LockUserPlayInfo":
                    // The payload is ignored; only a fixed message is shown.
                    ReceiveLockUserPlayInfo();
                    break;
                case "regsms":
                    // Replies titled regsms are accepted and dropped without any event.
                    break;
                default:
                    // Unknown titles go to the three-argument Show, with the title first and the
                    // raw payload second.
                    _msgbox.Show(title, data, "");
                    break;
            }
        }
        #endregion
        #region 发出请求

        /// <summary>
        /// 登录 
        /// </summary>
        /// <param name="userid"></param>
        /// <param name="pass"></param>
        public void Login(string userid, string pass)
        {
            // The password stays in memory because Heartbeat replays it when it logs in on a
            // replacement connection.
            _userid = userid;
            _password = pass;
            // Only sends the request; success is reported later by the "login" reply through
            // eventLogin.
            _server.Login(userid, pass);
        }
        /// <summary>
        /// 请求验证码
        /// </summary>
        /// <param name="soft_id"></param>
        /// <param name="phone"></param>
        public void sendVertifyCode(string soft_id, string phone)
        {
            _server.vertifyCode(soft_id, phone);
        }
        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="soft_id"></param>
        /// <param name="phone"></param>
        /// <param name="code"></param>
        /// <param name="password"></param>
        /// <param name="repassword"></param>
        public void RegisterPhone(string soft_id, string phone, string code, string password, string repassword)
        {
            // Delegates to the six-argument request with an empty membercode.
            _server.registerPhone(soft_id, phone, code, password, repassword, "");
        }


        public void RegisterPhone(string soft_id, string phone, string code, string password, string repassword, string membercode)
        {
            _server.registerPhone(soft_id, phone, code, password, repassword, membercode);
        }
        /// <summary>
        /// 广告 
        /// </summary>
        public void Advertisement()
        {
            _server.Advertisement();
        }
        #region 用户详情 中心
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="oldpassword"></param>
        /// <param name="newpassword"></param>
        /// <param name="repassword"></param>
        public void ChangePasswork(string oldpassword, string newpassword, string repassword)
        {
            // Uses _UserName from the last login reply, so it passes null if no login reply has
            // arrived yet.
            _server.pwd(_UserName, oldpassword, newpassword, repassword);
        }
        /// <summary>
        /// 找回密码(qq方式)
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="QQ"></param>
        /// <param name="passWord"></param>
        /// <param name="rePassWord"></param>
        public void retrieveThePassword(string userName, string QQ, string passWord, string rePassWord)
        {
            _server.retrieveThePassword(userName, QQ, passWord, rePassWord);
        }
        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="passWord"></param>
        /// <param name="repassword"></param>
        /// <param name="QQ"></param>
        /// <param name="code"></param>
        public void register(string userName, string passWord, string repassword, string QQ, string code)
        {
            _server.register(userName, passWord, repassword, QQ, code);
        }
        /// <summary>
        /// 卡链接
        /// </summary>
        public void buyRechangeCode()
        {
            _server.BuyRechangeCode();
        }

        /// <summary>
        /// 充值卡
        /// </summary>
        /// <param name="text"></param>
        public void rechargeCode(string text)
        {
            // The "rechargeCode" reply is handled by ReceiveRechargeCode, which also requests a
            // fresh expiry time.
            _server.rechargeCode(text);
        }

        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="days"></param>
        /// <param name="flag"></param>
        /// <param name="mealid"></param>
        public void scoreExDate(string days, string flag, string mealid)
        {
            // Answered by a "scoreExDate" reply.
            _server.scoreExDate(days, flag, mealid);
        }
        #endregion
        #endregion
        /// <summary>
        /// 接受心跳
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveHeartbeat(string data)
        {
            // Only sets the flag; the heartbeat thread reads it after its nine-second wait.
            HeartBeatRetrun = true;
        }
        /// <summary>
        /// 登陆
        /// </summary>
        /// <param name="msg"></param>
        protected virtual void ReceiveLogin(string msg)
        {
            // After ExitLogin has set threadExit, login replies are ignored completely, so no new
            // threads start after logout.
            try
            {
                //用户退出后处理的响应
                if (this.threadExit)
                    return;

                // A parse failure here or in DateTime.Parse throws into the catch below, which
                // shows the exception and skips eventLogin.
                login _login = Json<login>(msg);
                // over_time arrives as a string and DateTime.Parse reads it using the current
                // culture's rules.
                _ExpiryTime = DateTime.Parse(_login.over_time);

                //  ServerTime -  (time- curenttime ) = ServerCurrtTime
                _NowServerTime = DateTime.Parse(_login.now_time);

                // The offset is local now minus the reply's now_time, plus five seconds, and every
                // expiry check adds it to DateTime.Now. Example: local 10:00:00 and now_time
                // 09:58:00 give 00:02:05, so at that moment the checks compare the expiry against
                // 10:02:05.
                _ServerTimeAndLocalTimeDifference = DateTime.Now - _NowServerTime + TimeSpan.Parse("00:00:05");
                //ServerTime- now_time -(LocalTime - LogintTime) = ServerCurrtTime
                code = _login.code;

                // A heartbeat thread starts on every accepted login reply, including the one after
                // a reconnect; the previous one ends on its own after sending that login and
                // running ConnetNewPlay, or, on any other login reply, when it next wakes.
                threadHeartbeat = new Thread(() =>
                {
                    Heartbeat();
                });
                // Background threads do not keep the process alive when it exits.
                threadHeartbeat.IsBackground = true;
                threadHeartbeat.Name = "心跳线程";
                threadHeartbeat.Start();

                // A reconnect login stops here, because the countdown thread is still running and
                // the session state from the first login still holds.
                if (_heartbeatReconnect)
                {
                    _heartbeatReconnect = false;
                    Console.WriteLine("connet 重连成功！");
                    return;
                }


                // A countdown thread is created only when none exists or the previous one has
                // ended, so repeated login replies do not start a second countdown while one is
                // running.
                if (this.threadRefRemainingTime == null || (!this.threadRefRemainingTime.IsAlive))
                {
                    this.threadRefRemainingTime = new Thread(() =>
                    {
                        RefUserRemainingTime();
                    });
                    this.threadRefRemainingTime.IsBackground = true;
                    this.threadRefRemainingTime.Name = "计时线程";
                    this.threadRefRemainingTime.Start();
                }

                // Set after the threads start; ChangePasswork and the reconnect login both read
                // it.
                _UserName = _login.username;

                // The subclass hook runs before eventLogin subscribers are called.
                LoginSuccessful();


                if (eventLogin != null)
                {
                    eventLogin(true);
                }

            }
            catch (Exception ex)
            {
                // Shows the exception text, the title "login" and the raw reply.
                _msgbox.Show(ex.ToString(), "login", msg);
            }

        }
        /// <summary>
        /// Accepts the two times only when over_time is later than now_time; otherwise it calls the
        /// UserExpiredProcessing hook. The offset here has no five-second margin, and any
        /// exception, including malformed JSON, is swallowed without a message.
        /// </summary>
        private void RefMenberTime(string data)
        {
            try
            {
                UseTimeEnd _bool = Json<UseTimeEnd>(data);

                if (_bool.over_time > _bool.now_time)
                {
                    _ExpiryTime = _bool.over_time;
                    //   now_time是 服务器当前时间,用此时间刷新 _ServerTimeAndLocalTimeDifference ，保证值的正确性
                    _NowServerTime = _bool.now_time;
                    _ServerTimeAndLocalTimeDifference = DateTime.Now - _NowServerTime;
                }
                else
                {
                    UserExpiredProcessing();
                }

            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveRegister(string data)
        {
            // The payload is not read; any reply with this title counts as success.
            _msgbox.Show("注册成功！");
            if (eventRegister != null)
            {
                eventRegister(true);
            }
        }
        /// <summary>
        /// 注册手机号
        /// </summary>
        /// <param name="data"></param>
        private void ReceivePhoneRegister(string data)
        {
            if (eventPhoneRegister != null)
            {
                eventPhoneRegister(true);
            }
        }
        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveChangePassWord(string data)
        {
            _msgbox.Show("修改密码成功！");
            if (eventChangePassWord != null)
            {
                eventChangePassWord(true);
            }
        }
        /// <summary>
        /// 找回密码
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveRetrieveThePassword(string data)
        {
            _msgbox.Show("修改成功！");
            if (eventRetrieveThePassword != null)
            {
                eventRetrieveThePassword(true);
            }
        }


        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveRechargeCode(string data)
        {
            // Order: message, subclass hook, then a membertime request. The new expiry only
            // arrives with the later "membertime" reply, so eventRechargeSuccess fires before the
            // countdown sees the extended time.
            _msgbox.Show("充值成功！");
            OverdueUserRecharge();
            UserLeftTime();
            if (eventRechargeSuccess != null)
            {
                eventRechargeSuccess();
            }
        }
        /// <summary>
        /// 手机号找回密码
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveRetrievePassWordForPhone(string data)
        {
            if (eventRetrievePassWordForPhone != null)
            {
                eventRetrievePassWordForPhone(true);
            }
        }
        /// <summary>
        /// 服务器失败
        /// </summary>
        /// <param name="data"></param>
        private void ServerFail(string data)
        {
            if (eventServerFail != null)
            {
                eventServerFail(data);
            }
        }
        /// <summary>
        /// Empty hook, run on a recharge-code reply before the membertime request is sent.
        /// </summary>
        protected virtual void OverdueUserRecharge()
        {

        }
        /// <summary>
        /// 服务器续费
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveScoreExDate(string data)
        {
            // Here the event fires first and the membertime request is sent after it.
            _msgbox.Show("充值成功！");
            if (eventScoreExDate != null)
            {
                eventScoreExDate();
            }
            UserLeftTime();
        }
        /// <summary>
        /// 充值
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveAmountExDate(string data)
        {
            _msgbox.Show("充值成功！");
            if (eventAmountExDate != null)
            {
                eventAmountExDate();
            }
            UserLeftTime();
        }
        /// <summary>
        /// 启动图片
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveAdvertisement(string data)
        {
            // A JSON null payload deserializes to null and is passed to subscribers as is.
            // Malformed JSON throws out of this method to whoever called
            // ReceiveAnalyticDataToView; the same holds for the other typed receive handlers
            // below.
            var start_Advertising = Json<StartAdvertising>(data);
            if (eventAdvertisement != null)
            {
                eventAdvertisement(start_Advertising);
            }
        }

        private void ReceiveBuyRechangeCode(string data)
        {
            var rechargeLinks = Json<List<RechargeLinkList>>(data);
            if (eventBuyRechangeCode != null)
            {
                eventBuyRechangeCode(rechargeLinks);
            }
        }
        #region 查询返佣系统
        /// <summary>
        /// 返佣数量
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveReturnIntegral(string data)
        {
            ReturnIntegral returnIntegral = Json<ReturnIntegral>(data);

            if (eventReceiveReturnIntegral != null)
            {
                eventReceiveReturnIntegral(returnIntegral);
            }
        }
        #endregion

        #region 一些 公共数据
        /// <summary>
        /// 接受 首页 数据
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveHomePageData(string data)
        {
            HomePageData homePageData = Json<HomePageData>(data);
            if (eventRecieveHomePageData != null)
            {
                eventRecieveHomePageData(homePageData);
            }
        }
        /// <summary>
        /// 接受人气数据
        /// </summary>
        /// <param name="data"></param>
        private void ReceivePopularityData(string data)
        {
            var Popularity = Json<List<popularity>>(data);
            if (eventReceivePopularityData != null)
            {
                eventReceivePopularityData(Popularity);
            }
        }
        /// <summary>
        /// 遗漏分析数据
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveOmissionAnalysisData(string data)
        {
            List<Omission> omissions = Json<List<Omission>>(data);
            if (eventReceiveOmissionAnalysisData != null)
            {
                eventReceiveOmissionAnalysisData(omissions);
            }
        }
        /// <summary>
        /// 会员时间
        /// </summary>
        /// <param name="data"></param>
        protected virtual void ReceiveMembertime(string data)
        {
            // Replaces expiry, server time and offset from a "membertime" reply. The times are
            // DateTime in this type, so Newtonsoft parses them. Membertime resolves to the
            // receive-side type because only Socket.DataPackRecive is imported.
            Membertime _membertime = Json<Membertime>(data);
            _ExpiryTime = _membertime.over_time;
            _NowServerTime = _membertime.now_time;
            // No five-second margin here, unlike ReceiveLogin: local 10:00:00 and now_time
            // 09:58:00 give 00:02:00.
            _ServerTimeAndLocalTimeDifference = DateTime.Now - _NowServerTime;
        }
        #endregion

        //登陆成功 处理
        protected virtual void LoginSuccessful()
        {

        }


        /// <summary>
        /// 计时线程核心代码
        /// </summary>
        private void RefUserRemainingTime(bool loop = true)
        {

            // threadExit is checked before the sleep, so logout stops the loop within one tick,
            // plus any ten-second wait already in progress.
            do
            {
                //结束线程 退出
                if (threadExit) { break; }
                // 线程核心代码
                Thread.Sleep(refTime);
                // 服务器当前时间
                var currentserverTime = (DateTime.Now + _ServerTimeAndLocalTimeDifference);
                // 判断 服务器时间 是否小于 用户有效使用时间
                if (this._ExpiryTime < currentserverTime)
                {
                    //查询下用户的剩余时长
                    UserExpiration();
                    // While expired, each pass takes about eleven seconds (one-second tick plus
                    // this wait), so at most one membertime query goes out per pass. _ReminingTime
                    // is then computed from the clock read before the wait and is negative once
                    // expired.
                    Thread.Sleep(10000);
                }
                //用户剩余时间计算
                _ReminingTime = _ExpiryTime - currentserverTime;

            } while (loop);
        }
        /// <summary>
        /// 用户过期处理
        /// </summary>
        public void UserExpiration()
        {
            // Same as UserLeftTime: it only sends the request.
            UserLeftTime();

        }
        /// <summary>
        /// 查阅下
        /// </summary>
        protected void UserLeftTime()
        {
            // The answer arrives as a "membertime" reply, handled by ReceiveMembertime.
            _server.membertime();
        }
        #region 获取数据

        /// <summary>
        /// 公告 人气 遗漏
        /// </summary>
        public void GetHomePageData()
        {
            _server.HomePageData();
        }
        /// <summary>
        /// 人气
        /// </summary>
        public void GetPopularityData()
        {
            _server.PopularityData();
        }
        /// <summary>
        /// 遗漏分析
        /// </summary>
        public void GetOmissionAnalysis(string lid, string planner, string phasecount)
        {
            // The reply comes back titled "OmissionAnalysis".
            _server.OmissionAnalysisData(lid, planner, phasecount);
        }
        /// <summary>
        /// 找回密码通过手机
        /// </summary>
        /// <param name="Phone"></param>
        /// <param name="Code"></param>
        /// <param name="Password"></param>
        /// <param name="RePassword"></param>
        /// <param name="SoftId"></param>
        public void FuncRetrievePassWordForPhone(string Phone, string Code, string Password, string RePassword, string SoftId)
        {
            // The reply titled "RetrievePassWordForPhone" raises eventRetrievePassWordForPhone.
            _server.RetrievePassWordForPhone(Phone, Code, Password, RePassword, SoftId);
        }
        #endregion
        #region 上传充值

        /// <summary>
        /// 上传支付截图
        /// </summary>
        /// <param name="img"></param>
        public void uploadPay(string img, string topUpType)
        {
            // Delegates with an empty real name.
            _server.UploadPay(img, topUpType, "");
        }

        public void uploadPay(string img, string topUpType, string RealName)
        {
            _server.UploadPay(img, topUpType, RealName);
        }

        /// <summary>
        /// 处理上传截图成功
        /// </summary>
        /// <param name="data"></param>
        public void ReceiveUpLoadPaySuccess(string data)
        {
            // Public, unlike most receive handlers, but normally reached through the "uploadPay"
            // title.
            if (eventUpLoadPaySuccess != null)
            {
                eventUpLoadPaySuccess();
            }
        }
        #endregion
        #region 返佣接口 --------- 提现功能

        /// <summary>
        /// 获取提现账户
        /// </summary>
        public void withdrawalInfors()
        {
            // Answered by a "withdrawalInfors" reply.
            _server.withdrawalInfors();
        }

        /// <summary>
        /// 提现账户返回
        /// </summary>
        /// <param name="data"></param>
        public void ReceivewithdrawalInfors(string data)
        {
            var withdrawalInfors = Json<List<WithdrawalInfors>>(data);
            if (eventReceivewithdrawalInfors != null)
            {
                eventReceivewithdrawalInfors(withdrawalInfors);
            }
        }
        /// <summary>
        /// 请求获取返佣金额
        /// </summary>
        /// <param name="token"></param>
        /// <param name="username"></param>
        /// <param name="soft_id"></param>
        public void GetReturnIntegral(string token, string username, string soft_id)
        {
            // The caller supplies token, user name and id; this handler's token field and
            // _UserName are not used. The reply is titled "returnIntegral".
            _server.returnIntegral(token, username, soft_id);
        }
        /// <summary>
        /// 处理提现请求
        /// </summary>
        /// <param name="amount"></param>
        /// <param name="topUpType"></param>
        public void Withdrawal(string amount, string topUpType)
        {
            // Answered by a "withdrawal" reply, which raises eventReceiveWithdrawal without
            // reading the payload.
            _server.withdrawal(amount, topUpType);
        }

        //上传 云锁
        public void LockUserPlayInfo()
        {
            // The reply titled "LockUserPlayInfo" only shows a fixed message.
            _server.LockUserPlayInfo();
        }
        public void ReceiveLockUserPlayInfo()
        {
            _msgbox.Show("锁定成功！");
        }
        /// <summary>
        /// 处理提现请求 返回
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveWithdrawal(string data)
        {
            if (eventReceiveWithdrawal != null)
            {
                eventReceiveWithdrawal();
            }
        }
        #endregion

        /// <summary>
        /// 查看下属用户分珍 - 请求发送
        /// </summary>
        public void SubordinateUserReturnRecord()
        {
            // Answered by a "SubordinateUserReturnRecord" reply.
            _server.SubordinateUserReturnRecord();
        }
        private void ReceiveReturnRecord(string data)
        {
            var returnRecord = Json<List<ReturnRecord>>(data);

            if (eventReceiveReturnRecord != null)
            {
                eventReceiveReturnRecord(returnRecord);
            }
        }
        /// <summary>
        /// 查看下属用户列表 - 请求发送
        /// </summary>
        public void GetSubordinateUser()
        {
            // Answered by a "GetSubordinateUser" reply.
            _server.GetSubordinateUser();
        }
        /// <summary>
        /// 返回下属用户列表处理
        /// </summary>
        /// <param name="data"></param>
        private void ReceiveSubordinateUser(string data)
        {
            var subordinateUser = Json<List<SubordinateUser>>(data);

            if (eventReceiveSubordinateUser != null)
            {
                eventReceiveSubordinateUser(subordinateUser);
            }
        }


        /// <summary>
        /// Empty hook; RefMenberTime calls it when over_time is not later than now_time.
        /// </summary>
        protected virtual void UserExpiredProcessing()
        {

        }

        public void ExitLogin()
        {
            // Marks the session as ended for the countdown thread and for later login replies,
            // then runs the evnetUserDueHandle callback. It runs when the current connection
            // raises eventQuitLogin, and callers may also invoke it directly. The heartbeat thread
            // ends too, when it next wakes.
            this.threadExit = true;
            if (evnetUserDueHandle != null)
            {
                evnetUserDueHandle();
            }
        }

        /// <summary>
        /// 心跳线程
        /// </summary>
        private void Heartbeat()
        {
            // Each pass clears the flag, sends a heartbeat and waits nine seconds; if a reply sets
            // the flag in that window, the loop repeats.
            while (true)
            {
                HeartBeatRetrun = false;
                this._server.Heartbeat();
                Thread.Sleep(9000);
                // Ends after logout, or once a later login reply has started another heartbeat
                // thread.
                if (threadExit || threadHeartbeat != Thread.CurrentThread) { return; }
                // No reply arrived: ExitLogin is detached so the dropped connection's quit event
                // no longer logs the user out, then that connection is disposed and a replacement
                // is built.
                if (!HeartBeatRetrun)
                {
                    _server.eventQuitLogin -= ExitLogin;
                    _server.ThreadDispose();
                    Thread.Sleep(100);
                    try
                    {
                        _server = new ServerApi(this._uri, this._port, _softId, this, _msgbox, _splitStr);
                    }
                    catch (SockQuitException)
                    {
                        // If construction throws SockQuitException, _server still holds the
                        // disposed connection and the loop starts over from the heartbeat step.
                        continue;
                    }
                    // Only a successfully built replacement leaves the loop.
                    break;
                }
            }
            // Re-attaches logout handling, marks the next login reply as a reconnect, and logs in
            // with the name from the last login reply and the saved password.
            _server.eventQuitLogin += ExitLogin;
            _heartbeatReconnect = true;
            _server.Login(_UserName, _password);
            // Waits two seconds before the ConnetNewPlay hook, then the thread ends; the reconnect
            // login reply starts the next heartbeat thread.
            Thread.Sleep(2000);
            ConnetNewPlay();
        }
        /// <summary>
        /// Empty hook, run on the ending heartbeat thread after the reconnect login has been sent.
        /// </summary>
        protected virtual void ConnetNewPlay()
        {

        }
        protected T Json<T>(string data)
        {
            // Uses default settings: it throws on malformed JSON and returns null for a JSON null.
            return JsonConvert.DeserializeObject<T>(data);
        }
    }


}
