/*
 * Picks which ad ration to show next, remembering within a cycle which rations were already used
 * and how much of the total weight they covered. NetworkRefresh draws a weighted random ration
 * from the unused ones, PriorityRefresh takes the first unused ration in sorted order, and
 * Advertisingpriority picks a ration of a requested type directly. When NetworkRefresh or
 * PriorityRefresh lands on a CustomAd ration, GetCustomAD widens the pick to a weighted draw among
 * all CustomAd rations. The isadf flag set by Advertisingpriority makes the next NetworkRefresh
 * keep the running blanknum count instead of resetting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using pridaTo.Model;
using pridaTo.Common;

namespace pridaTo
{
    class AdsManager
    {
        /// <summary>
        /// Rations picked in the current cycle; NetworkRefresh and PriorityRefresh skip them until
        /// the cycle resets.
        /// </summary>
        List<rationsModel> usedrations = new List<rationsModel>();
        int usedWeight = 0;//之前广告位总和
        int blanknum = 0;//轮训次数
        bool isadf = false;//优先加载网络标记

        /// <summary>
        /// Size of the application host's content, read fresh on each access and used to choose
        /// banner sizes.
        /// </summary>
        public static double ActualWidth
        {
            get { return Application.Current.Host.Content.ActualWidth; }
        }

        public static double ActualHeight
        {
            get { return Application.Current.Host.Content.ActualHeight; }
        }

        internal rationsModel NetworkRefresh(ref List<rationsModel> rations)
        {
            // blanknum restarts at 0 unless the previous call was Advertisingpriority, which set
            // isadf.
            blanknum = isadf ? blanknum : 0;
            isadf = false;
            // A cycle ends when the used weights total 100 or every ration has been used; both the
            // used list and the weight sum then start over.
            if (this.usedWeight == 100 || this.usedrations.Count == rations.Count)//重置数据
            {
                this.usedWeight = 0;
                this.usedrations = new List<rationsModel>();
            }

            Random random = new Random();
            // The draw range shrinks by the weight already used, so it covers only the unused
            // share. For example, with weights 20, 30 and 50 and none used, a draw of 25 falls in
            // the second ration's range (20, 50].
            int weight = random.Next(1, 100 - this.usedWeight);
            int count = 0;
            
            foreach (rationsModel x in rations)
            {
                if (!this.usedrations.Contains(x))
                {
                    // Ranges are cumulative over unused rations only, so beginWeight and endWeight
                    // are rewritten on every call.
                    x.beginWeight = count;
                    count += x.weight;
                    x.endWeight = count;
                    if (x.beginWeight < weight && weight <= x.endWeight)
                    {
                        if (x.type == (int)PriveVoNetwork.CustomAd)
                            return GetCustomAD(ref rations);
                        this.usedWeight += x.weight;
                        this.usedrations.Add(x);
                        // Moving the pick to the end also changes the caller's list, since the
                        // same list object is shared.
                        rations.Remove(x);//将该资源刷新到末尾
                        rations.Add(x);
                        blanknum++;
                        return x;
                    }
                }
            }
            // Null when the draw lies beyond the summed weights of the unused rations.
            return null;
        }
        /// <summary>
        /// 优先Mogo轮训
        /// </summary>
        internal rationsModel PriorityRefresh(List<rationsModel> rations, out int blank)
        {
            if (this.isadf && rations.Count == 1)//刷新兼容，以免刷新带来的偏差，当需要该资源加载时直接调用。
            {
                this.blanknum = 1;
            }
            this.isadf = false;
            if (rations.Count != 0)
            {
                // Sort relies on rationsModel's own ordering; the first unused ration in that
                // order wins, and blank reports the updated blanknum.
                rations.Sort();

                foreach (rationsModel x in rations)
                {
                    if (!this.usedrations.Contains(x))
                    {
                        if (x.type == (int)PriveVoNetwork.CustomAd)
                        {
                            blank = blanknum;
                            return GetCustomAD(ref rations);
                        }
                        this.usedWeight += x.weight;
                        this.usedrations.Add(x);
                        blanknum++;
                        blank = blanknum;
                        return x;
                    }
                }
                blank = blanknum;
                return null;
            }
            else
            {
                blank = blanknum;
                return null;
            }

        }

        /// <summary>
        /// 广告填补方法 current 填补的广告
        /// </summary>
        internal rationsModel Advertisingpriority(List<rationsModel> rations, int type)
        {
            isadf = true;
            if (rations != null && rations.Count != 0)
            {
                foreach (rationsModel x in rations)
                {

                    // The first ration of the requested type is taken even if it was already used
                    // in this cycle, and it is counted as used again.
                    if (x.type == type)
                    {
                        this.usedWeight += x.weight;
                        this.usedrations.Add(x);
                        blanknum++;
                        return x;
                    }
                }
            }
            return null;
        }

        private rationsModel GetCustomAD(ref List<rationsModel> rations)
        {
            // Every CustomAd ration is marked used and counted in blanknum at once, then one is
            // chosen by weight. For example, weights 30 and 20 with a draw of 35 pick the second
            // ration, whose range is (30, 50].
            List<rationsModel> cus = new List<rationsModel>();
            int allweight = 0;
            int count = 0;
            foreach (rationsModel ads in rations)
            {
                if (ads.type == (int)PriveVoNetwork.CustomAd)
                {
                    cus.Add(ads);
                    usedrations.Add(ads);
                    allweight += ads.weight;
                    blanknum++;
                }
            }
            this.usedWeight += allweight;
            Random random = new Random();
            int weight = random.Next(1, allweight);
            foreach (rationsModel ads in cus)
            {
                ads.beginWeight = count;
                count += ads.weight;
                ads.endWeight = count;
                if (ads.beginWeight < weight && ads.endWeight >= weight)
                {
                    return ads;
                }
            }
            return null;
        }

    }
}
