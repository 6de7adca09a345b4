/*
 * Stand-in for the maker's server: one lottery of data.json, its draws and the stand-in's plan rule.
 * Draws are computed, not stored: draw k of a day falls at midnight plus k intervals, with digits
 * from a random generator seeded by the lottery id, the date and k.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Socket.DataPackRecive;

namespace Stubs
{
    public class Lottery : LotteryId
    {
        private static readonly DateTime Epoch = new DateTime(2000, 1, 1);

        public int Interval;
        public int Digits;
        public PlannerAndPlan lotteryData;

        private int PerDay
        {
            get { return 86400 / Interval; }
        }

        /// <summary>
        /// Index of the latest draw at the given time; draws are numbered on from Epoch.
        /// </summary>
        public long Latest(DateTime now)
        {
            long k = (long)(now - now.Date).TotalSeconds / Interval;
            return FirstOfDay(now) + Math.Min(k, PerDay) - 1;
        }

        public long FirstOfDay(DateTime now)
        {
            return (now.Date - Epoch).Days * (long)PerDay;
        }

        public DateTime Time(long draw)
        {
            return Epoch.AddDays(draw / PerDay).AddSeconds((draw % PerDay + 1) * Interval);
        }

        public string Num(long draw)
        {
            var k = (draw % PerDay + 1).ToString().PadLeft(PerDay.ToString().Length, '0');
            return Epoch.AddDays(draw / PerDay).ToString("yyyyMMdd") + k;
        }

        public int[] Number(long draw)
        {
            var random = new Random(unchecked(int.Parse(Lottery_id) * 1000003 + (int)(draw / PerDay) * 10007 + (int)(draw % PerDay)));
            return Enumerable.Range(0, Digits).Select(i => random.Next(10)).ToArray();
        }

        /// <summary>
        /// The plan rule: plan i of a group watches digit position i (modulo the digits). Each
        /// prediction is the five digits seen most often at that position in the ten draws before
        /// it, held for up to phaseCount draws: a win when one of them shows a predicted digit
        /// there, a fail when none does. The last line is the prediction still waiting for draws.
        /// </summary>
        public PlanResult Plan(string name, int phaseCount, DateTime now, bool allDay)
        {
            if (phaseCount < 1)
            {
                throw new InvalidOperationException("期数至少为1");
            }
            var group = lotteryData.planname.First(g => g.content.Contains(name));
            var position = group.content.IndexOf(name) % Digits;
            var latest = Latest(now);
            var start = allDay ? FirstOfDay(now) : latest - 29;
            var text = new StringBuilder();
            int win = 0, fail = 0, maxWin = 0, maxFail = 0, run = 0;
            while (true)
            {
                var counts = new int[10];
                for (var d = start - 10; d < start; d++)
                {
                    counts[Number(d)[position]]++;
                }
                var digits = Enumerable.Range(0, 10).OrderByDescending(i => counts[i]).ThenBy(i => i).Take(5).OrderBy(i => i).ToList();
                var end = start;
                var hit = false;
                while (!hit && end < start + phaseCount && end <= latest)
                {
                    hit = digits.Contains(Number(end)[position]);
                    end++;
                }
                var line = Num(start) + "-" + Num(start + phaseCount - 1) + "期 " + string.Concat(digits) + " ";
                if (!hit && end < start + phaseCount)
                {
                    text.Append(line + "等开");
                    break;
                }
                text.AppendLine(line + (hit ? "中" : "挂"));
                // run counts the current streak: wins above zero, fails below.
                if (hit)
                {
                    win++;
                    run = run > 0 ? run + 1 : 1;
                    maxWin = Math.Max(maxWin, run);
                }
                else
                {
                    fail++;
                    run = run < 0 ? run - 1 : -1;
                    maxFail = Math.Max(maxFail, -run);
                }
                start = end;
            }
            return new PlanResult
            {
                planname = name,
                plan = text.ToString(),
                cycle = phaseCount.ToString(),
                winningRate = (win + fail == 0 ? 0 : win * 100.0 / (win + fail)).ToString("0.00") + "%",
                win = win.ToString(),
                maxWin = maxWin.ToString(),
                fail = fail.ToString(),
                maxFail = maxFail.ToString()
            };
        }
    }
}
