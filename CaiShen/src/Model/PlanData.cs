/*
 * The plan results that the page shows, one per plan name; each change raises PlanDataChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Socket.DataPackRecive;

namespace CaiShen.Model
{
    public class PlanData
    {
        private List<PlanResult> _plans = new List<PlanResult>();

        public event Action<PlanData> PlanDataChange;

        /// <summary>
        /// Replaces the result with the same planname, or appends it.
        /// </summary>
        public void Add(PlanResult plan)
        {
            lock (_plans)
            {
                var index = _plans.FindIndex(p => p.planname == plan.planname);
                if (index >= 0)
                {
                    _plans[index] = plan;
                }
                else
                {
                    _plans.Add(plan);
                }
            }
            Changed();
        }

        public void Remove(string planName)
        {
            lock (_plans)
            {
                _plans.RemoveAll(p => p.planname == planName);
            }
            Changed();
        }

        /// <summary>
        /// 清空
        /// </summary>
        public void Dis()
        {
            lock (_plans)
            {
                _plans.Clear();
            }
            Changed();
        }

        public void SetAllPlan(List<PlanResult> plans)
        {
            lock (_plans)
            {
                _plans.Clear();
                _plans.AddRange(plans);
            }
            Changed();
        }

        /// <summary>
        /// Per result its name, figures and plan text.
        /// </summary>
        public string ToStringToView()
        {
            var text = new StringBuilder();
            lock (_plans)
            {
                foreach (var p in _plans)
                {
                    text.AppendLine("【" + p.planname + "】" + p.cycle + "期 中" + p.win + " 挂" + p.fail + " 最大连中" + p.maxWin + " 最大连挂" + p.maxFail + " 胜率" + p.winningRate);
                    text.AppendLine(p.plan);
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// One line per result for the list: its name and winning rate.
        /// </summary>
        public List<string> retCalcedData()
        {
            lock (_plans)
            {
                return _plans.Select(p => p.planname + " 胜率" + p.winningRate).ToList();
            }
        }

        private void Changed()
        {
            if (PlanDataChange != null)
            {
                PlanDataChange(this);
            }
        }
    }
}
