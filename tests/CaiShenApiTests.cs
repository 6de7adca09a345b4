/*
 * Tests of what the plan page asks of CaiShenApi and PlanData, against the stand-in server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CaiShen.API;
using CaiShen.Model;
using Newtonsoft.Json.Linq;
using Socket.DataPackRecive;
using Tools;
using Xunit;

namespace Tests
{
    public class CaiShenApiTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for every test, so each test gets its own API
        /// connection and its own empty reply queues, and no test consumes another's replies.
        /// </summary>
        private CaiShenApi _api = new CaiShenApi("127.0.0.1", Stand.Port, "1", new RecordingMsgBox());
        private BlockingCollection<List<PlanResult>> _results = new BlockingCollection<List<PlanResult>>();
        private BlockingCollection<List<string>> _names = new BlockingCollection<List<string>>();
        private BlockingCollection<List<PlanResult>> _allDay = new BlockingCollection<List<PlanResult>>();

        public CaiShenApiTests()
        {
            _api.lotteryId = "1";
            // The plan event carries the results and the names they were asked under; both go into
            // separate queues so a test can take either one in arrival order.
            _api.EventPlanResultLoadComPletion += (results, names) =>
            {
                _results.Add(results);
                _names.Add(names);
            };
            _api.EventAllPlanResultLoadComPletion += _allDay.Add;
        }

        [Fact]
        public void PageStartLoadsLotteriesThenPlannersWithTheirGroups()
        {
            var lotteries = JObject.Parse(File.ReadAllText("data.json"))["Lotteries"];
            var ids = Wait.Reply<List<LotteryId>>(a => _api.EventLotteryIdLoadComPletion += a, _api.GetLotteryId);
            Assert.Equal(lotteries.Select(l => (string)l["Lottery_name"]), ids.Select(l => l.Lottery_name));

            var planners = Wait.Reply<List<lotteryAndPlannerData>>(a => _api.EventPlannerLoadComPletion201 += a, _api.GetPlanner);
            var first = planners.Find(p => p.lotteryId == ids[0].Lottery_id).lotteryData;
            // Only the first lottery's planners and group titles are compared; the other lotteries
            // are expected to come back from the same data.json list.
            Assert.Equal(lotteries[0]["lotteryData"]["planer"].Select(p => (string)p), first.planer);
            Assert.Equal(lotteries[0]["lotteryData"]["planname"].Select(g => (string)g["title"]), first.planname.Select(g => g.title));
        }

        [Fact]
        public void LotteryChangeLoadsItsNewDrawAndHistory()
        {
            // The lottery id must be set before NewPlay and HistoryPlay, because the requests take
            // it from the API rather than from an argument.
            _api.lotteryId = "2";
            var draw = Wait.Reply<nextPlan>(a => _api.EventNewLotteryLoadComPletion += a, () => _api.NewPlay(true));
            var history = Wait.Reply<List<historyPlay>>(a => _api.EventHistoryPlanLoadCompletion += a, _api.HistoryPlay);

            Assert.Equal(20, history.Count);
            Assert.Equal(draw.num, history[0].num);
            Assert.Equal(draw.number, history[0].number);
            // Each num is an eight-digit date plus a draw index padded to a fixed width, so string
            // order matches draw order and the list must run downward.
            Assert.Equal(history.Select(h => h.num).OrderByDescending(n => n), history.Select(h => h.num));
            Assert.Equal(5, draw.number.Split(',').Length);
            // next_time is the draw after the latest one, so this range holds only while lottery 2
            // draws at intervals of at most 60 seconds.
            Assert.InRange(draw.next_time - draw.date_time, TimeSpan.Zero, TimeSpan.FromSeconds(60));
        }

        [Fact]
        public void CheckedPlanResultArrivesUnderItsNameAndLeavesOnUncheck()
        {
            var planData = new PlanData();
            _api.GetOnePlanResult("2", "计划员一", "千位定位", false);
            Assert.Equal(new[] { "千位定位" }, Wait.Take(_names));
            planData.Add(Wait.Take(_results).First());
            Assert.StartsWith("【千位定位】2期", planData.ToStringToView());
            Assert.StartsWith("千位定位 胜率", Assert.Single(planData.retCalcedData()));

            // Unchecking has to happen on both sides: the API stops asking for the plan and
            // PlanData drops its line.
            _api.RemoveCheckPlan("千位定位");
            planData.Remove("千位定位");
            Assert.Empty(planData.retCalcedData());
            _api.GetOnePlanResult("2", "计划员一", "百位定位", true);
            // With the all-day flag set, a single checked plan comes back through the all-day
            // event, not the plan event.
            Assert.Equal(new[] { "百位定位" }, Wait.Take(_allDay).Select(r => r.planname));
        }

        [Fact]
        public void PlannerOrPhaseChangeAsksTheCheckedPlansAgain()
        {
            var planData = new PlanData();
            _api.GetOnePlanResult("1", "计划员一", "万位定位", false);
            _api.GetOnePlanResult("1", "计划员一", "个位定位", false);
            planData.Add(Wait.Take(_results).First());
            planData.Add(Wait.Take(_results).First());

            _api.GetPlanResult("4", "计划员二", false);
            // Changing the phase count to 4 asks again for both checked plans, in the order they
            // were checked, and each result carries the new cycle.
            var again = new[] { Wait.Take(_results).First(), Wait.Take(_results).First() };
            Assert.Equal(new[] { "万位定位", "个位定位" }, again.Select(r => r.planname));
            Assert.All(again, r => Assert.Equal("4", r.cycle));
            Array.ForEach(again, planData.Add);
            Assert.Equal(2, planData.retCalcedData().Count);
            Assert.Contains("【个位定位】4期", planData.ToStringToView());
        }

        [Fact]
        public void AllDayModeAnswersAllCheckedPlansInOneReply()
        {
            _api.lotteryId = "3";
            _api.GetOnePlanResult("1", "计划员一", "百位定位", false);
            _api.GetOnePlanResult("1", "计划员一", "个位定位", false);
            Wait.Take(_results);
            Wait.Take(_results);

            _api.GetPlanResult("1", "计划员一", true);
            var allDay = Wait.Take(_allDay);
            Assert.Equal(new[] { "百位定位", "个位定位" }, allDay.Select(r => r.planname));
            // All-day plans start at the day's first draw, whose num is today's date plus index 1
            // padded to the width of the draws per day; "0001" needs 1000 to 9999 draws a day,
            // that is an interval from 9 to 86 seconds.
            Assert.All(allDay, r => Assert.StartsWith(DateTime.Now.ToString("yyyyMMdd") + "0001-", r.plan));
            var planData = new PlanData();
            planData.SetAllPlan(allDay);
            Assert.Equal(2, planData.retCalcedData().Count);
        }

        [Fact]
        public void NewDrawAsksTheCheckedPlansAgain()
        {
            _api.lotteryId = "3";
            var draws = new BlockingCollection<nextPlan>();
            _api.EventNewLotteryLoadComPletion += draws.Add;
            _api.GetOnePlanResult("2", "计划员一", "十位定位", false);
            Wait.Take(_results);
            _api.NewPlay(true);
            var first = Wait.Take(draws);
            // The first draw that the API sees is new to it too.
            Wait.Take(_results);

            // The draw that follows must carry a different num, and it should set off a fresh
            // request for the checked plan.
            Assert.NotEqual(first.num, Wait.Take(draws, 20).num);
            Assert.Equal(new[] { "十位定位" }, Wait.Take(_results).Select(r => r.planname));
        }

        [Fact]
        public void CountdownShowsTheTimeLeftUntilTheNextDraw()
        {
            // Before any draw has arrived, the countdown shows zero.
            Assert.Equal("00:00", _api.NextPlanLeftTime);
            var draw = Wait.Reply<nextPlan>(a => _api.EventNewLotteryLoadComPletion += a, () => _api.NewPlay(true));
            var left = TimeSpan.ParseExact(_api.NextPlanLeftTime, @"mm\:ss", null);
            // The two-second slack covers the time that passes between the server computing its
            // reply and the test reading the countdown.
            Assert.InRange(left, draw.next_time - draw.date_time - TimeSpan.FromSeconds(2), draw.next_time - draw.date_time);
        }

        [Fact]
        public void FavouriteIsSavedAndReadBack()
        {
            // With no config file, ReadConfig must leave config null rather than create a default.
            File.Delete(Path.Combine(AppContext.BaseDirectory, "config.json"));
            ConfigHelper.ReadConfig();
            Assert.Null(ConfigHelper.config);

            ConfigHelper.config = new Config();
            ConfigHelper.config.cPlans.Add(new CollectedPlan { num = 1, lotteryName = "时时彩", planName = "期数1-计划员一-万位定位", updateTime = "2026-12-16" });
            ConfigHelper.SaveConfig();
            ConfigHelper.config = null;
            ConfigHelper.ReadConfig();
            Assert.Equal("期数1-计划员一-万位定位", Assert.Single(ConfigHelper.config.cPlans).planName);
        }

        [Fact]
        public void PopularityCountsThePlansAskedMostFirst()
        {
            var planner = Stand.NewName("人气");
            _api.GetOnePlanResult("5", planner, "百位定位", false);
            _api.GetPlanResult("5", planner, false);
            _api.GetOnePlanResult("5", planner, "十位定位", false);
            var popularity = Wait.Reply<List<popularity>>(a => _api.eventReceivePopularityData += a, _api.GetPopularityData);
            var mine = popularity.Where(p => p.Planner == planner).Select(p => p.Planname + p.Popularity);
            // The server counts each request per lottery, planner, plan and phase count; 百位定位 is
            // asked alone and again by GetPlanResult, because it is already checked, while 十位定位 is
            // checked only after that, so the counts are 2 and 1 and the list runs highest first.
            // Filtering on this test's planner keeps counts left by other tests out.
            Assert.Equal(new[] { "百位定位2", "十位定位1" }, mine);
        }
    }
}
