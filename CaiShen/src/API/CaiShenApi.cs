/*
 * The program's API: the account session of UserBaseMsgHandler plus the requests of the plan page
 * (lotteries, planners, draws, draw history and plan results). It sends them through the same
 * connection and answers its own reply titles, passing every other title to the base. It keeps the
 * checked plans and the arguments of the last plan request, so a new draw asks them again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Socket.DataPackRecive;
using Socket.MsgHandler;
using Socket.SocketBase;

namespace CaiShen.API
{
    public class CaiShenApi : UserBaseMsgHandler
    {
        #region 事件
        //彩种
        public event Action<List<LotteryId>> EventLotteryIdLoadComPletion;
        //计划员及计划
        public event Action<List<lotteryAndPlannerData>> EventPlannerLoadComPletion201;
        //新一期
        public event Action<nextPlan> EventNewLotteryLoadComPletion;
        //历史开奖
        public event Action<List<historyPlay>> EventHistoryPlanLoadCompletion;
        /// <summary>
        /// The results of a planResult reply and the names of the plans that it answers.
        /// </summary>
        public event Action<List<PlanResult>, List<string>> EventPlanResultLoadComPletion;
        //全天计划
        public event Action<List<PlanResult>> EventAllPlanResultLoadComPletion;
        #endregion

        //当前彩种
        public string lotteryId;
        //选中的计划
        private List<string> _checkPlans = new List<string>();
        //最近一次请求计划的期数、计划员、全天标志
        private string _phase;
        private string _planner;
        private bool _allDay;
        //最新一期
        private string _lastNum;
        private bool _forceNewPlay;
        //下一期开奖时间, and the server's clock less the local one
        private DateTime _nextTime;
        private TimeSpan _serverTimeDifference;
        //开奖倒计时定时器
        private Timer _newPlayTimer;

        public CaiShenApi(string uri, int port, string softId, IMsgBox msgBox, string splitStr = "&sup;")
            : base(uri, port, softId, msgBox, splitStr)
        {
            // Once the countdown reaches zero, asks for the new draw each second until it comes.
            _newPlayTimer = new Timer(state =>
            {
                if (_nextTime != default(DateTime) && LeftTime() <= TimeSpan.Zero)
                {
                    NewPlay(false);
                }
            }, null, 1000, 1000);
        }

        /// <summary>
        /// 距下一期开奖的时间 on the server's clock, as mm:ss.
        /// </summary>
        public string NextPlanLeftTime
        {
            get
            {
                var left = LeftTime();
                if (left < TimeSpan.Zero)
                {
                    left = TimeSpan.Zero;
                }
                return ((int)left.TotalMinutes).ToString("00") + ":" + left.Seconds.ToString("00");
            }
        }

        private TimeSpan LeftTime()
        {
            return _nextTime - (DateTime.Now + _serverTimeDifference);
        }

        #region 发出请求
        public void GetLotteryId()
        {
            _server.Send("lotteryId", new { });
        }

        public void GetPlanner()
        {
            _server.Send("planner", new { });
        }

        /// <summary>
        /// Asks the latest draw of lotteryId; with force the event is raised even when the draw is
        /// the one already shown.
        /// </summary>
        public void NewPlay(bool force)
        {
            if (force)
            {
                _forceNewPlay = true;
            }
            _server.Send("newPlay", new { lid = lotteryId });
        }

        public void HistoryPlay()
        {
            _server.Send("historyPlay", new { lid = lotteryId });
        }

        public void GetHisToryPlanAndNewPlan(string phase, string planner)
        {
            _phase = phase;
            _planner = planner;
            HistoryPlay();
            NewPlay(true);
        }

        /// <summary>
        /// Adds a checked plan and asks its result: a planResult for it alone, or in all-day mode
        /// an allDayPlanResult for all checked plans.
        /// </summary>
        public void GetOnePlanResult(string phase, string planner, string planName, bool allDay)
        {
            lock (_checkPlans)
            {
                _checkPlans.Add(planName);
            }
            if (allDay)
            {
                GetPlanResult(phase, planner, allDay);
                return;
            }
            _phase = phase;
            _planner = planner;
            _allDay = allDay;
            SendPlanResult("planResult", new List<string> { planName });
        }

        /// <summary>
        /// Asks the checked plans again: in all-day mode one allDayPlanResult for all of them,
        /// else one planResult per plan.
        /// </summary>
        public void GetPlanResult(string phase, string planner, bool allDay)
        {
            _phase = phase;
            _planner = planner;
            _allDay = allDay;
            List<string> plans;
            lock (_checkPlans)
            {
                plans = _checkPlans.ToList();
            }
            if (_allDay && plans.Count > 0)
            {
                SendPlanResult("allDayPlanResult", plans);
            }
            else if (!_allDay)
            {
                plans.ForEach(plan => SendPlanResult("planResult", new List<string> { plan }));
            }
        }

        private void SendPlanResult(string title, List<string> plans)
        {
            _server.Send(title, new { lid = lotteryId, planner = _planner, phasecount = _phase, plans });
        }

        public void RemoveCheckPlan(string planName)
        {
            lock (_checkPlans)
            {
                _checkPlans.Remove(planName);
            }
        }

        public void RemoveCheckPlanAll()
        {
            lock (_checkPlans)
            {
                _checkPlans.Clear();
            }
        }
        #endregion

        #region 接受后台数据
        public override void ReceiveAnalyticDataToView(string data, string title)
        {
            switch (title)
            {
                case "lotteryId":
                    var lotteryIds = Json<List<LotteryId>>(data);
                    if (EventLotteryIdLoadComPletion != null)
                    {
                        EventLotteryIdLoadComPletion(lotteryIds);
                    }
                    break;
                case "planner":
                    var planners = Json<List<lotteryAndPlannerData>>(data);
                    if (EventPlannerLoadComPletion201 != null)
                    {
                        EventPlannerLoadComPletion201(planners);
                    }
                    break;
                case "newPlay":
                    ReceiveNewPlay(data);
                    break;
                case "historyPlay":
                    var history = Json<historyPlays>(data);
                    if (EventHistoryPlanLoadCompletion != null)
                    {
                        EventHistoryPlanLoadCompletion(history.historyPlay);
                    }
                    break;
                case "planResult":
                    var result = Json<PlanResultData>(data);
                    if (EventPlanResultLoadComPletion != null)
                    {
                        EventPlanResultLoadComPletion(result.planDatas, result.planDatas.Select(p => p.planname).ToList());
                    }
                    break;
                case "allDayPlanResult":
                    var allDay = Json<PlanResultData>(data);
                    if (EventAllPlanResultLoadComPletion != null)
                    {
                        EventAllPlanResultLoadComPletion(allDay.planDatas);
                    }
                    break;
                default:
                    base.ReceiveAnalyticDataToView(data, title);
                    break;
            }
        }

        /// <summary>
        /// Raises the new-draw event when it was forced or the draw is new; a new draw asks the
        /// checked plans again with the last plan request's arguments.
        /// </summary>
        private void ReceiveNewPlay(string data)
        {
            var plan = Json<nextPlan>(data);
            _nextTime = plan.next_time;
            _serverTimeDifference = plan.date_time - DateTime.Now;
            var newDraw = plan.num != _lastNum;
            if (!newDraw && !_forceNewPlay)
            {
                return;
            }
            _forceNewPlay = false;
            _lastNum = plan.num;
            if (EventNewLotteryLoadComPletion != null)
            {
                EventNewLotteryLoadComPletion(plan);
            }
            if (newDraw)
            {
                GetPlanResult(_phase, _planner, _allDay);
            }
        }
        #endregion
    }
}
