/*
 * Stand-in for the maker's server, written from what ServerApi sends and what UserBaseMsgHandler
 * reads. It speaks the same wire format on 127.0.0.1, keeps its accounts in memory, answers
 * membership and payments as unpaid, and computes draws and plans for the lotteries of data.json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Socket.DataPackRecive;

namespace Stubs
{
    public class StandInServer
    {
        private const string Split = "&sup;";

        private class Account
        {
            public string Name;
            public string Password;
            public string Qq;
            public string Referrer;
            public string Code;
            public DateTime CreateTime;
            public DateTime OverTime;
            public bool PlayLock;
            public List<JObject> Uploads = new List<JObject>();
        }

        private class Connection
        {
            public TcpClient Client;
            public Account Account;

            public void Send(string title, string data)
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { title = title, data = data }) + Split);
                lock (this)
                {
                    try
                    {
                        Client.GetStream().Write(bytes, 0, bytes.Length);
                    }
                    catch (Exception)
                    {
                        // The client has gone; the reply is dropped.
                    }
                }
            }
        }

        private object _lock = new object();
        private TextWriter _console;
        private JObject _data;
        private List<Lottery> _lotteries;
        private Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private Dictionary<string, string> _smsCodes = new Dictionary<string, string>();
        private Dictionary<(string, string, string, string), int> _popularity = new Dictionary<(string, string, string, string), int>();
        private List<ReturnRecord> _records = new List<ReturnRecord>();
        private List<Connection> _connections = new List<Connection>();
        private Random _random = new Random();
        private TcpListener _listener;

        /// <summary>
        /// console stands in for the SMS gateway too: phone codes are printed on it.
        /// </summary>
        public StandInServer(TextWriter console)
        {
            _console = console;
            _data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            _lotteries = _data["Lotteries"].ToObject<List<Lottery>>();
        }

        /// <summary>
        /// Listens on 127.0.0.1 at the port (0 takes a free one) and returns the port.
        /// </summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        /// <summary>
        /// Renews an account as a confirmed payment would; the stand-in takes no payment, so only a
        /// test calls this. The referrer gets a rebate record of no amount.
        /// </summary>
        public void Extend(string username, int days)
        {
            lock (_lock)
            {
                var account = _accounts[username];
                account.OverTime = (account.OverTime > DateTime.Now ? account.OverTime : DateTime.Now).AddDays(days);
                if (account.Referrer != null)
                {
                    _records.Add(new ReturnRecord { UserName = account.Referrer, SubordinateUserName = username, Amount = "0", ChangeMsg = "下属用户续费" + days + "天", CreatTime = Time(DateTime.Now) });
                }
            }
        }

        /// <summary>
        /// Closes every client connection, as a server restart would.
        /// </summary>
        public void DropConnections()
        {
            lock (_lock)
            {
                _connections.ForEach(c => c.Client.Close());
                _connections.Clear();
            }
        }

        private void Accept()
        {
            while (true)
            {
                var connection = new Connection { Client = _listener.AcceptTcpClient() };
                lock (_lock)
                {
                    _connections.Add(connection);
                }
                new Thread(() => Read(connection)) { IsBackground = true }.Start();
            }
        }

        private void Read(Connection connection)
        {
            var split = Encoding.UTF8.GetBytes(Split);
            var pending = new List<byte>();
            var buffer = new byte[4096];
            try
            {
                var stream = connection.Client.GetStream();
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.AddRange(buffer.Take(read));
                    int end;
                    while ((end = CollectionsMarshal.AsSpan(pending).IndexOf(split)) >= 0)
                    {
                        var packet = JObject.Parse(Encoding.UTF8.GetString(pending.GetRange(0, end).ToArray()));
                        pending.RemoveRange(0, end + split.Length);
                        lock (_lock)
                        {
                            Answer(connection, (string)packet["title"], (string)packet["data"]);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The connection was closed or lost.
            }
            lock (_lock)
            {
                _connections.Remove(connection);
            }
        }

        private void Answer(Connection c, string title, string data)
        {
            try
            {
                Handle(c, title, JObject.Parse(data ?? "{}"), DateTime.Now);
            }
            catch (Exception ex)
            {
                c.Send("Fail", ex.Message);
            }
        }

        private void Handle(Connection c, string title, JObject q, DateTime now)
        {
            Func<string, string> s = key => (string)q[key];
            Account account;
            Lottery lottery;
            switch (title)
            {
                case "heartbeat":
                    Reply(c, title, new { });
                    break;
                case "reg":
                    AddAccount(s("username"), s("password"), s("repassword"), s("qq"), null);
                    Reply(c, title, new { username = s("username") });
                    break;
                case "regsms":
                    var code = _random.Next(100000, 1000000).ToString();
                    _smsCodes[s("phone")] = code;
                    _console.WriteLine("短信验证码 " + s("phone") + " " + code);
                    Reply(c, title, new { phone = s("phone") });
                    break;
                case "phonereg":
                    CheckSms(s("phone"), s("code"));
                    AddAccount(s("phone"), s("password"), s("repassword"), null, string.IsNullOrEmpty(s("membercode")) ? null : s("membercode"));
                    Reply(c, title, new { username = s("phone") });
                    break;
                case "login":
                    account = Find(s("username"));
                    Require(account.Password == s("password"), "密码错误");
                    // One login per account: the connection that held it is told to quit.
                    foreach (var other in _connections.Where(o => o != c && o.Account == account))
                    {
                        other.Account = null;
                        other.Send("quitLogin", "{}");
                    }
                    c.Account = account;
                    account.Code = _random.Next().ToString("x8");
                    Reply(c, title, new login { username = account.Name, code = account.Code, over_time = Time(account.OverTime), now_time = Time(now) });
                    break;
                case "pwd":
                    account = Find(s("username"));
                    Require(account.Password == s("oldpassword"), "原密码错误");
                    account.Password = NewPassword(s("newpassword"), s("repassword"));
                    Reply(c, title, new { });
                    break;
                case "retrieveThePassword":
                    account = Find(s("username"));
                    Require(account.Qq != null && account.Qq == s("qq"), "QQ号不正确");
                    account.Password = NewPassword(s("password"), s("repassword"));
                    Reply(c, title, new { });
                    break;
                case "RetrievePassWordForPhone":
                    CheckSms(s("phone"), s("code"));
                    Find(s("phone")).Password = NewPassword(s("password"), s("repassword"));
                    Reply(c, title, new { });
                    break;
                case "membertime":
                    account = LoggedIn(c);
                    Reply(c, title, new { over_time = Time(account.OverTime), now_time = Time(now), score = 0 });
                    break;
                case "rechargeCode":
                    LoggedIn(c);
                    throw new InvalidOperationException("充值卡无效");
                case "scoreExDate":
                    LoggedIn(c);
                    throw new InvalidOperationException("积分不足");
                case "withdrawal":
                    LoggedIn(c);
                    throw new InvalidOperationException("余额不足");
                case "uploadPay":
                    q["state"] = "待审核";
                    LoggedIn(c).Uploads.Add(q);
                    Reply(c, title, q);
                    break;
                case "withdrawalInfors":
                    LoggedIn(c);
                    // No withdrawal is ever accepted, so the list stays empty.
                    Reply(c, title, new List<WithdrawalInfors>());
                    break;
                case "returnIntegral":
                    account = Find(s("username"));
                    Require(account.Code != null && account.Code == s("token"), "token无效");
                    Reply(c, title, new ReturnIntegral { score = "0", account = "0", over_time = Time(account.OverTime), PlayLock = account.PlayLock });
                    break;
                case "LockUserPlayInfo":
                    LoggedIn(c).PlayLock = true;
                    Reply(c, title, new { });
                    break;
                case "GetSubordinateUser":
                    account = LoggedIn(c);
                    Reply(c, title, _accounts.Values.Where(a => a.Referrer == account.Name).Select(a => new SubordinateUser { Username = a.Name, Create_time = Time(a.CreateTime) }));
                    break;
                case "SubordinateUserReturnRecord":
                    account = LoggedIn(c);
                    Reply(c, title, _records.Where(r => r.UserName == account.Name));
                    break;
                case "ad":
                    Reply(c, title, _data["StartAdvertising"]);
                    break;
                case "buyRechangeCode":
                    Reply(c, title, _data["RechargeLinkList"]);
                    break;
                case "HomePageXW":
                    Reply(c, title, _data["HomePageData"]);
                    break;
                case "lotteryId":
                    Reply(c, title, _lotteries.Select(l => new LotteryId { Lottery_id = l.Lottery_id, Lottery_name = l.Lottery_name }));
                    break;
                case "planner":
                    Reply(c, title, _lotteries.Select(l => new lotteryAndPlannerData { lotteryId = l.Lottery_id, lotteryData = l.lotteryData }));
                    break;
                case "newPlay":
                    lottery = Find(s("lid"), now, out var latest);
                    Reply(c, title, new nextPlan { num = lottery.Num(latest), number = string.Join(",", lottery.Number(latest)), next_time = lottery.Time(latest + 1), date_time = now });
                    break;
                case "historyPlay":
                    lottery = Find(s("lid"), now, out latest);
                    var history = Enumerable.Range(0, 20).Select(i => new historyPlay { num = lottery.Num(latest - i), number = string.Join(",", lottery.Number(latest - i)) });
                    Reply(c, title, new historyPlays { lid = s("lid"), historyPlay = history.ToList() });
                    break;
                case "planResult":
                case "allDayPlanResult":
                    lottery = Find(s("lid"), now, out latest);
                    var results = new List<PlanResult>();
                    foreach (var name in q["plans"].ToObject<List<string>>())
                    {
                        results.Add(lottery.Plan(name, int.Parse(s("phasecount")), now, title == "allDayPlanResult"));
                        var key = (s("lid"), s("planner"), name, s("phasecount"));
                        _popularity[key] = _popularity.GetValueOrDefault(key) + 1;
                    }
                    Reply(c, title, new PlanResultData { lid = s("lid"), planer = s("planner"), phasecount = s("phasecount"), planDatas = results });
                    break;
                case "OmissionAnalysis":
                    lottery = Find(s("lid"), now, out latest);
                    var omissions = lottery.lotteryData.planname.SelectMany(g => g.content).Select(name => lottery.Plan(name, int.Parse(s("phasecount")), now, false));
                    Reply(c, title, omissions.Select(r => new Omission { planName = r.planname, updateTime = Time(now), cycle = r.cycle, winProbability = r.winningRate, win = r.win, maxWin = r.maxWin, fail = r.fail, maxFail = r.maxFail }));
                    break;
                case "Popularity":
                    Reply(c, title, _popularity.OrderByDescending(p => p.Value).Select(p => new popularity { LotteryId = int.Parse(p.Key.Item1), Planner = p.Key.Item2, Planname = p.Key.Item3, PhaseCount = int.Parse(p.Key.Item4), Popularity = p.Value }));
                    break;
                default:
                    throw new InvalidOperationException("未知请求：" + title);
            }
        }

        private static void Reply(Connection c, string title, object payload)
        {
            c.Send(title, JsonConvert.SerializeObject(payload));
        }

        private static string Time(DateTime time)
        {
            return time.ToString("yyyy-MM-dd HH:mm:ss");
        }

        private static void Require(bool ok, string reason)
        {
            if (!ok)
            {
                throw new InvalidOperationException(reason);
            }
        }

        private static string NewPassword(string password, string repassword)
        {
            Require(!string.IsNullOrEmpty(password) && password == repassword, "两次输入的密码不一致");
            return password;
        }

        private void AddAccount(string name, string password, string repassword, string qq, string referrer)
        {
            Require(!string.IsNullOrEmpty(name) && !_accounts.ContainsKey(name), "用户名已被注册");
            // A new account starts expired: membership runs out the moment it registers.
            var now = DateTime.Now;
            _accounts[name] = new Account { Name = name, Password = NewPassword(password, repassword), Qq = qq, Referrer = referrer, CreateTime = now, OverTime = now };
        }

        private void CheckSms(string phone, string code)
        {
            Require(phone != null && _smsCodes.TryGetValue(phone, out var sent) && sent == code, "验证码错误");
        }

        private Account Find(string username)
        {
            Require(username != null && _accounts.ContainsKey(username), "用户不存在");
            return _accounts[username];
        }

        private static Account LoggedIn(Connection c)
        {
            Require(c.Account != null, "请先登录");
            return c.Account;
        }

        private Lottery Find(string lid, DateTime now, out long latest)
        {
            var lottery = _lotteries.Find(l => l.Lottery_id == lid);
            Require(lottery != null, "没有这个彩种");
            latest = lottery.Latest(now);
            return lottery;
        }
    }
}
