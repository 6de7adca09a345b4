/*
 * Runs the page for lottery plans. It keeps the lottery list and planner data that arrive through
 * App.CaiShenApi completion events. It fills the lottery and plan combo boxes and four tab panels
 * of toggle buttons from that data. Checking a toggle requests that plan's result, and results
 * build up in the static planData. Each change to planData rewrites the text box, a temp file and
 * the result list. A new-draw event redraws the number buttons and arms the push flag, so the next
 * all-day result raises eventPushQQData once.
 * With no plan checked or all-day mode off, no such result comes and it is raised at once.
 */
using CaiShen.API;
using CaiShen.ChildWindow;
using CaiShen.Model;
using CaiShen.Properties;
using Socket.DataPackRecive;
using Socket.DataPackSend;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Tools;

namespace CaiShen.View
{
    public partial class PageQuanBuJiHua : Page
    {
        /// <summary>
        /// 分享到QQ时的计划期数，计划号，计划内容
        /// </summary>
        public static string planNum;
        /// <summary>
        /// Both fields are overwritten on every new-draw event: planNum gets the comma-separated
        /// draw numbers and planNo gets the draw's num. They are static, so the share window can
        /// read them without a page reference.
        /// </summary>
        public static string planNo;

        #region 计划数据存储


        /// <summary>
        /// Holds the Content strings of the currently checked plan toggles. Plan_eventPlanCheck
        /// adds to it, Plan_eventCancelPlan removes the first matching entry, and a lottery change
        /// clears it.
        /// </summary>
        public List<string> AllPlanRef = new List<string>();
        /// <summary>
        /// Holds the planner set of the selected lottery. loadPlan and
        /// LotteryComboBox_SelectionChanged replace it, and only when an id matches; otherwise the
        /// previous lottery's set stays.
        /// </summary>
        private static PlannerAndPlan LotteryData = new PlannerAndPlan();

        /// <summary>
        /// 在线计划，彩种信息数据接口数据备份
        /// </summary>
        public static List<LotteryId> lotteryIds_Data = new List<LotteryId>();

        /// <summary>
        /// Holds the full planner list from the planner-load event. It is searched by lotteryId
        /// whenever the lottery changes.
        /// </summary>
        public static List<lotteryAndPlannerData> Planner_Data = new List<lotteryAndPlannerData>();

        /// <summary>
        /// 存储已经计算的计划信息
        /// </summary>
        /// 
        public static PlanData planData = new PlanData();
        #endregion

        #region UI变量
        /// <summary>
        /// Both events carry the toggle's Content text. Bt_Click and checkButton raise them, and
        /// InitFunc subscribes this page's own handlers.
        /// </summary>
        public event Action<string> eventPlanCheck;
        public event Action<string> eventCancelCheck;

        /// <summary>
        /// 全天计划显示标志
        /// </summary>
        public static bool isAllDay = false;
        /// <summary>
        /// The share window is created on first use and then reused. Because the field is static,
        /// all instances of this page share it.
        /// </summary>
        public static ShareToQQWindow qqWindow = null;
        /// <summary>
        /// Ticks every 0.1 s so TimeLeft follows the API's countdown string.
        /// </summary>
        DispatcherTimer timer1 = new DispatcherTimer();

        Popup historyPlanShow = new Popup();
        #endregion
        /// <summary>
        /// qq推送数据标志位
        /// </summary>
        private static bool _qQPushing;

        /// <summary>
        /// Static, so subscribers hear pushes from any instance of this page; InvokeEventPushQQData
        /// is the only place it is raised.
        /// </summary>
        public static event Action eventPushQQData;
        public static bool QQPushing
        {
            get { return _qQPushing; }
            set { _qQPushing = value; }
        }
        /// <summary>
        /// Set when a new draw arrives and cleared after the next all-day result has triggered a
        /// push, so each draw pushes at most once.
        /// </summary>
        bool push = false;

        /// <summary>
        /// ReadConfig runs before InitFunc so ConfigHelper.config is loaded before any favourite
        /// can be saved. No SelectedIndex is set on these lists, so their SelectionChanged handlers
        /// do not fire here.
        /// </summary>
        public PageQuanBuJiHua()
        {
            InitializeComponent();
            ConfigHelper.ReadConfig();
            // The text labels are never parsed; getPhaseNum turns the selected index into the
            // phase number, so "期数3" (index 2) sends "3".
            phaseCount.ItemsSource = new List<string>() { "期数1", "期数2", "期数3", "期数4", "期数5", "期数6", "期数7", "期数8", "期数9", "期数10" };
            Font.ItemsSource = new List<string>() { "微软雅黑", "宋体","黑体","楷体", "Consolas" };
            FontColor.ItemsSource = new List<string>() { "黑色", "红色", "绿色", "蓝色" };
            AllDayPlan.ItemsSource = new List<string>() { "已开启全天计划", "关闭此功能" };
            // Items are doubles so FontSize_SelectionChanged can cast SelectedItem straight to
            // double.
            FontSize.ItemsSource = new List<double>() { 12, 13, 14, 15, 16, 17, 18, 19, 20 };
            InitFunc();
        }

        /// <summary>
        /// 初始化操作
        /// </summary>
        private void InitFunc()
        {
            //计划开始时间
            timer1.Interval = TimeSpan.FromSeconds(0.1);
            // The timer runs for the page's whole lifetime; nothing in this page stops it.
            timer1.Tick += timer1_Tick;
            timer1.Start();
            //初始化彩种信息 
            App.CaiShenApi.EventLotteryIdLoadComPletion += JalnoRenApi_EventLotteryIdLoadComPletion;
            // Each handler is attached before its request is sent, so a completion that fires
            // straight away is still caught.
            App.CaiShenApi.GetLotteryId();

            //初始化计划信息
            App.CaiShenApi.EventPlannerLoadComPletion201 += JalnoRenApiOnEventPlannerLoadComPletion201;
            App.CaiShenApi.GetPlanner();

            //新一期信息初始化
            App.CaiShenApi.EventNewLotteryLoadComPletion += JalnoRenApiOnEventNewLotteryLoadComPletion;
            //历史计划返回信息初始化
            App.CaiShenApi.EventHistoryPlanLoadCompletion += JalnoRenApiOnEventHistoryPlanLoadCompletion;

            #region 计算计划结果数据接收
            // Plan results come in on two paths, single results through
            // OnEventPlanResultLoadComPletion and all-day results through
            // OnEventAllPlanResultLoadComPletion. Both end in planData, whose change event redraws
            // the view.
            planData.PlanDataChange += PlanData_PlanDataChange;
            eventPlanCheck += Plan_eventPlanCheck;
            eventCancelCheck += Plan_eventCancelPlan;
            App.CaiShenApi.EventPlanResultLoadComPletion += OnEventPlanResultLoadComPletion;

            #endregion

            /*计算全天计划返回*/
            App.CaiShenApi.EventAllPlanResultLoadComPletion += OnEventAllPlanResultLoadComPletion;
        }

        /// <summary>
        /// Expects a non-empty list, because obj[0] is read. The first lottery becomes the API's
        /// active lotteryId, and the combo box is filled on the UI thread.
        /// </summary>
        private void JalnoRenApi_EventLotteryIdLoadComPletion(List<LotteryId> obj)
        {
            lotteryIds_Data = obj;
            ThreadHelper.ViewThreadExecute(loadLottery);

            App.CaiShenApi.lotteryId = obj[0].Lottery_id;
        }

        /// <summary>
        /// Depends on lotteryIds_Data already being loaded and on a planner entry existing for its
        /// first lottery; Find returns null otherwise and dataTemp.lotteryData would throw.
        /// loadPlan also reads LotteryComboBox.SelectedValue, so a lottery must already be
        /// selected.
        /// </summary>
        private void JalnoRenApiOnEventPlannerLoadComPletion201(List<lotteryAndPlannerData> obj)
        {
            Planner_Data = obj;
            ThreadHelper.ViewThreadExecute(loadPlan);
            var dataTemp = Planner_Data.Find((i) => { return i.lotteryId == lotteryIds_Data[0].Lottery_id; });
            var planTemp = dataTemp.lotteryData.planname;

            // Blocks the event's calling thread for 200 ms before the planner buttons and the
            // new-plan request are queued to the UI thread.
            System.Threading.Thread.Sleep(200);
            ThreadHelper.ViewThreadExecute(() =>
            {
                loadPlanners(planTemp);
            });
            ThreadHelper.ViewThreadExecute(LoadNewPlay);
        }

        /// <summary>
        /// Runs on the UI thread: shows the phase and rebuilds one styled button per
        /// comma-separated number, so "3,5,8" gives three buttons. The draw text is also stored for
        /// sharing.
        /// </summary>
        private void JalnoRenApiOnEventNewLotteryLoadComPletion(nextPlan data)
        {
            ThreadHelper.ViewThreadExecute(
                () =>
                {
                    Phase.Text = data.num;
                    var temp = data.number.Split(',');
                    HistoryNumberPanel.Children.Clear();
                    planNum = data.number;
                    planNo = data.num;

                    if (MainWindow.tipNewPlay)
                    {
                        // The sound plays only when MainWindow.tipNewPlay is on.
                        SoundPlayer player = new SoundPlayer(Properties.Resources.tip);
                        player.Play();
                    }
                    foreach (var number in temp)
                    {
                        var button = new Button();
                        button.Style = (Style)FindResource("lotteryNumber");
                        button.Content = number;
                        HistoryNumberPanel.Children.Add(button);
                    }

                    // Arms the one-shot push; OnEventAllPlanResultLoadComPletion fires it when the
                    // next all-day result arrives. With no plan checked or all-day mode off no
                    // such result comes, so it fires now.
                    push = true;

                    if (AllPlanRef.Count == 0 || !isAllDay)
                    {
                        InvokeEventPushQQData();
                        push = false;
                    }
                });
        }

        /// <summary>
        /// Fills the history popup's list, replacing its previous rows. Each row is an anonymous
        /// object whose phaseNum and awardNum names match the GridView bindings.
        /// </summary>
        private void JalnoRenApiOnEventHistoryPlanLoadCompletion(List<historyPlay> data)
        {
            ThreadHelper.ViewThreadExecute(() =>
            {
                historyList.Items.Clear();
                foreach (var i in data)
                {

                    var phase = i.num;
                    var number = i.number;
                    var temp = number.Split(',');
                    number = "";
                    foreach (string a in temp)
                    {
                        number += a + "  ";
                    }
                    // Drops the trailing two-space separator: "1,2,3" becomes "1  2  3  " and then
                    // "1  2  3".
                    number = number.Substring(0, number.Length - 2);
                    historyList.Items.Add(new { phaseNum = phase, awardNum = number });
                }
            });
        }

        /// <summary>
        /// 加载新的计划信息
        /// </summary>
        private void LoadNewPlay()
        {
            // Needs a selected plan, because SelectedItem.ToString() is called without a null
            // check.
            var phase = getPhaseNum();
            App.CaiShenApi.GetHisToryPlanAndNewPlan(phase, PlanComboBox.SelectedItem.ToString());
        }

        /// <summary>
        /// Item order matches lotteryIds_Data, so index 0 in the combo box is the lottery whose id
        /// InitFunc's handler made active.
        /// </summary>
        private void loadLottery()
        {
            List<string> lotteryData = new List<string>();
            foreach (var i in lotteryIds_Data)
            {
                lotteryData.Add(i.Lottery_name);
            }
            LotteryComboBox.ItemsSource = lotteryData;
        }

        /// <summary>
        /// Maps the selected name to an id, then the id to a planner set; if names or ids repeat,
        /// the last match wins.
        /// </summary>
        private void loadPlan()
        {
            var lotteryName = LotteryComboBox.SelectedValue.ToString();
            var lotteryName_id = "";
            foreach (var i in lotteryIds_Data)
            {
                if (lotteryName.Equals(i.Lottery_name))
                {
                    lotteryName_id = i.Lottery_id;
                }
            }
            foreach (var i in Planner_Data)
            {
                if (lotteryName_id.Equals(i.lotteryId))
                {
                    LotteryData = i.lotteryData;
                }
            }
            PlanComboBox.ItemsSource = LotteryData.planer;
        }

        /// <summary>
        /// 选中彩种发生变化,远程数据发生刷新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LotteryComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clears results, the checked-plan list and the API's checked plans first, so plans
            // checked under the previous lottery are not recomputed for the new one.
            planData.Dis();
            AllPlanRef.Clear();
            App.CaiShenApi.RemoveCheckPlanAll();
            var lotteryName = LotteryComboBox.SelectedItem.ToString();
            var lotteryName_id = "";
            foreach (var i in lotteryIds_Data)
            {
                if (lotteryName.Equals(i.Lottery_name))
                {
                    lotteryName_id = i.Lottery_id;
                    // The API's lotteryId is switched and a new draw requested for each name
                    // match, before the planner set is looked up.
                    App.CaiShenApi.lotteryId = lotteryName_id;
                    HistoryNumberPanel.Children.Clear();
                    App.CaiShenApi.NewPlay(true);
                }
            }
            foreach (var i in Planner_Data)
            {
                if (lotteryName_id.Equals(i.lotteryId))
                {
                    LotteryData = i.lotteryData;
                }
            }
            // Nulling ItemsSource clears the selection, which fires PlanComboBox_SelectionChanged
            // with no item; that handler's null guard covers this. Setting SelectedIndex to 0 then
            // fires it again and requests the first plan's results.
            PlanComboBox.ItemsSource = null;
            PlanComboBox.ItemsSource = LotteryData.planer;
            PlanComboBox.UpdateLayout();
            PlanComboBox.SelectedIndex = 0;
            phaseCount.SelectedIndex = 0;
            var planTemp = LotteryData.planname;
            // A null planname leaves the previous lottery's toggle buttons on screen.
            if (planTemp != null)
            { //空的话应该是计划出现问题
                loadPlanners(planTemp);
            }
            // Clears results a second time, then requests the new draw and the draw history for
            // the new lottery.
            planData.Dis();
            App.CaiShenApi.NewPlay(true);
            App.CaiShenApi.HistoryPlay();
        }

        /// <summary>
        /// Plan index a fills tab a's header and panel, so planTemp must have at most as many
        /// entries as PlanTabControl has tabs; only indexes 0–3 get a panel. The panels are cleared
        /// first so a reload does not duplicate buttons, and each toggle gets a "收藏" menu wired to
        /// CollectPlan.
        /// </summary>
        private void loadPlanners(List<Plan> planTemp)
        {
            DWDJH.Children.Clear();
            ZXJH.Children.Clear();
            SHJH.Children.Clear();
            ZUXJH.Children.Clear();
            for (int a = 0; a < planTemp.Count(); a++)
            {
                (PlanTabControl.Items[a] as TabItem).Header = planTemp[a].title;
                int count = planTemp[a].content.Count();

                var c = planTemp[a].content;
                for (int counttemp = 0; counttemp < count; counttemp++)
                {
                    var temp = new ToggleButton() { Style = (Style)this.FindResource("planToggleButton"), Content = c[counttemp], ContextMenu = new ContextMenu() };
                    var collectItem = new MenuItem();
                    collectItem.Header = "收藏";
                    collectItem.Click += CollectPlan;
                    temp.ContextMenu.Items.Add(collectItem);


                    /*分到指定的模块*/
                    switch (a)
                    {
                        case 0:
                            DWDJH.Children.Add(temp);
                            break;
                        case 1:
                            ZXJH.Children.Add(temp);
                            break;
                        case 2:
                            SHJH.Children.Add(temp);
                            break;
                        case 3:
                            ZUXJH.Children.Add(temp);

                            break;
                    }
                    temp.Click += Bt_Click;
                }
            }
        }

        /// <summary>
        /// 计划单选框绑定的委托！
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Bt_Click(object sender, EventArgs e)
        {
            // Expired users get the toggle unchecked at once, so no plan stays selected without a
            // result request.
            var temp = (ToggleButton)sender;
            if (App.CaiShenApi.UserExpiry)
            {
                temp.IsChecked = false;
                MessageBox.Show("账户已到期，请购买后使用！");
                return;
            }
            if (temp.IsChecked == true)
            {
                eventPlanCheck?.Invoke(temp.Content.ToString());
            }
            else
            {
                eventCancelCheck?.Invoke(temp.Content.ToString());
            }
        }

        /// <summary>
        /// Raises the check event without touching any toggle, so AllPlanRef gains the entry and a
        /// result is requested even though no button shows as checked.
        /// </summary>
        public void checkButton(string content)
        {
            eventPlanCheck?.Invoke(content);
        }


        /// <summary>
        /// 收藏事件绑定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CollectPlan(object sender, EventArgs e)
        {
            // Reads the plan name from the ToString() text of the toggle that owns the menu: it
            // takes the span from three characters after "内容" to one character before "IsCheck".
            // For example, with "内容" at 10 and "IsCheck" at 17, index1 is 4 and the Substring(13,
            // 3) taken is the three characters from 13 to 15.
            string temp = ContextMenuService.GetPlacementTarget(LogicalTreeHelper.GetParent(sender as MenuItem)).ToString();
            int index = temp.IndexOf("内容");
            int index1 = temp.IndexOf("IsCheck") - index - 3;
            string Pname = temp.Substring(index + 3, index1 - 1);
            string lname = LotteryComboBox.SelectedItem.ToString();
            string PhaseCount = phaseCount.SelectedItem.ToString();
            string title = PlanComboBox.SelectedItem.ToString();
            // The stored key is phase label, plan title and plan name joined with "-", for example
            // "期数1-<title>-<name>". A duplicate is any favourite with the same key and lottery
            // name.
            string wholePlanName = PhaseCount + "-" + title + "-" + Pname;

            foreach (var i in ConfigHelper.config?.cPlans ?? new List<CollectedPlan>())
            {
                if (i.planName.Equals(wholePlanName) && i.lotteryName.Equals(lname))
                {
                    MessageBox.Show("这个计划已经收藏!");
                    return;
                }
            }

            // With no config yet, a new Config is created with this favourite numbered 1.
            // Otherwise num is the current count plus 1. Either way the config is saved to disk.
            if (ConfigHelper.config == null)
            {
                //没有对象直接设置,添加应该添加在集合的第一位
                Config c = new Config();
                CollectedPlan t = new CollectedPlan();
                t.num = 1;
                t.lotteryName = lname;
                t.planName = wholePlanName;
                t.updateTime = DateTime.Now.ToString();
                c.cPlans.Add(t);
                ConfigHelper.config = c;
            }
            else
            {
                //有对象则添加到指定的位置,对应的计划消息！
                var c = ConfigHelper.config;
                var col = new CollectedPlan();
                col.lotteryName = lname;
                col.planName = wholePlanName;
                col.updateTime = DateTime.Now.ToString();
                col.num = c.cPlans.Count() + 1;
                c.cPlans.Add(col);
            }
            ConfigHelper.SaveConfig();
        }

        /// <summary>
        /// 计划种类变化下载新的计划数据,串口更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlanComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null guard covers the selection-clearing event fired when ItemsSource is set to
            // null during a lottery change.
            if (PlanComboBox.SelectedItem != null)
            {
                var phase = getPhaseNum();
                App.CaiShenApi.GetPlanResult(phase, PlanComboBox.SelectedItem.ToString(), isAllDay);
            }
        }

        private void PhaseCount_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both selections are needed, because changing the phase re-requests the current plan
            // with the new phase number.
            if (phaseCount.SelectedItem != null && PlanComboBox.SelectedItem != null)
            {
                var phase = getPhaseNum();
                App.CaiShenApi.GetPlanResult(phase, PlanComboBox.SelectedItem.ToString(), isAllDay);
            }
        }


        /*字体选择修改*/
        private void Font_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The selected name string is used directly as the font family name.
            if (Font.ItemsSource != null)
            {
                planDataShow.FontFamily = new FontFamily(Font.SelectedItem.ToString());
            }
        }

        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FontSize.ItemsSource != null)
            {
                // The cast is valid only because ItemsSource holds boxed doubles.
                planDataShow.FontSize = (double)FontSize.SelectedItem;
            }
        }

        private void FontColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (FontColor.Items != null)
            {
                // GetColor maps the Chinese colour name to a Color.
                planDataShow.Foreground = new SolidColorBrush(GetColor());

            }
        }





        #region 历史计划列表
        /// <summary>
        /// 历史计划显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void HistoryPlan_Click(object sender, RoutedEventArgs e)
        {
            // The popup shows the rows filled by the history-load handler; StaysOpen="False"
            // closes it on an outside click.
            planShow.IsOpen = true;
        }
        #endregion

        #region 分享到QQ
        /// <summary>
        /// 分享到好友方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SharToQQ_Click(object sender, RoutedEventArgs e)
        {
            // Blocked for expired users. Otherwise the one static window is created with this page
            // on the first click and shown again on later clicks.
            if (App.CaiShenApi.UserExpiry)
            {
                MessageBox.Show("请先购买时长再使用此功能！");
                return;
            }
            if (qqWindow == null)
            {
                qqWindow = new ShareToQQWindow(this);
                qqWindow.Show();
            }
            else
            {
                qqWindow.Show();
            }
        }


        #endregion



        /// <summary>
        /// 计划列表的绑定的数据，将数据绑定到计划列表
        /// </summary>
        /// <param name="obj"></param>
        private void PlanData_PlanDataChange(PlanData obj)
        {
            // Marshals to the UI thread, since PlanDataChange can be raised from the API's
            // completion callbacks.
            ThreadHelper.ViewThreadExecute(() =>
            {
                #region 计划数值输出到鸿运当头及计划列表

                planDataShow.Text = obj.ToStringToView();
                planDataShow.Focus();
                // Moves the caret to the end of the text, so the newest lines are the ones in
                // view.
                planDataShow.Select(planDataShow.Text.Length, 0);


                /*计划字符串输出到计划txt文件*/
                string copyPath = System.Environment.GetEnvironmentVariable("TEMP") + "/PlanResult.txt";
                if (!File.Exists(copyPath))
                {
                    File.Create(copyPath).Close();
                }
                // FileMode.Create truncates the file, so %TEMP%/PlanResult.txt always holds only
                // the latest view text.
                FileStream stream = new FileStream(copyPath, FileMode.Create);
                StreamWriter writer = new StreamWriter(stream);
                writer.WriteLine(obj.ToStringToView());
                writer.Close();
                stream.Close();

                /*计划输出的集合*/
                CalcedPlanList.Items.Clear();
                // The list is rebuilt in full from retCalcedData on every change.
                foreach (var i in obj.retCalcedData())
                {
                    CalcedPlanList.Items.Add(i);
                }
                #endregion

            });
        }


        /// <summary>
        /// 计划选中事件的触发
        /// </summary>
        /// <param name="obj"></param>
        private void Plan_eventPlanCheck(string obj)
        {
            // Records the plan, then requests only that plan's result with the current phase, plan
            // and all-day flag; the reply lands in OnEventPlanResultLoadComPletion.
            AllPlanRef.Add(obj);
            var phase = getPhaseNum();
            App.CaiShenApi.GetOnePlanResult(phase, PlanComboBox.SelectedItem.ToString(), obj, isAllDay);
        }

        /// <summary>
        /// 取消计划选中事件的触发
        /// </summary>
        /// <param name="obj"></param>
        private void Plan_eventCancelPlan(string obj)
        {
            // Removes the plan from the local list, from the stored results and from the API's
            // checked set, so it is neither shown nor recomputed.
            AllPlanRef.Remove(obj);
            planData.Remove(obj);
            App.CaiShenApi.RemoveCheckPlan(obj);
        }


        /// <summary>
        /// 计划的计算结果，将结果加入到计划信息中，并且更新
        /// </summary>
        /// <param name="data"></param>
        /// <param name="planName"></param>
        private void OnEventPlanResultLoadComPletion(List<PlanResult> data, List<string> planName)
        {
            // A null list is ignored; otherwise only the first result is added, even if more are
            // returned.
            if (data != null)
            {
                planData.Add(data.First());
            }
        }

        /// <summary>
        /// 全天计划的计算结果，更新后按需推送
        /// </summary>
        /// <param name="data"></param>
        private void OnEventAllPlanResultLoadComPletion(List<PlanResult> data)
        {
            // Replaces the all-day set with a copy of the list, then fires the push at most once
            // per new draw.
            planData.SetAllPlan(data.ToList());
            if (push)
            {
                InvokeEventPushQQData();
                push = false;
            }
        }




        /// <summary>
        /// 开始计时
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Copies the API's ready-made countdown string; no time arithmetic happens here.
            TimeLeft.Text = App.CaiShenApi.NextPlanLeftTime;
        }

        protected void InvokeEventPushQQData()
        {
            eventPushQQData?.Invoke();
        }

        /// <summary>
        /// 获取期数的编号
        /// </summary>
        /// <returns></returns>
        private string getPhaseNum()
        {
            // Returns the selected index plus one as text: index 0 gives "1" and index 9 gives
            // "10"; with no selection, -1 gives "0".
            return (phaseCount.SelectedIndex + 1).ToString();
        }

        /// <summary>
        /// 设置字体颜色
        /// </summary>
        /// <returns></returns>
        private Color GetColor()
        {
            // Any unmatched name falls back to black.
            var colorStr = FontColor.SelectedItem.ToString();
            var color = Colors.Black;
            switch (colorStr)
            {
                case "红色":
                    color = Colors.Red;
                    break;
                case "绿色":
                    color = Colors.Green;
                    break;
                case "蓝色":
                    color = Colors.Blue;
                    break;
                case "黑色":
                    color = Colors.Black;
                    break;
            }
            return color;
        }


        /// <summary>
        /// 点击全天计划事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowAllDayPlan_Click(object sender, RoutedEventArgs e)
        {
            // Gated on UserExpiryFor2Hours. The feature turns on by setting isAllDay, widening the
            // hidden AllDayPlan combo to 123 and hiding the button. Selecting index 0 fires
            // AllDayPlan_SelectionChanged, which acts only on index 1, so nothing is undone.
            ThreadHelper.ViewThreadExecute(() =>
            {
                if (App.CaiShenApi.UserExpiryFor2Hours)
                {
                    MessageBox.Show("此功能因占用服务器过高，只针对购买的用户开放!");
                    return;
                }
                isAllDay = true;
                AllDayPlan.Width = 123;
                AllDayPlan.SelectedIndex = 0;
                ShowAllDayPlan.Visibility = Visibility.Collapsed;
                var phase = getPhaseNum();
                App.CaiShenApi.GetPlanResult(phase, PlanComboBox.SelectedItem.ToString(), isAllDay);
            });
        }


        /// <summary>
        /// 点击关闭功能后恢复正常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllDayPlan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Index 1 ("关闭此功能") switches the feature off: width 0 hides the combo, the button
            // comes back and results are re-requested without the all-day flag. The combo stays at
            // index 1 until ShowAllDayPlan_Click resets it to 0.
            if (AllDayPlan.SelectedIndex == 1)
            {
                ThreadHelper.ViewThreadExecute(() =>
                {
                    isAllDay = false;
                    AllDayPlan.Width = 0;
                    ShowAllDayPlan.Visibility = Visibility.Visible;
                    var phase = getPhaseNum();
                    App.CaiShenApi.GetPlanResult(phase, PlanComboBox.SelectedItem.ToString(), isAllDay);
                });
            }
        }
    }

    /// <summary>
    /// UI数据类
    /// </summary>
    class histroyPlanList
    {
        /// <summary>
        /// 期数编号
        /// </summary>
        public string phaseNum;

        /// <summary>
        /// 开奖结果
        /// </summary>
        public string awardNum;

        /// <summary>
        /// Copies the draw number and result text into the two public fields.
        /// </summary>
        public histroyPlanList(string num, string number)
        {
            phaseNum = num;
            awardNum = number;
        }
    }
}
