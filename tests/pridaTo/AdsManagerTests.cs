/*
 * Checks AdsManager's two selection paths on hand-built ration lists. NetworkRefresh draws by
 * weight among unused rations through a ref list, and PriorityRefresh walks the rations by
 * priority, reporting a blank count through an out parameter. The used-state stays in the manager
 * between calls, so a new manager starts from nothing.
 */
using System.Collections.Generic;
using System.Linq;
using pridaTo;
using pridaTo.Model;
using Xunit;

namespace Tests.pridaTo
{
    /// <summary>The rules rotation rests on, through the control's own AdsManager.</summary>
    public class AdsManagerTests
    {
        static rationsModel Ration(string nid, PriveVoNetwork type, int weight, int priority = 0)
        {
            return new rationsModel { nid = nid, type = (int)type, weight = weight, priority = priority };
        }

        [Fact]
        public void WeightedPickTakesOnlyUnusedRationsAndMovesThePickToTheEnd()
        {
            var manager = new AdsManager();
            var a = Ration("a", PriveVoNetwork.SmartMad, 60);
            var b = Ration("b", PriveVoNetwork.Smaato, 40);
            var rations = new List<rationsModel> { a, b };

            // Weights 60 and 40 let either ration be drawn; the test pins only that the pick
            // becomes the list's last element.
            var first = manager.NetworkRefresh(ref rations);
            Assert.Same(first, rations.Last());
            // The first pick now counts as used, so the second draw must be the other ration.
            var second = manager.NetworkRefresh(ref rations);
            Assert.NotSame(first, second);
            Assert.Contains(second, new[] { a, b });
        }

        [Fact]
        public void CycleResetsAtWeightHundredAndWhenEveryRationWasUsed()
        {
            var manager = new AdsManager();
            var only = Ration("only", PriveVoNetwork.SmartMad, 100);
            var rations = new List<rationsModel> { only };
            // A lone weight-100 ration comes back on the second call too, so the cycle restarts
            // instead of returning null.
            Assert.Same(only, manager.NetworkRefresh(ref rations));
            Assert.Same(only, manager.NetworkRefresh(ref rations));

            manager = new AdsManager();
            var a = Ration("a", PriveVoNetwork.SmartMad, 50);
            var b = Ration("b", PriveVoNetwork.Smaato, 49);
            rations = new List<rationsModel> { a, b };
            // Weights 50 and 49 stay below 100, so the restart here comes from both rations being
            // used: four draws make two cycles, and each cycle takes both rations.
            var picks = Enumerable.Range(0, 4).Select(_ => manager.NetworkRefresh(ref rations)).ToList();
            Assert.DoesNotContain(null, picks);
            Assert.NotSame(picks[0], picks[1]);
            Assert.NotSame(picks[2], picks[3]);
        }

        [Fact]
        public void PriorityFillGoesInPriorityOrderAndCountsBlanks()
        {
            var manager = new AdsManager();
            var rations = new List<rationsModel>
            {
                Ration("third", PriveVoNetwork.SmartMad, 10, 3),
                Ration("first", PriveVoNetwork.Smaato, 10, 1),
                Ration("second", PriveVoNetwork.CalnoNo, 10, 2),
            };
            int blank;
            // The rations are listed as 3, 1, 2 and come back as 1, 2, 3; blank reads 1 after the
            // first call and 3 after the third.
            Assert.Equal("first", manager.PriorityRefresh(rations, out blank).nid);
            Assert.Equal(1, blank);
            Assert.Equal("second", manager.PriorityRefresh(rations, out blank).nid);
            Assert.Equal("third", manager.PriorityRefresh(rations, out blank).nid);
            Assert.Equal(3, blank);
            Assert.Null(manager.PriorityRefresh(rations, out blank));
            Assert.Equal(3, blank);
        }

        [Fact]
        public void CustomAdPickMarksEveryCustomAdUsed()
        {
            var manager = new AdsManager();
            var c1 = Ration("c1", PriveVoNetwork.CustomAd, 60, 1);
            var c2 = Ration("c2", PriveVoNetwork.CustomAd, 40, 2);
            var rations = new List<rationsModel> { c1, c2 };

            // One custom-ad draw leaves PriorityRefresh nothing, and both custom rations count as
            // blank.
            var pick = manager.NetworkRefresh(ref rations);
            Assert.Contains(pick, new[] { c1, c2 });
            int blank;
            Assert.Null(manager.PriorityRefresh(rations, out blank));
            Assert.Equal(2, blank);
        }
    }
}
