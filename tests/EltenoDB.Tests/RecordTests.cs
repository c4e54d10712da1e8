/*
 * Checks two computed flags on XPO records in a plain Session. Player.IsDemo is true with no
 * UsingDate or once that date has passed. ConnectedApp.IsOnline is true only when
 * LastConnectionDate lies within the last two minutes.
 */
using System;
using DevExpress.Xpo;
using EltenoDB.Elteno;
using Xunit;

namespace EltenoDB.Tests
{
    public class RecordTests
    {
        [Fact]
        public void DemoOnceTheUsageLimitHasPassedAndOnlineForTwoMinutesAfterTheLastConnection()
        {
            var session = new Session();
            DateTime now = DateTime.Now;
            Assert.True(new Player(session).IsDemo);
            Assert.True(new Player(session) { UsingDate = now.AddMinutes(-1) }.IsDemo);
            Assert.False(new Player(session) { UsingDate = now.AddMinutes(1) }.IsDemo);

            Assert.False(new ConnectedApp(session).IsOnline);
            // 110 s ago falls inside the 120 s window and 121 s ago falls outside it, which leaves
            // margin for the time between reading now and the check.
            Assert.True(new ConnectedApp(session) { LastConnectionDate = now.AddSeconds(-110) }.IsOnline);
            Assert.False(new ConnectedApp(session) { LastConnectionDate = now.AddSeconds(-121) }.IsOnline);
        }
    }
}
