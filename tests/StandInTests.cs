/*
 * Tests of what UserBaseMsgHandler does for the program, against the stand-in server.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Socket.DataPackRecive;
using Socket.MsgHandler;
using Stubs;
using Xunit;

namespace Tests
{
    public class StandInTests
    {
        private RecordingMsgBox _box = new RecordingMsgBox();
        private UserBaseMsgHandler _handler;

        public StandInTests()
        {
            _handler = Stand.Handler(_box);
        }

        private static JObject Data()
        {
            return JObject.Parse(File.ReadAllText("data.json"));
        }

        /// <summary>
        /// Returns the message of the first eventServerFail after the request, or times out after
        /// five seconds. Subscriptions are never removed, but stale ones call TrySetResult on an
        /// already finished source, which is harmless.
        /// </summary>
        private static string Fail(UserBaseMsgHandler handler, System.Action request)
        {
            return Wait.Reply<string>(a => handler.eventServerFail += a, request);
        }

        private static string Register(UserBaseMsgHandler handler)
        {
            // The password pw1 and QQ 10000 set here are what later logins and the retrieve-by-QQ
            // check rely on.
            var name = Stand.NewName("user");
            Assert.True(Wait.Reply<bool>(a => handler.eventRegister += a, () => handler.register(name, "pw1", "pw1", "10000", "")));
            return name;
        }

        private static void Login(UserBaseMsgHandler handler, string name, string password = "pw1")
        {
            Assert.True(Wait.Reply<bool>(a => handler.eventLogin += a, () => handler.Login(name, password)));
        }

        private static string PhoneRegister(UserBaseMsgHandler handler, string membercode)
        {
            var phone = Stand.NewName("139");
            var code = Stand.SmsCode(handler, phone);
            Assert.True(Wait.Reply<bool>(a => handler.eventPhoneRegister += a, () => handler.RegisterPhone("1", phone, code, "pw1", "pw1", membercode)));
            return phone;
        }

        [Fact]
        public void RegisterThenLoginStartsExpired()
        {
            var name = Register(_handler);
            // Registering the same name again fails with the server's message.
            Assert.Equal("用户名已被注册", Fail(_handler, () => _handler.register(name, "x", "x", "", "")));
            Assert.Equal("密码错误", Fail(_handler, () => _handler.Login(name, "wrong")));
            Login(_handler, name);
            // A newly registered account has no membership time, so both expiry flags are set.
            Assert.True(_handler.UserExpiry);
            Assert.True(_handler.UserExpiryFor2Hours);
        }

        [Fact]
        public void PhoneCodeThenPhoneRegisterWithAndWithoutMemberCode()
        {
            // "000000" was never sent to this phone, so it is rejected. The five-argument call
            // leaves membercode out.
            Assert.Equal("验证码错误", Fail(_handler, () => _handler.RegisterPhone("1", "13900000000", "000000", "pw1", "pw1")));
            var phone = PhoneRegister(_handler, "");
            // A second phone registers with the first phone as its member code and then logs in. A
            // separate handler then logs in as the first phone, showing that phone accounts can
            // log in too.
            Login(_handler, PhoneRegister(_handler, phone));
            Login(Stand.Handler(), phone);
        }

        [Fact]
        public void SubordinateUsersAndTheirRecords()
        {
            var referrer = Register(_handler);
            var member = PhoneRegister(_handler, referrer);
            // This third phone has no referrer, so Assert.Single below proves that it is not
            // listed under the referrer.
            PhoneRegister(_handler, "");
            Login(_handler, referrer);
            var users = Wait.Reply<List<SubordinateUser>>(a => _handler.eventReceiveSubordinateUser += a, _handler.GetSubordinateUser);
            Assert.Equal(member, Assert.Single(users).Username);

            // Extending the member's account is what produces the single return record for the
            // referrer.
            Stand.Server.Extend(member, 30);
            var records = Wait.Reply<List<ReturnRecord>>(a => _handler.eventReceiveReturnRecord += a, _handler.SubordinateUserReturnRecord);
            Assert.Equal(member, Assert.Single(records).SubordinateUserName);
        }

        [Fact]
        public void ChangePassword()
        {
            var name = Register(_handler);
            Login(_handler, name);
            // The wrong old password is checked first, then a mismatch between the new password
            // and its repeat.
            Assert.Equal("原密码错误", Fail(_handler, () => _handler.ChangePasswork("wrong", "pw2", "pw2")));
            Assert.Equal("两次输入的密码不一致", Fail(_handler, () => _handler.ChangePasswork("pw1", "pw2", "pw3")));
            Assert.True(Wait.Reply<bool>(a => _handler.eventChangePassWord += a, () => _handler.ChangePasswork("pw1", "pw2", "pw2")));
            // Logging in with pw2 on a fresh handler shows the change was stored on the server.
            Login(Stand.Handler(), name, "pw2");
        }

        [Fact]
        public void RetrievePasswordByQQAndByPhone()
        {
            var name = Register(_handler);
            // 99999 does not match the QQ 10000 set by Register; the next call uses the matching
            // one.
            Assert.Equal("QQ号不正确", Fail(_handler, () => _handler.retrieveThePassword(name, "99999", "pw2", "pw2")));
            Assert.True(Wait.Reply<bool>(a => _handler.eventRetrieveThePassword += a, () => _handler.retrieveThePassword(name, "10000", "pw2", "pw2")));
            Login(_handler, name, "pw2");

            var phone = PhoneRegister(_handler, "");
            // A fresh SMS code is requested for the already registered phone and used for password
            // retrieval.
            var code = Stand.SmsCode(_handler, phone);
            Assert.True(Wait.Reply<bool>(a => _handler.eventRetrievePassWordForPhone += a, () => _handler.FuncRetrievePassWordForPhone(phone, code, "pw3", "pw3", "1")));
            Login(_handler, phone, "pw3");
        }

        [Fact]
        public void Advertisement()
        {
            var ad = Wait.Reply<StartAdvertising>(a => _handler.eventAdvertisement += a, _handler.Advertisement);
            Assert.Equal((string)Data()["StartAdvertising"]["imgpath"], ad.imgpath);
        }

        [Fact]
        public void RechargeLinks()
        {
            var links = Wait.Reply<List<RechargeLinkList>>(a => _handler.eventBuyRechangeCode += a, _handler.buyRechangeCode);
            // The links must match data.json both in their URLs and in their order.
            Assert.Equal(Data()["RechargeLinkList"].Select(l => (string)l["url"]), links.Select(l => l.url));
        }

        [Fact]
        public void HomePageData()
        {
            var page = Wait.Reply<HomePageData>(a => _handler.eventRecieveHomePageData += a, _handler.GetHomePageData);
            Assert.Equal((string)Data()["HomePageData"]["Disclaimer"], page.Disclaimer);
        }

        [Fact]
        public void RechargeCardPointsRenewalAndWithdrawalRefusedWhileUnpaid()
        {
            var recharged = false;
            _handler.eventRechargeSuccess += () => recharged = true;
            // Before login the server refuses the recharge.
            Assert.Equal("请先登录", Fail(_handler, () => _handler.rechargeCode("CARD-1")));
            Login(_handler, Register(_handler));
            Assert.Equal("充值卡无效", Fail(_handler, () => _handler.rechargeCode("CARD-1")));
            Assert.Equal("积分不足", Fail(_handler, () => _handler.scoreExDate("30", "1", "1")));
            Assert.Equal("余额不足", Fail(_handler, () => _handler.Withdrawal("100", "alipay")));
            // None of the failed requests raised eventRechargeSuccess, and the account is still
            // expired.
            Assert.False(recharged);
            Assert.True(_handler.UserExpiry);
        }

        [Fact]
        public void MembershipTimeOfAnExtendedAccount()
        {
            var name = Register(_handler);
            // The extension is made before login, so the login reply already carries the later
            // expiry.
            Stand.Server.Extend(name, 2);
            Login(_handler, name);
            Assert.False(_handler.UserExpiry);
            Assert.False(_handler.UserExpiryFor1Hours);
            Assert.False(_handler.UserExpiryFor2Hours);
            // StrReTime is polled because it is filled in after login. Two days of membership less
            // the seconds already elapsed reads 1天23小时59分.
            Wait.Until(() => _handler.StrReTime.StartsWith("1天23小时59分"));

            Stand.Server.Extend(name, 1);
            // The server now holds three days; UserExpiration asks for them again, and the text
            // moves to 2天23小时59分.
            _handler.UserExpiration();
            Wait.Until(() => _handler.StrReTime.StartsWith("2天23小时59分"));
        }

        [Fact]
        public void OmissionAnalysis()
        {
            var omissions = Wait.Reply<List<Omission>>(a => _handler.eventReceiveOmissionAnalysisData += a, () => _handler.GetOmissionAnalysis("1", "计划员一", "3"));
            // planname holds groups, each with a content list. Flattened in order, these are the
            // plan names the omissions must match, and each omission echoes the cycle "3" that was
            // requested.
            var plans = Data()["Lotteries"][0]["lotteryData"]["planname"].SelectMany(g => g["content"]).Select(p => (string)p);
            Assert.Equal(plans, omissions.Select(o => o.planName));
            Assert.All(omissions, o => Assert.Equal("3", o.cycle));
        }

        [Fact]
        public void PaymentUpload()
        {
            Assert.Equal("请先登录", Fail(_handler, () => _handler.uploadPay("aW1n", "alipay")));
            Login(_handler, Register(_handler));
            // The success event takes no argument, so it is wrapped to feed true into Wait.Reply.
            Assert.True(Wait.Reply<bool>(a => _handler.eventUpLoadPaySuccess += () => a(true), () => _handler.uploadPay("aW1n", "alipay", "张三")));
        }

        [Fact]
        public void WithdrawalAccounts()
        {
            Login(_handler, Register(_handler));
            // A new account has no withdrawal accounts.
            Assert.Empty(Wait.Reply<List<WithdrawalInfors>>(a => _handler.eventReceivewithdrawalInfors += a, _handler.withdrawalInfors));
        }

        [Fact]
        public void RebatePointsAndLock()
        {
            var name = Register(_handler);
            Login(_handler, name);
            // The token must be the handler's current code; "bad" is refused.
            Assert.Equal("token无效", Fail(_handler, () => _handler.GetReturnIntegral("bad", name, "1")));
            var points = Wait.Reply<ReturnIntegral>(a => _handler.eventReceiveReturnIntegral += a, () => _handler.GetReturnIntegral(_handler.code, name, "1"));
            Assert.Equal("0", points.score);
            Assert.False(points.PlayLock);

            _handler.LockUserPlayInfo();
            // Locking answers only through the message box, with a one-part message.
            _box.WaitFor(m => m[0] == "锁定成功！");
            points = Wait.Reply<ReturnIntegral>(a => _handler.eventReceiveReturnIntegral += a, () => _handler.GetReturnIntegral(_handler.code, name, "1"));
            Assert.True(points.PlayLock);
        }

        [Fact]
        public void SecondLoginForcesTheFirstOut()
        {
            var name = Register(_handler);
            Login(_handler, name);
            // A second login of the same account, from another handler, makes the server run the
            // first handler's due handler.
            Assert.True(Wait.Reply<bool>(a => _handler.evnetUserDueHandle = () => a(true), () => Login(Stand.Handler(), name)));
        }

        [Fact]
        public void HeartbeatBuildsANewConnectionAndLogsInAgain()
        {
            // This test uses its own server so that DropConnections cuts only this test's
            // connections; TextWriter.Null discards the server's output.
            var server = new StandInServer(TextWriter.Null);
            var handler = new UserBaseMsgHandler("127.0.0.1", server.Start(0), "1", _box);
            var name = Register(handler);
            Login(handler, name);
            var firstCode = handler.code;

            server.DropConnections();
            // code only changes once the handler has reconnected and logged in again, which can
            // take up to 25 seconds.
            Wait.Until(() => handler.code != firstCode, 25);
            // The new code works as a token, so the new session is logged in.
            var points = Wait.Reply<ReturnIntegral>(a => handler.eventReceiveReturnIntegral += a, () => handler.GetReturnIntegral(handler.code, name, "1"));
            Assert.Equal("0", points.score);
        }

        [Fact]
        public void LogoutEndsTheHeartbeat()
        {
            var server = new StandInServer(TextWriter.Null);
            var port = server.Start(0);
            var handler = new UserBaseMsgHandler("127.0.0.1", port, "1", _box);
            var name = Register(handler);
            Login(handler, name);
            handler.ExitLogin();
            // Connections are dropped after logging out, so only a heartbeat still running could
            // reconnect.
            server.DropConnections();

            // A heartbeat still running would build a new connection and log in again, forcing
            // the account's next login out.
            var other = new UserBaseMsgHandler("127.0.0.1", port, "1", new RecordingMsgBox());
            Login(other, name);
            var forcedOut = new System.Threading.Tasks.TaskCompletionSource<bool>();
            other.evnetUserDueHandle = () => forcedOut.TrySetResult(true);
            // Being forced out within 20 seconds would show that the logged-out handler logged in
            // again.
            Assert.False(forcedOut.Task.Wait(20000));
        }
    }
}
