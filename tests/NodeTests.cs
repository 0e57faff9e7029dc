using System;
using System.Collections.Generic;
using EMML.Tests.Controls;
using TELRALOR.EMML.Node;
using Xunit;

namespace EMML.Tests
{
    [Collection("NodeEvents")]
    public class NodeTreeTests
    {
        [Fact]
        public void AddMoveRemoveFindRaiseTheirEventsAndKeepTheTree()
        {
            var log = new List<string>();
            EMNodeBase.NodeEventHandler add = (s, e) => log.Add("add " + ((EMNodeBase)s).Name + ">" + e.Parent.Name);
            EMNodeBase.NodeEventHandler remove = (s, e) => log.Add("remove " + ((EMNodeBase)s).Name);
            EMNodeBase.NodeEventHandler update = (s, e) => log.Add("update " + ((EMNodeBase)s).Name);
            EMNodeBase.AddNodeEvent += add;
            EMNodeBase.RemoveNodeEvent += remove;
            EMNodeBase.UpdateNodeEvent += update;
            try
            {
                var root = new TestGroup("root", default(DateTime));
                var g1 = new TestGroup("g1", root);
                var g2 = new TestGroup("g2", root);
                var u1 = new TestUnit("u1", g1) { Address = "1" };
                var l1 = new TestUnit("l1", u1) { Address = "127.0.0.1" };
                Assert.Equal(new[] { "add g1>root", "update root", "add g2>root", "update root", "add u1>g1", "update g1", "add l1>u1" }, log);
                Assert.Equal(4, root.ChildCount);
                Assert.Equal(4, root.GetDepth());
                Assert.Equal(4, l1.Level);
                Assert.Same(root, l1.Root);
                Assert.Same(l1, root.FindNode("U", "127.0.0.1"));
                Assert.Null(root.FindNode("G", "127.0.0.1"));
                Assert.True(l1.IsAscendant(g1));
                Assert.False(g1.IsAscendant(l1));

                log.Clear();
                g2.MoveNode(u1);
                Assert.Equal(new[] { "remove u1", "update g1", "add u1>g2", "update g2" }, log);
                Assert.Same(g2, u1.Parent);
                Assert.Empty(g1.Children);

                log.Clear();
                g2.RemoveNode();
                Assert.Equal(new[] { "remove g2", "remove u1", "remove l1", "update g2", "update root" }, log);
                Assert.Equal(1, root.ChildCount);
                Assert.Null(root.FindNode("U", "127.0.0.1"));
            }
            finally
            {
                EMNodeBase.AddNodeEvent -= add;
                EMNodeBase.RemoveNodeEvent -= remove;
                EMNodeBase.UpdateNodeEvent -= update;
            }
        }
    }

    public class NodeValueTests
    {
        [Fact]
        public void TimeZoneConfigConvertsHourFlagsToRangesAndBack()
        {
            var flags = new int[3, 24];
            for (int h = 8; h < 12; h++) flags[0, h] = 1;
            for (int h = 13; h < 17; h++) flags[0, h] = 1;
            for (int h = 22; h < 24; h++) flags[2, h] = 1;
            var config = new TimeZoneConfig();
            config.FromZoneData(flags);

            Assert.Equal("8～12", string.Format("{0:tz0}", config));
            Assert.Equal("13～17", string.Format("{0:tz1}", config));
            Assert.Equal("", string.Format("{0:tz2}", config));
            Assert.Equal("22～24", string.Format("{0:tz4}", config));
            Assert.Equal(flags, config.ToZoneData());
            Assert.Equal(new[,] { { 8, 12, 13, 17 }, { 0, 0, 0, 0 }, { 22, 24, 0, 0 } }, config.ToZoneDataLan());

            var clone = (TimeZoneConfig)config.Clone();
            clone[0].StartHour = 9;
            Assert.Equal(8, config[0].StartHour);
        }

        [Theory]
        [InlineData(new[] { 3, 5, 0, 20, 0, 0 }, "土日,5,20")]
        [InlineData(new[] { 0, 0, 0, 0, 0, 31 }, "31")]
        [InlineData(new[] { 1, 0, 0, 0, 0, 0 }, "土")]
        public void HolidayConfigListsWeekendRuleAndDays(int[] slots, string text)
        {
            var config = new HolidayConfig();
            for (int i = 0; i < slots.Length; i++) config[i] = slots[i];
            Assert.Equal(text, config.ToString());
            Assert.Equal(text, config.Clone().ToString());
        }

        [Fact]
        public void DateTimeWithZoneFormatsZoneNameAndComparesDateAndZone()
        {
            var t = new DateTime(2024, 5, 1);
            var c = new DateTimeWithZone(t, DateTimeWithZone.Zone.ZoneC);
            Assert.Equal("記録C", string.Format("{0:tz}", c));
            Assert.Equal("2024/05", c.ToString("yyyy/MM", null));
            Assert.Equal(c, new DateTimeWithZone(t, DateTimeWithZone.Zone.ZoneC));
            Assert.NotEqual(c, new DateTimeWithZone(t, DateTimeWithZone.Zone.Total));
        }
    }
}
