/*
 * Exercises the global message dispatcher. Receivers registered under a message name get each
 * send's arguments, in the order they registered, until they unregister. A handler may unregister
 * itself or another receiver during a send without stopping that send for those still registered.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MessageBusTests
{
    /// <summary>
    /// Writes each message as its name, a colon and the comma-joined arguments into one shared
    /// list, so the order across receivers shows in a single place.
    /// </summary>
    class Receiver : IMsgReceiver, IMsgSender
    {
        readonly string name;
        readonly List<string> log;
        public Receiver(string name, List<string> log) { this.name = name; this.log = log; }
        public void OnMsg(params object[] paramList) { log.Add(name + ":" + string.Join(",", paramList)); }
    }

    [Fact]
    public void EveryReceiverGetsTheArgumentsUntilItUnregisters()
    {
        Host.Reset();
        var log = new List<string>();
        var a = new Receiver("a", log);
        var b = new Receiver("b", log);
        // One receiver registers through the extension method and the other through the static
        // dispatcher; the test expects both to be served alike.
        a.RegisterGlobalMsg(MsgName.ChargeChange, a.OnMsg);
        QMsgDispatcher.RegisterGlobalMsg(b, MsgName.ChargeChange, new QMsgDispatcher.VoidDelegate.WithParams(b.OnMsg));
        a.SendGlobalMsg(MsgName.ChargeChange, "Teddy", 3);
        QMsgDispatcher.SendGlobalMsg(a, MsgName.ChargeChange, new object[] { "Jack", 1 });
        QMsgDispatcher.UnRegisterGlobalMsg(a, MsgName.ChargeChange);
        QMsgDispatcher.UnRegisterGlobalMsg(b, MsgName.ChargeChange);
        // Sent after both have unregistered, so this message must not appear in the log.
        QMsgDispatcher.SendGlobalMsg(a, MsgName.ChargeChange, "Perfume", 2);
        Assert.Equal(new[] { "a:Teddy,3", "b:Teddy,3", "a:Jack,1", "b:Jack,1" }, log);
    }

    [Fact]
    public void UnregisteringDuringASendKeepsTheSendGoing()
    {
        Host.Reset();
        var log = new List<string>();
        var a = new Receiver("a", log);
        var b = new Receiver("b", log);
        var c = new Receiver("c", log);
        QMsgDispatcher.RegisterGlobalMsg(a, MsgName.RoundBegin, p =>
        {
            log.Add("a");
            // Both removals happen while the first send is still under way. c must still get both
            // sends, and b must get neither.
            QMsgDispatcher.UnRegisterGlobalMsg(a, MsgName.RoundBegin);
            QMsgDispatcher.UnRegisterGlobalMsg(b, MsgName.RoundBegin);
        });
        QMsgDispatcher.RegisterGlobalMsg(b, MsgName.RoundBegin, b.OnMsg);
        QMsgDispatcher.RegisterGlobalMsg(c, MsgName.RoundBegin, c.OnMsg);
        QMsgDispatcher.SendGlobalMsg(a, MsgName.RoundBegin, 1);
        QMsgDispatcher.SendGlobalMsg(a, MsgName.RoundBegin, 2);
        QMsgDispatcher.UnRegisterGlobalMsg(c, MsgName.RoundBegin);
        Assert.Equal(new[] { "a", "c:1", "c:2" }, log);
    }
}
