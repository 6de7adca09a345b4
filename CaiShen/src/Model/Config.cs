/*
 * The program's saved settings: the favourite plans.
 */
using System.Collections.Generic;

namespace CaiShen.Model
{
    public class Config
    {
        //收藏的计划
        public List<CollectedPlan> cPlans = new List<CollectedPlan>();
    }

    public class CollectedPlan
    {
        public int num;
        public string lotteryName;
        /// <summary>
        /// 期数-计划员-计划名
        /// </summary>
        public string planName;
        public string updateTime;
    }
}
